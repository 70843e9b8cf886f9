/*
 * Both Unity hooks here are empty, so the component does nothing at runtime.
 */
using UnityEngine;

public class UIMainButtonBarContents : MonoBehaviour
{
    private void Awake()
    {
    }

    private void LateUpdate()
    {
    }
}
