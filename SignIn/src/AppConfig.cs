/*
 * Loads an XML configuration file into an XmlDocument, reads and edits the add entries under
 * configuration/appSettings and configuration/connectionStrings in memory, and writes them back
 * only when Save is called. Lookups use XPath on the name or key attribute. SetAppSettingsNode
 * instead walks the appSettings children itself and falls back to AddAppSettingsNode when no key
 * matches. As an IConfigurationSectionHandler, Create ignores the loaded document entirely. Only
 * the path constructor loads a document and sets the path Save uses.
 */
using System;
using System.Configuration;
using System.IO;
using System.Xml;

namespace SignIn
{
    public class AppConfig : IConfigurationSectionHandler
    {
        /// <summary>
        /// Document every read and write works on; it stays null after the parameterless
        /// constructor until assigned through the XmlDocument property.
        /// </summary>
        private XmlDocument _XmlDocument;

        /// <summary>
        /// Kept exactly as passed. Load resolved it to a full path, but Save resolves it again, so
        /// a relative path follows any change of working directory in between.
        /// </summary>
        private string _path;

        /// <summary>
        /// No document is loaded here, so the lookup and edit methods need XmlDocument set first.
        /// </summary>
        public AppConfig()
        {

        }

        /// <summary>
        /// 初始化XML文档
        /// </summary>
        /// <param name="path">文件路径</param>
        public AppConfig(string path)
        {
            _path = path;
            // FileInfo resolves a relative path against the current working directory; a missing
            // or malformed file makes Load throw.
            FileInfo fi = new FileInfo(path);
            _XmlDocument = new XmlDocument();
            _XmlDocument.Load(fi.FullName);
        }

        /// <summary>
        /// XML文档
        /// </summary>
        public XmlDocument XmlDocument
        {
            get { return _XmlDocument; }
            set { _XmlDocument = value; }
        }

