/*
 * A List that serializes as one XML element wrapping a child for each item. Each child is written
 * by a serializer for the item's runtime type, so derived types keep their own fields. ReadXml
 * reverses this by picking each child's serializer from its Type attribute or element name,
 * falling back to one for T.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

public class PTSerializableList<T> : List<T>, IXmlSerializable
{
    public PTSerializableList()
    {
		
    }
	
    #region IXmlSerializable implementation
    public void WriteXml(XmlWriter writer)
    {
        foreach ( T res in this )
        {
            string resTypeName = res.GetType().AssemblyQualifiedName;
            XmlSerializer ser = PTSerializerCache.GetSerializer( resTypeName );
			
            ser.Serialize(writer, res);
        }
    }
	
    /// <summary>
    /// Reads children until the reader returns to an element with the list's own name, its end tag,
    /// then moves past it. Items are appended to whatever the list already holds.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        if (reader.IsEmptyElement)
        {
            return;
        }
			
        string currentNode = reader.Name;
        reader.Read();
        while (true)
        {
            string type = reader.GetAttribute("Type");
            // WriteXml writes no Type attribute; each item's element is named by its type.
            XmlSerializer ser = PTSerializerCache.GetSerializer( type ?? reader.Name );
            if (ser == null)
            {
                ser = new XmlSerializer(typeof(T));
            }
            T res = (T)ser.Deserialize(reader);
				
            Add(res);
            if (reader.Name == currentNode)
            {
                reader.Read();
                break;
            }
        }
    }
	
    public XmlSchema GetSchema()
    {
        return null;
    }
    #endregion
}
