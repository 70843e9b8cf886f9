using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// One list of strings in a text block, for every platform (no Platform, or "all") or for the one
/// platform it names.
/// </summary>
public class TextList
{
	/// <summary>
	/// A string of the list: its ID and its text.
	/// </summary>
	public class Entry
	{
		[XmlAttribute( "ID" )]
		public string m_stringID;

		[XmlText]
		public string m_string;
	}

	[XmlAttribute( "Platform" )]
	public string Platform;

	[XmlElement( "String" )]
	public List<Entry> StringList = new List<Entry>();
}
