/*
 * Prefab component that holds how far arrows sit inward from their edge.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( RectTransform ) )]
public class PTScrollPanelHintLayout : MonoBehaviour {

	[SerializeField] public float InsetFromEdge;
}
