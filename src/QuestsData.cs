using System.Xml.Serialization;

public class QuestsData : PTXmlResource
{
    public PTSerializableList<QuestTypeBase> QuestDefs;
    private static QuestsData s_data = null;

    public QuestsData() : base()
    {
        // Only needed for deserialise
    }

    /// <summary>
    /// Returns null until Init has run.
    /// </summary>
    public static QuestsData Get()
    {
        return s_data;
    }

    public static void Init()
    {
        // Finds the resource named "QuestsData"; the cast throws if that name maps to another
        // type.
        s_data = (QuestsData)PTXmlResources.Instance.Find("QuestsData");
    }

    [XmlAttribute("Type")]
    public string Type
    {
        get { return "QuestsData"; }
        set { } // Don't need to set for this type.
    }
}
