/*
 * Caches one XmlSerializer per type name, since building one is costly. Names are resolved with
 * Type.GetType on first request.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

public static class PTSerializerCache
{
    private static Dictionary<string, XmlSerializer> m_serializers = new Dictionary< string, XmlSerializer >();

    public static XmlSerializer GetSerializer( string typeName )
    {
        if ( m_serializers.ContainsKey( typeName ) )
        {
            return m_serializers[ typeName ];
        }
        Type type = Type.GetType( typeName );
        // Unresolved names return null and are not cached, so each later call repeats the lookup.
        if ( null == type )
        {
            return null;
        }
        XmlSerializer ser = new XmlSerializer( type );
        m_serializers.Add( typeName, ser );
        return ser;
    }

    /// <summary>
    /// Dictionary.Add throws if the key is already cached.
    /// </summary>
    public static void AddSerializer( string key, XmlSerializer ser )
    {
        m_serializers.Add( key, ser );
    }
}
