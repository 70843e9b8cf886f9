using UnityEngine;

public class UIActions : MonoBehaviour
{
}
