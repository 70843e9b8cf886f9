/*
 * Fills the sibling Text with the localised string for its id once, at Start, in edit mode as
 * well.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class PreloaderLocsTextID : MonoBehaviour
{	
	[SerializeField] protected string m_TextID;
	
	// Use this for initialization
	void Start () 
	{
		UpdateString();
	}
	
	private void UpdateString()
	{
		Text rTextMesh = GetComponent<Text>();
		
		if(rTextMesh != null)
		{
			rTextMesh.text = PreloaderLocs.GetInstance().GetString(m_TextID);
		}
	}
}
