/*
 * Dialog that displays a given texture in its RawImage; SetPhotoImage assigns the texture, and the
 * save and post actions end by closing the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialog_TakenPhoto : PTUIDialogBase
{
	#region serialized_variables

	[SerializeField]
    private RawImage m_photoImage;

	#endregion
	
	
	
	public void SetCapture(PTPhotoCapture capture)
	{
	}
	
	public void SetPhotoImage(Texture texture)
	{
		m_photoImage.texture = texture;
	}
	
	public void SavePhoto()
	{
		Close();
	}
	
	public void PostPhoto_Facebook()
	{
		Close();
	}
	
	public void PostPhoto_Twitter()
	{
		Close();
	}
	
	public override void Close()
	{
		base.Close();
	}
}
