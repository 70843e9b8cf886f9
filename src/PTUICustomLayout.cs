/*
 * PTUICustomLayoutScene is a plain record describing one screen. PTUICustomLayout.Open fills the
 * layout's RawImages with textures loaded from Resources by the scene's paths, and fills its texts
 * with strings looked up by ID in StringsBlock, passed through the registered token replacer when
 * one is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTUICustomLayoutScene
{
	public string		Name;
	public string 		Layout;
	public string[]		Images;
	public string		StringsBlock;
	public string[]		Strings;
	public string		AudioBank;
}

public class PTUICustomLayout : MonoBehaviour
{
	[SerializeField] public string LayoutName;
	[SerializeField] private RawImage[] m_images;
	[SerializeField] private TMPro.TextMeshProUGUI[] m_texts;
    private static PTIStringTokenReplacer s_stringReplacer;
	
	public static void RegisterTokenReplacer( PTIStringTokenReplacer tokenReplacer ) { s_stringReplacer = tokenReplacer; }

    public virtual void Open(PTUICustomLayoutScene scene)
	{
		gameObject.SetActive( true );

		for(int index = 0; index < m_images.Length; index++)
		{
			// Slots beyond the scene's arrays keep their previous content, and a null string ID
			// leaves its slot unchanged.
			if(index >= scene.Images.Length) break;
			Texture2D image = Resources.Load<Texture2D>(scene.Images[index]);
			m_images[index].texture = image;
		}

		for(int index = 0; index < m_texts.Length; index++)
		{
			if(index >= scene.Strings.Length) break;
			if(scene.Strings[index] == null)continue;
			string strTextId = scene.Strings[index];
			string text = PTText.Get( scene.StringsBlock, strTextId );
			if( s_stringReplacer != null ) {
				text = s_stringReplacer.ReplaceTokens( text );
			}
			m_texts[index].text = text;
		}
	}
}
