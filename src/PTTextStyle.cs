using UnityEngine;
using System;
using
System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif

public enum EPTFontSet{
	Lite,
	FullSet,
	Latin,
	Cyrillic,
	Chinese_Simplified,
	Chinese_Traditional,
	Japanese,
	Korean
	}

[Serializable]
public class PTTextStyleDef{
	public EPTFontSet	m_fontSet	= EPTFontSet.Lite;
	public string	m_fontName;
	public float	m_size;				// font size
	public float	m_charSpacing;
	//Temporary hack. All the numbers in the current font are slightly left of their expected location.
	//This pushes them right by this percentage of the font Size.
	public float	m_numberWidthAdjustment;

}

[Serializable]
public class PTTextStyleColor{
	// color of a color tag
	public string	m_name;
	public Color		m_col;
}


public class PTTextStyle : ScriptableObject{

	// description of the style
	[SerializeField]	private PTTextStyleDef[] m_styleDefs;
	[SerializeField]	PTTextStyleColor[] m_styleColors = null;

	// cached references
	TMPro.TextMeshProFont			m_activeTMPFont		= null;
	EPTFontSet 						m_activeFontSet		= EPTFontSet.Lite;		// which one we're currently using
	PTTextStyleDef					m_activeStyleDef	= null;	// the style to use for the runtime text


	// This stuff is to support being able to change which style is used at run-time
	#region Run-Time Style Switching Stuff

	void Awake()
	{
	}

	public TMPro.TextMeshProFont GetActiveFont()
	{
		return m_activeTMPFont;
	}

	public TMPro.TextMeshProFont GetActiveFontSet()
	{
		return m_activeTMPFont;
	}

	public PTTextStyleDef GetActiveStyleDef()
	{
		return m_activeStyleDef;
	}

	/// <summary>
	/// Selects set of fonts from which to use the appropriate one at run-time.
	/// </summary>
	/// <param name="fontSet">Font set.</param>
	public void SelectFontSet( EPTFontSet fontSet )
	{
		m_activeFontSet = fontSet;

		// pick font def
		UpdateActiveStyleDef();

		//load the font
		if( m_activeStyleDef != null )
		{
			m_activeTMPFont = Resources.Load( m_activeStyleDef.m_fontName ) as TMPro.TextMeshProFont;
		}
		else
		{
			MonoBehaviour.print("Unable to load font resource: " + fontSet );
		}
	}

	/// <summary>
	/// Updates the style def.
	/// Updates the member variable.
	/// </summary>
	public void UpdateActiveStyleDef()
	{
		// set it to null first.
		m_activeStyleDef = null;

		// Look for it.
		for( int i=0; i<m_styleDefs.Length; i++ )
		{
			if( m_styleDefs[i].m_fontSet == m_activeFontSet )
			{
				m_activeStyleDef = m_styleDefs[i];
				return;
			}
		}
		// NO results, so set default
		if( m_styleDefs.Length > 0 )
		{
			m_activeStyleDef = m_styleDefs[0];
		}
	}

	public Color GetStyleColor( int idx )
	{
		if( idx < m_styleColors.Length )
		{
			return m_styleColors[idx].m_col;
		}
		// not found?
		return Color.white;
	}

	public string[] GetStyleColorNames()
	{
		string[] list = new string[ m_styleColors.Length + 1];

		// add this for the "ignore" option
		list[0] = "<Ignore>";

		for( int i=0; i<m_styleColors.Length; i++ )
		{
			list[i+1] = m_styleColors[i].m_name;
		}
		return list;
	}


	#endregion


}
