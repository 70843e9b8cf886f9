/*
 * Checks XmlUtil's attribute readers on small parsed elements. Each one returns the attribute
 * parsed to its type, or the default it is given when the attribute is missing or does not parse.
 * Enum names must match a defined name as written.
 */
using System.Xml;
using Xunit;

public class XmlUtilTests
{
	static XmlElement Element(string xml)
	{
		var doc = new XmlDocument();
		doc.LoadXml(xml);
		return doc.DocumentElement;
	}

	[Fact]
	public void ReadsAttributesAndFallsBackToDefaults()
	{
		var el = Element("<a f=\"1.5\" i=\"7\" b=\"TRUE\" bad=\"x\" />");
		Assert.Equal(1.5f, XmlUtil.GetFloat(el, "f", 0f));
		Assert.Equal(2f, XmlUtil.GetFloat(el, "bad", 2f));
		Assert.Equal(7, XmlUtil.GetInt(el, "i", 0));
		Assert.Equal(3, XmlUtil.GetInt(el, "missing", 3));
		Assert.True(XmlUtil.GetBool(el, "b", false));
		// "x" is not a bool, so the default true comes back. "TRUE" in capitals read as true
		// above.
		Assert.True(XmlUtil.GetBool(el, "bad", true));
		Assert.Equal("d", XmlUtil.GetString(el, "missing", "d"));
	}

	[Fact]
	public void EnumsParseOnlyDefinedNames()
	{
		var el = Element("<a k=\"Friday\" n=\"friday\" />");
		Assert.Equal(System.DayOfWeek.Friday, XmlUtil.GetEnum(el, "k", System.DayOfWeek.Monday));
		// Lowercase "friday" does not match, so Monday, the default, is returned.
		Assert.Equal(System.DayOfWeek.Monday, XmlUtil.GetEnum(el, "n", System.DayOfWeek.Monday));
	}
}
