/*
 * Loads an XML file in web.config form into an XmlDocument, then reads and edits the add entries
 * under configuration/connectionStrings and configuration/appSettings. Lookups compare names
 * case-insensitively and return the first match, or null when none is found. SetAppSettingsNode
 * updates a value in place or falls back to AddAppSettingsNode. Every change stays in memory until
 * Save writes the whole document back to the path passed to the constructor.
 */
using System;
using System.Linq;
using System.Xml;

    class WebConfig
    {
        private XmlDocument _XmlDocument;
        private string _path;
        /// <summary>
        /// Leaves both fields unset, so a document has to be assigned through the XmlDocument
        /// property before any lookup or edit.
        /// </summary>
        public WebConfig()
        {
        }
        public WebConfig(string path)
        {
            _path = path;
            System.IO.FileInfo FileInfo = new System.IO.FileInfo(path);
            _XmlDocument = new XmlDocument();
            // With no resolver, external resources referenced by the file are not fetched during
            // Load.
            _XmlDocument.XmlResolver = null;
            _XmlDocument.Load(FileInfo.FullName);
        }
        /// <summary>
        /// web.config节点对应的XmlDocument
        /// </summary>
        public XmlDocument XmlDocument
        {
            get { return _XmlDocument; }
            set { _XmlDocument = value; }
        }
        /// <summary>
        /// web.config指定节点name的值
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetConnectionStrings(string name)
        {
            try
            {
                // If configuration or connectionStrings is missing, the indexer yields null and
                // the loop throws. Child nodes that are not add elements, such as comments or
                // clear/remove entries, are skipped by the name check.
                foreach (XmlNode node in XmlDocument["configuration"]["connectionStrings"])
                {
                    if (node.Name == "add")
                    {
                        // Both sides are lower-cased, so "DefaultDb" matches a name of
                        // "defaultdb". An add element without a name attribute makes GetNamedItem
                        // return null and throws.
                        if (node.Attributes.GetNamedItem("name").Value.ToLower() == name.ToLower())
                        {
                            return node.Attributes.GetNamedItem("connectionString").Value;
                        }
                    }
                }
                // Null, not an empty string, signals that no entry carries this name.
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// web.config指定节点name的值
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetConnectionStrings_ProviderName(string name)
        {
            try
            {
                foreach (XmlNode node in XmlDocument["configuration"]["connectionStrings"])
                {
                    if (node.Name == "add")
                    {
                        if (node.Attributes.GetNamedItem("name").Value.ToLower() == name.ToLower())
                        {
                            // A matching entry without a providerName attribute throws here
                            // instead of returning null.
                            return node.Attributes.GetNamedItem("providerName").Value;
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

        /// <summary>
        /// web.config的key的值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetAppSettings(string key)
        {
            try
            {
                foreach (XmlNode node in XmlDocument["configuration"]["appSettings"])
                {
                    if (node.Name == "add")
                    {
                        // Lookup is case-insensitive like the connection-string lookups, and the
                        // first matching key wins if a key appears more than once.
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
        /// <summary>
        /// 增加AppSettings节点
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void AddAppSettingsNode(string key, string value)
        {
            // Appends without checking for an existing key, so calling it twice with the same key
            // leaves two entries; SetAppSettingsNode avoids this by updating first.
            XmlElement xmlElement = XmlDocument.CreateElement("", "add", "");
            XmlAttribute NewAttribute;
            NewAttribute = XmlDocument.CreateAttribute("key");
            NewAttribute.Value = key;
            xmlElement.Attributes.Append(NewAttribute);
            NewAttribute = XmlDocument.CreateAttribute("value");
            NewAttribute.Value = value;
            xmlElement.Attributes.Append(NewAttribute);
            // The new entry goes after all existing children of appSettings.
            XmlDocument["configuration"]["appSettings"].AppendChild(xmlElement);
        }

        /// <summary>
        /// 增加ConnectionStrings节点
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void AddConnectionStringsNode(string name, string value)
        {
            XmlElement xmlElement = XmlDocument.CreateElement("", "add", "");
            XmlAttribute NewAttribute;
            NewAttribute = XmlDocument.CreateAttribute("name");
            NewAttribute.Value = name;
            xmlElement.Attributes.Append(NewAttribute);
            NewAttribute = XmlDocument.CreateAttribute("connectionString");
            NewAttribute.Value = value;
            xmlElement.Attributes.Append(NewAttribute);
            // Unlike the lookups, this writes no providerName attribute, so
            // GetConnectionStrings_ProviderName throws for entries added this way.
            XmlDocument["configuration"]["connectionStrings"].AppendChild(xmlElement);
        }
        /// <summary>
        /// 设置appSettings节点某个key的值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetAppSettingsNode(string key, string value)
        {
            try
            {
                bool IsFind = false;
                foreach (XmlNode node in XmlDocument["configuration"]["appSettings"])
                {
                    if (node.Name == "add")
                    {
                        // Uses the same case-insensitive match as GetAppSettings, so setting
                        // "PORT" updates an existing "Port" entry instead of adding a second one.
                        if (node.Attributes.GetNamedItem("key").Value.ToLower() == key.ToLower())
                        {
                            // The matched entry must already have a value attribute; only the
                            // first match is changed because of the break.
                            node.Attributes.GetNamedItem("value").Value = value;
                            IsFind = true;
                            break;
                        }
                    }
                }
                // Reached only when no key matched, for example on a file with an empty
                // appSettings; a new add element is then appended.
                if (!IsFind)
                {
                    AddAppSettingsNode(key, value);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public void Save()
        {
            // Overwrites the file the constructor loaded, writing out both the edits and the
            // untouched parts of the document.
            _XmlDocument.Save(_path);
        }
    }
