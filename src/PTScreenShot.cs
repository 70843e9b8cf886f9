/*
 * Component with a single integer field, supersize, defaulting to 2.
 */
using UnityEngine;

public class PTScreenShot : MonoBehaviour {
    public int supersize = 2;

}
