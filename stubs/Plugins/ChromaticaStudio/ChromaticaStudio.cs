// Stand-in for Chromatica Studio (colour-grading post effect): a plain component that grades nothing.
using UnityEngine;

public class ChromaticaStudio : MonoBehaviour
{
}
