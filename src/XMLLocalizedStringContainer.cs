/*
 * Describes XML shaped as stringresources/strings/string for XmlSerializer, where each string
 * entry has an id attribute and one child element of text per language.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("stringresources")]
public class XMLLocalizedStringContainer
{
    [XmlArray("strings")]
    [XmlArrayItem("string")]
    public List<XMLLocalizedStringNode> xmlLocalizedStringNodes = new List<XMLLocalizedStringNode>();

}

public class XMLLocalizedStringNode
{
    [XmlAttribute("id")]
    public string id;
    /// <summary>
    /// Fields without attributes map to child elements named exactly like the field, so en reads an
    /// en element.
    /// </summary>
    public string en;
    public string sk;
    public string es;
    public string pt;
    public string it;
    public string de;
    public string fr;
    public string chn;
    public string chns;
}
