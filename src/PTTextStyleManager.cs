using UnityEngine;

/// <summary>
/// PT text style manager.
/// Master Font Toggle
/// </summary>
public class PTTextStyleManager : MonoBehaviour {

	public PTTextStyle[] m_AllStyles;

	//Singleton
	static PTTextStyleManager s_instance;

	/// <summary>
	/// The instance is registered from the constructor, so the last constructed manager wins and
	/// GetInstance returns null until one exists.
	/// </summary>
	public PTTextStyleManager()
	{
		s_instance = this;
	}

	public static PTTextStyleManager GetInstance()
	{
		return s_instance;
	}

	// This is the *entry point* for switching styles at run-time.
	// This actually holds all the code for *forcing* the style to be applied.
	// this way we can use TweenHelpers and other functions and just update all
	// the scrollable text that's active on the current screen.
	public void SelectFontSet( EPTFontSet fontSet, bool forceTextRefresh = false )
	{
		// Check all the styles - they'll see if they need to do anything.
		for( int i=0; i<m_AllStyles.Length; i++ )
		{
			// Empty slots in the styles array are skipped rather than stopping the switch.
			if( m_AllStyles[i] != null )
			{
				m_AllStyles[i].SelectFontSet( fontSet );
			}
		}

		// If we need to force the text to be rebuilt, then so this.
		// this will override and restyle any text that's already been initialized
		if( forceTextRefresh ){
			// Without the forced refresh only text styled after the switch picks up the new font
			// set.
			ForceReapplyTextStyle();
		}
	}


	/// <summary>
	/// Forces the re-build of all PTTextMeshPro components on the in-scene screen.
	/// Warning: Really slow.
	/// </summary>
	public static void ForceReapplyTextStyle()
	{
		// This searches the whole scene for screen groups, which is why it is slow; text outside a
		// PTUIScreenGroup is not restyled.
		PTUIScreenGroup[] presenters = Object.FindObjectsOfType<PTUIScreenGroup>();
		for( int i=0; i<presenters.Length; i++ )
		{
			PTUIScreenGroup presenter = presenters[i];
			PTTextStyleManager.ForceRestyleRecursive( presenter.transform );
		}
	}


	/// <summary>
	/// Depth-first walk that restyles every PTTextMeshPro under t, including t itself.
	/// </summary>
	static void ForceRestyleRecursive( Transform t )
	{
		PTTextMeshPro tmptxt = t.GetComponent<PTTextMeshPro>();
		if( tmptxt != null )
		{
			tmptxt.ApplyStyle( true );
		}

		for( int i=0; i<t.childCount; i++ )
		{
			ForceRestyleRecursive( t.GetChild(i) );
		}
	}

}
