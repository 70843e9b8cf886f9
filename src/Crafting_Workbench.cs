/*
 * A Unity component whose Start and Update callbacks are empty, so it has no behaviour of its own.
 */
using UnityEngine;

public class Crafting_Workbench : MonoBehaviour
{
	void Start ()
    {
    }

    void Update ()
    {
    }
}