        /// <summary>
        /// 获取指定名称添加connectionStrings
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns> 
        public string GetConnectionStrings(string name)
        {
            try
            {
                // The name sits inside single quotes in the XPath, so matching is exact and
                // case-sensitive and the first match in document order wins. A name containing an
                // apostrophe makes the expression invalid and throws.
                XmlNode XmlNode = XmlDocument.SelectSingleNode(string.Format("configuration/connectionStrings/add[@name='{0}']", name));
                // Null both when no entry has this name and when the entry lacks a
                // connectionString attribute.
                return XmlNode == null ? null : XmlNode.Attributes["connectionString"] == null ? null : XmlNode.Attributes["connectionString"].Value;
            }
            catch (Exception ex)   //异常
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取指定Key的appSettings节点Value
        /// </summary>
        /// <param name="key">节点键</param>
        /// <returns></returns>
        public string GetAppSettings(string key)
        {
            try
            {
                // Same exact, case-sensitive match. For example, with key="Port" stored,
                // GetAppSettings("port") returns null, yet SetAppSettingsNode("port", ...) would
                // update that entry.
                XmlNode XmlNode = XmlDocument.SelectSingleNode(string.Format("configuration/appSettings/add[@key='{0}']", key));
                return XmlNode == null ? null : XmlNode.Attributes["value"] == null ? null : XmlNode.Attributes["value"].Value;
            }
            catch (Exception ex)   //异常
            {
                throw ex;
            }
        }

        /// <summary>
        /// 添加appSettings节点
        /// </summary>
        /// <param name="key">节点key</param>
        /// <param name="value">节点值</param>
        public void AddAppSettingsNode(string key, string value)
        {
            // Appends without checking for an existing key, so a repeated key adds a second entry
            // that XPath reads never return. Throws NullReferenceException if
            // configuration/appSettings is absent.
            XmlElement XmlElement = XmlDocument.CreateElement("", "add", "");
            XmlAttribute XmlkeyAttribute = XmlDocument.CreateAttribute("key");
            XmlkeyAttribute.Value = key;
            XmlElement.Attributes.Append(XmlkeyAttribute);
            XmlkeyAttribute = XmlDocument.CreateAttribute("value");
            XmlkeyAttribute.Value = value;
            XmlElement.Attributes.Append(XmlkeyAttribute);
            XmlDocument["configuration"]["appSettings"].AppendChild(XmlElement);
        }

        /// <summary>
        /// 添加connectionStrings节点
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="value">连接字符串</param>
        public void AddConnectionStringsNode(string name, string value)
        {
            // Same pattern for connectionStrings: there is no duplicate check, and that element
            // must already exist.
            XmlElement XmlElement = XmlDocument.CreateElement("", "add", "");
            XmlAttribute XmlkeyAttribute = XmlDocument.CreateAttribute("name");
            XmlkeyAttribute.Value = name;
            XmlElement.Attributes.Append(XmlkeyAttribute);
            XmlkeyAttribute = XmlDocument.CreateAttribute("connectionString");
            XmlkeyAttribute.Value = value;
            XmlElement.Attributes.Append(XmlkeyAttribute);
            XmlDocument["configuration"]["connectionStrings"].AppendChild(XmlElement);
        }

        /// <summary>
        /// 修改指定key的appSettings节点值
        /// </summary>
        /// <param name="key">节点key</param>
        /// <param name="value">要保存的值</param>
        public void SetAppSettingsNode(string key, string value)
        {
            try
            {
                bool isModify = false;//默认不允许修改  
                //查找<add key="isModify" value="true" />节点  
                foreach (XmlNode XmlNode in XmlDocument["configuration"]["appSettings"])
                {
                    // Comments and other element kinds are skipped. Each add child needs both key
                    // and value attributes, otherwise GetNamedItem returns null and the access
                    // throws.
                    if (XmlNode.Name == "add")
                    {
                        // Keys compare case-insensitively through ToLower, and only the first
                        // match is updated.
                        if (XmlNode.Attributes.GetNamedItem("key").Value.ToLower() == (key.ToLower()))
                        {
                            XmlNode.Attributes.GetNamedItem("value").Value = value;
                            isModify = true;
                            break;
                        }
                    }
                }
                if (!isModify)
                {
                    //新增一个<add key="" value=""/>节点  
                    AddAppSettingsNode(key, value);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 修改指定key的appSettings节点值
        /// </summary>
        /// <param name="key">节点key</param>
        /// <param name="value">保存的值</param>
        /// <param name="defaultValue">默认值</param>
        public void SetAppSettingsNode(string key, string value, string defaultValue)
        {
            try
            {
                bool isModify = false;//默认不允许修改  
                //查找<add key="isModify" value="true" />节点  
                foreach (XmlNode XmlNode in XmlDocument["configuration"]["appSettings"])
                {
                    if (XmlNode.Name == "add")
                    {
                        if (XmlNode.Attributes.GetNamedItem("key").Value.ToLower() == (key.ToLower()))
                        {
                            XmlNode.Attributes.GetNamedItem("value").Value = value;
                            isModify = true;
                            break;
                        }
                    }
                }
                // defaultValue applies only when a new entry is created and value is null or
                // empty. For example, ("AutoRun", "", "false") adds "false", but an existing
                // AutoRun is set to "".
                if (!isModify)
                {
                    //新增一个<add key="" value=""/>节点  
                    AddAppSettingsNode(key, string.IsNullOrEmpty(value) ? defaultValue : value);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            // Nothing reaches disk before this call.
            _XmlDocument.Save(_path);
        }

        #region IConfigurationSectionHandler 成员

        /// <summary> 
        /// 创建 
        /// </summary> 
        /// <param name="parent">父对象</param> 
        /// <param name="configContext">配置上下文对象</param> 
        /// <param name="section">节点信息</param> 
        /// <returns>返回对象</returns> 
        public object Create(object parent, object configContext, XmlNode section)
        {
            // Returns the name/value collection NameValueSectionHandler builds from the section.
            System.Configuration.NameValueSectionHandler NameValueSectionHandler = new System.Configuration.NameValueSectionHandler();
            return NameValueSectionHandler.Create(parent, configContext, section);
        }

        #endregion
    }
}
