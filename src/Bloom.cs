/*
 * Empty component flagged to execute in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Bloom : MonoBehaviour {

}
