using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System;

public class NewsData : PTXmlResource
{
    public List<NewsScene> NewsSceneList;

    public NewsData()
    { }

    // Type property - required so the PTXmlResources can idenitify the correct type.
    [XmlAttribute("Type")]
    public string Type
    {
        get { return "NewsData"; }
        // The setter exists only so the XML serializer can write the property; the value it
        // receives is ignored.
        set { } // Don't need to set for this type.
    }
}
