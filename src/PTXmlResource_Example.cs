/*
 * Sample resource type showing which members XmlSerializer handles for a PTXmlResource: public
 * read/write properties of simple types, a nested class, and lists of floats and of that class.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

public class PTXmlResource_Example : PTXmlResource
{
    public PTXmlResource_Example() 
    {
    }

    #region Serialization

    /// <summary>
    /// Always yields the class name, which PTXmlResourceContainer.ReadXml passes to
    /// PTSerializerCache to choose this serializer. The empty setter is there because XmlSerializer
    /// handles only read/write properties; the value read from XML is discarded.
    /// </summary>
    [XmlAttribute("Type")]
    public string Type
    {
        get 
        {
            return "PTXmlResource_Example";
        }
        set
        {
			
        }
    }

    private int m_integer;
    public int TestInteger
    {
        get { return m_integer; }
        set { m_integer = value; }
    }

    private string m_string;
    public string TestString
    {
        get { return m_string; }
        set { m_string = value; }
    }

    private float m_float;
    public float TestFloat
    {
        get { return m_float; }
        set { m_float = value; }
    }

    private bool m_bool;
    /// <summary>
    /// Neither written nor read, so after loading it keeps its default of false.
    /// </summary>
    [XmlIgnore]
    public bool TestBool
    {
        get { return m_bool; }
        set { m_bool = value; }
    }

    /// <summary>
    /// XmlSerializer needs this public parameterless constructor to create instances while reading.
    /// </summary>
    public class ExampleClass
    {
        public ExampleClass()
        {

        }

        private int m_integer;
        public int ExampleClassInteger
        {
            get { return m_integer; }
            set { m_integer = value; }
        }

        private string m_string;
        public string ExampleClassString
        {
            get { return m_string; }
            set { m_string = value; }
        }

        private float m_float;
        public float ExampleClassFloat
        {
            get { return m_float; }
            set { m_float = value; }
        }

        private bool m_bool;
        public bool ExampleClassBool
        {
            get { return m_bool; }
            set { m_bool = value; }
        }
    }

    /// <summary>
    /// Starts out null. XmlSerializer writes no element for a null reference, so the property stays
    /// null after loading.
    /// </summary>
    private ExampleClass m_exampleClass;
    public ExampleClass TestExampleClass
    {
        get { return m_exampleClass; }
        set { m_exampleClass = value; }
    }

    private List< float > m_listOfFloats;
    public List< float > TestListOfFloats
    {
        get { return m_listOfFloats; }
        set { m_listOfFloats = value; }
    }

    private List<ExampleClass> m_listOfExampleClasses;
    public List<ExampleClass> TestListOfExampleClasses
    {
        get { return m_listOfExampleClasses; }
        set { m_listOfExampleClasses = value; }
    }

    #endregion

}
