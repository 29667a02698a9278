/*
 * Loads an XML configuration file into an XmlDocument, reads and writes "add" entries under
 * configuration/appSettings and configuration/connectionStrings, and writes the document back to
 * disk. Lookups compare keys or names case-insensitively through ToLower and return the first
 * match's value, or null if none matches. The Set methods update the first match in place or fall
 * back to the Add methods to append a new entry. All changes stay in memory until Save writes them
 * to the path given to the constructor.
 */
using System;
using System.IO;
using System.Xml;

internal class WebConfig
{
    private XmlDocument _XmlDocument;
    private string _path;

    /// <summary>
    /// This constructor leaves both fields null, so XmlDocument must be assigned before any lookup
    /// or change.
    /// </summary>
    public WebConfig()
    {
    }
    public WebConfig(string path)
    {
        _path = path;
        // FileInfo turns a relative path into the absolute FullName used for Load, while Save
        // still uses the path exactly as given.
        FileInfo _FileInfo = new FileInfo(path);
        _XmlDocument = new XmlDocument();
        // A null resolver stops the loader from fetching external resources, such as a DTD, while
        // parsing.
        _XmlDocument.XmlResolver = null;
        _XmlDocument.Load(_FileInfo.FullName);
    }
    public XmlDocument XmlDocument
    {
        get
        {
            return _XmlDocument;
        }
        set
        {
            _XmlDocument = value;
        }
    }
    public string GetConnectionStrings(string name)
    {
        try
        {
            // The indexers return the first child element with that name, so a missing
            // configuration or connectionStrings element makes this loop throw instead of
            // returning null.
            foreach (XmlNode node in XmlDocument["configuration"]["connectionStrings"])
            {
                if (node.Name == "add")
                {
                    // An add element without a name attribute throws here. As an example, asking
                    // for "MyDB" matches name="mydb".
                    if (node.Attributes.GetNamedItem("name").Value.ToLower() == name.ToLower())
                    {
                        return node.Attributes.GetNamedItem("connectionString").Value;
                    }
                }
            }
            return null;
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
    public string GetAppSettings(string key)
    {
        try
        {
            foreach (XmlNode node in XmlDocument["configuration"]["appSettings"])
            {
                if (node.Name == "add")
                {
                    if (node.Attributes.GetNamedItem("key").Value.ToLower() == key.ToLower())
                    {
                        return node.Attributes.GetNamedItem("value").Value;
                    }
                }
            }
            return null;
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
    public void AddAppSettingsNode(string key, string value)
    {
        XmlElement AddE = XmlDocument.CreateElement("", "add", "");
        XmlAttribute AddAttr = XmlDocument.CreateAttribute("key");
        AddAttr.Value = key;
        AddE.Attributes.Append(AddAttr);
        AddAttr = XmlDocument.CreateAttribute("value");
        AddAttr.Value = value;
        AddE.Attributes.Append(AddAttr);
        // No duplicate check is made, so adding an existing key leaves two entries, and lookups
        // will find only the first.
        XmlDocument["configuration"]["appSettings"].AppendChild(AddE);
    }
    public void AddConnectionStringsNode(string name, string value)
    {
        XmlElement AddE = XmlDocument.CreateElement("", "add", "");
        XmlAttribute AddAttr = XmlDocument.CreateAttribute("name");
        AddAttr.Value = name;
        AddE.Attributes.Append(AddAttr);
        AddAttr = XmlDocument.CreateAttribute("connectionString");
        AddAttr.Value = value;
        AddE.Attributes.Append(AddAttr);
        XmlDocument["configuration"]["connectionStrings"].AppendChild(AddE);
    }
    public void SetAppSettingsNode(string key, string value)
    {
        try
        {
            // The ok flag records whether an existing entry was updated, and the break stops at
            // the first match.
            Boolean ok = false;
            foreach (XmlNode node in XmlDocument["configuration"]["appSettings"])
            {
                if (node.Name == "add")
                {
                    if (node.Attributes.GetNamedItem("key").Value.ToLower() == key.ToLower())
                    {
                        // A matched entry that lacks a value attribute throws here instead of
                        // getting one added.
                        node.Attributes.GetNamedItem("value").Value = value;
                        ok = true;
                        break;
                    }
                }
            }
            if (!ok)
            {
                AddAppSettingsNode(key, value);
            }
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
    public void SetConnectionStringsNode(string key, string value)
    {
        try
        {
            Boolean ok = false;
            foreach (XmlNode node in XmlDocument["configuration"]["connectionStrings"])
            {
                if (node.Name == "add")
                {
                    // The parameter called key is compared with the name attribute.
                    if (node.Attributes.GetNamedItem("name").Value.ToLower() == key.ToLower())
                    {
                        node.Attributes.GetNamedItem("connectionString").Value = value;
                        ok = true;
                        break;
                    }
                }
            }
            if (!ok)
            {
                AddConnectionStringsNode(key, value);
            }
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
    public void Save()
    {
        // Overwrites the whole file with the in-memory document.
        _XmlDocument.Save(_path);
    }
} 
