/*
 * Loads XML resource definitions into the shared PTXmlResources table and writes them back out.
 * PTXmlResourceContainer.Load reads XML from the server file cache or, failing that, from a
 * Resources TextAsset. Deserializing it runs ReadXml, which builds each child element with a
 * serializer chosen by its Type attribute, calls PostLoad and registers the result under its
 * ResourceName. A resource whose name is already registered is skipped, so the first one loaded
 * wins.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class PTXmlResource
{
    public PTXmlResource()
    {
    }

    [XmlAttribute("ResourceName")]
    public string ResourceName;

    public virtual void PostLoad()
    {
    }
}

public class PTXmlResourceContainer : IXmlSerializable
{
    public PTXmlResourceContainer()
    {
        m_resourceList = null;
    }
	
    /// <summary>
    /// Returns true as soon as XML was found and read. The deserialized container is discarded
    /// because ReadXml has already registered its contents. Parse errors are not caught and reach
    /// the caller.
    /// </summary>
    public static bool Load( string filename )
    {
        XmlSerializer ser = PTSerializerCache.GetSerializer( "PTXmlResourceContainer" );
		
        MemoryStream memStream = null;
		
        if ( null != ServerFileLocalCacheManager.P_cInstance )
        {
            memStream = ServerFileLocalCacheManager.P_cInstance.OpenCachedFileForResource( filename );
        }
        if (null == memStream)
        {
            TextAsset ta = Resources.Load(filename) as TextAsset;
            if ( null != ta )
            {
                memStream = new MemoryStream(ta.bytes);
            }
        }
		
        if ( memStream != null )
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // Stops the reader from resolving external DTDs or entities referenced in the XML.
            settings.XmlResolver = null;
            using (XmlReader xmlReader = XmlReader.Create(memStream, settings))
            {
                ser.Deserialize(xmlReader);
            }
            memStream.Close();
            return true;
        }
		
        return false;
    }
	
    /// <summary>
    /// Writes to the given path as is, not under PTFile's save folder, and overwrites any existing
    /// file.
    /// </summary>
    public void Save( string filename )
    {
        XmlSerializer ser = PTSerializerCache.GetSerializer( "PTXmlResourceContainer" );
        FileStream fileWriter = new FileStream( filename, FileMode.Create, FileAccess.Write );
        ser.Serialize( fileWriter, this );
        fileWriter.Close();
    }

    #region IXmlSerializable members
    /// <summary>
    /// Used only when writing; ReadXml registers resources in PTXmlResources instead of filling
    /// this list.
    /// </summary>
    public List<PTXmlResource> m_resourceList;

    /// <summary>
    /// Each resource uses a serializer keyed by its assembly-qualified type name. Its element and
    /// attributes therefore come from its own type, including the Type attribute that ReadXml needs
    /// to read it back.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
        if (null != m_resourceList)
        {
            foreach ( PTXmlResource res in m_resourceList )
            {
                XmlSerializer ser = PTSerializerCache.GetSerializer( res.GetType().AssemblyQualifiedName );
                ser.Serialize(writer, res);
            }
        }
    }

    /// <summary>
    /// Starts on the container element and steps into its children. Each Deserialize or Skip moves
    /// to the next sibling. The loop ends when the reader lands on an element with the container's
    /// name, its end tag, and then moves past it.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        string currentNode = reader.Name;
        reader.Read();
        while (true)
        {
            string resourceName = reader.GetAttribute("ResourceName");
            if ( PTXmlResources.Instance.Get(resourceName) == null )
            {
                // Must be a name Type.GetType can resolve, such as a plain class name in this
                // assembly; the example resource supplies its own class name.
                string type = reader.GetAttribute("Type");
                XmlSerializer ser = PTSerializerCache.GetSerializer( type );
                PTXmlResource res = (PTXmlResource)ser.Deserialize(reader);
                res.PostLoad();
                PTXmlResources.Instance.Add( resourceName, res );
            }
            else
            {
                // Skips the whole element and leaves the already-registered resource unchanged.
                reader.Skip();
            }
			
			
			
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
	
    public void AddResource( PTXmlResource res )
    {
        if ( null == m_resourceList )
        {
            m_resourceList = new List<PTXmlResource>();
        }
        m_resourceList.Add( res );
    }

    public void Clear()
    {
        if ( null != m_resourceList )
        {
            m_resourceList.Clear();
        }
    }
}

class PTXmlResources
{
    public delegate void ResourceIterator( string key, PTXmlResource res );

    public static PTXmlResources Instance = new PTXmlResources();

    private Hashtable m_resourceHashTable;

    public PTXmlResources()
    {
        m_resourceHashTable = new Hashtable();
    }

    /// <summary>
    /// A duplicate key is ignored rather than replacing the existing resource.
    /// </summary>
    public void Add( string key, PTXmlResource ires )
    {
        if (!m_resourceHashTable.ContainsKey(key))
        {
            m_resourceHashTable.Add(key, ires);
        }
    }

    public void Remove( string key )
    {
        m_resourceHashTable.Remove( key );
    }

    /// <summary>
    /// A missing key gives null, as Hashtable's indexer does.
    /// </summary>
    public PTXmlResource Get( string key )
    {
        return ( PTXmlResource )m_resourceHashTable[key];
    }

    public PTXmlResource Find( string key )
    {
        return ( PTXmlResource )m_resourceHashTable[key];
    }

    /// <summary>
    /// Removes every entry. Keys are copied first because a Hashtable can't be changed while it is
    /// being enumerated.
    /// </summary>
    public void Clear( uint LSR )
    {
        List<object> keyList = new List<object>();
        foreach ( DictionaryEntry ent in m_resourceHashTable )
        {
            keyList.Add(ent.Key);
        }
        foreach ( string staleKey in keyList )
        {
            Remove(staleKey);
        }
    }

    public void PrintResources( string name ) 
    {
        MonoBehaviour.print("-----------------------");
        MonoBehaviour.print("At: " + name);
        MonoBehaviour.print("Current Resource List: ");

        foreach ( DictionaryEntry ent in m_resourceHashTable )
        {
            MonoBehaviour.print (ent.Key);
        }

        MonoBehaviour.print("-----------------------");
    }

    /// <summary>
    /// Visits follow the Hashtable's order, which is not defined.
    /// </summary>
    public void IterateOver( ResourceIterator iterator )
    {
        foreach ( DictionaryEntry ent in m_resourceHashTable )
        {
            iterator((string)ent.Key, (PTXmlResource)ent.Value);
        }
    }

    public int GetNumResources()
    {
        return m_resourceHashTable.Count;
    }

}
