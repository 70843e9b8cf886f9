using UnityEngine;

public class PatrolDebugInfo: MonoBehaviour
{		
	private PTTextMeshPro m_debugInfoText; // for debug display the current plans for the unit.
		
	private void Start()
	{
		// The object hides itself on start.
		gameObject.SetActive( false );
	}
}
