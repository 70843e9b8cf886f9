/// <summary>
/// Grammar carried inside localised strings, since a string ID can't be given parameters.
/// A string may open with a tag in square brackets: "[A]" puts an adjective after its noun, "[B]"
/// (or no tag) before it. The text after the tag holds the forms parted by '|':
/// a noun "singular|plural"; an adjective the same, or, where it takes the gender,
/// "masculine singular|feminine singular|masculine plural|feminine plural". One form serves all.
/// </summary>
public static class GrammarHelper
{
	private const char k_tagOpen = '[';
	private const char k_tagClose = ']';
	private const char k_formSeparator = '|';
	private const string k_afterNounTag = "A";
	private const string k_beforeNounTag = "B";

	/// <summary>
	/// The tag the string opens with, without its brackets; empty when it has none. Only the grammar
	/// tags count, so other bracketed text (the missing text marker) stays text.
	/// </summary>
	public static string GetGrammarTag( string str )
	{
		if ( string.IsNullOrEmpty( str ) || str[0] != k_tagOpen )
		{
			return string.Empty;
		}

		int close = str.IndexOf( k_tagClose );
		if ( close < 0 )
		{
			return string.Empty;
		}
		string tag = str.Substring( 1, close - 1 ).Trim();
		if ( !string.Equals( tag, k_afterNounTag, System.StringComparison.OrdinalIgnoreCase ) && !string.Equals( tag, k_beforeNounTag, System.StringComparison.OrdinalIgnoreCase ) )
		{
			return string.Empty;
		}
		return tag;
	}

	public static bool IsAfterNounFromAdjectiveString( string tag )
	{
		return string.Equals( tag, k_afterNounTag, System.StringComparison.OrdinalIgnoreCase );
	}

	/// <summary>
	/// The form of the adjective for the number and gender, with the tag taken off when removeTag
	/// is set.
	/// </summary>
	public static string GetAdjective( string adjectiveStr, bool plural, EGrammaticalGender gender, bool removeTag )
	{
		string tag = GetGrammarTag( adjectiveStr );
		string[] forms = SplitForms( adjectiveStr );

		string form;
		if ( forms.Length >= 4 )
		{
			form = forms[ ( plural ? 2 : 0 ) + ( gender == EGrammaticalGender.Feminine ? 1 : 0 ) ];
		}
		else
		{
			form = forms[ ( plural && forms.Length >= 2 ) ? 1 : 0 ];
		}

		if ( removeTag || tag.Length == 0 )
		{
			return form;
		}
		return k_tagOpen + tag + k_tagClose + form;
	}

	/// <summary>
	/// The noun of the string ID, singular for a count of one and plural otherwise.
	/// </summary>
	public static string GetCountedNoun( string strID, int count )
	{
		string[] forms = SplitForms( GameText.Get( strID ) );
		return forms[ ( count != 1 && forms.Length >= 2 ) ? 1 : 0 ];
	}

	private static string[] SplitForms( string str )
	{
		if ( GetGrammarTag( str ).Length > 0 )
		{
			str = str.Substring( str.IndexOf( k_tagClose ) + 1 );
		}
		return str.Split( k_formSeparator );
	}
}
