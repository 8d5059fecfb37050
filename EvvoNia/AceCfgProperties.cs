/*
 * Holds a template's header properties and round-trips them through a TemplateProperties XML
 * element. These properties include the name, version, description, compiled file name, compile
 * flags, timestamps, credentials for three transfer kinds and a protocol list. The XML constructor
 * starts from the parameterless constructor's defaults and overwrites only what the file holds.
 * SaveToXml writes the same element names that constructor reads back.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace EvvoNia {
    public class AceCfgProperties {
        /// <summary>
        /// Name of the template this one was built from. It is saved as BaseTemplate only when
        /// non-empty.
        /// </summary>
        public string BaseTemplateName { get; set; }
        /// <summary>
        /// Template name (unique identifier) - this is the main product line ID
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Description for this Template file
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// version for this Template
        /// </summary>
        public int Version { get; set; }
        /// <summary>
        /// indicates if the Template should be compiled to UFF format
        /// </summary>
        public bool CompileToUFF { get; set; }
        /// <summary>
        /// indicates if the UFF  should be compiled for HCP_NT
        /// </summary>
        public bool CompileForHCPNT { get; set; }
        /// <summary>
        /// indicates if the UFF  should be compiled for HCP2
        /// </summary>
        public bool CompileForHCP2 { get; set; }
        /// <summary>
        /// Default filename for compiled UFF data
        /// </summary>
        public string UffFileName { get; set; }
        /// <summary>
        /// Time stamp when this Template was created
        /// </summary>
        public DateTime Created { get; set; }
        /// <summary>
        /// Read from TimeStampSaved. It keeps the construction time when that element is absent or
        /// cannot be parsed.
        /// </summary>
        public DateTime LastModified { get; set; }
        /// <summary>
        /// The three credential sets are built with the kind names FTP, SCP and TTERM. Each is
        /// replaced by one read from the element of the same name when that element is present.
        /// </summary>
        public AceCfgCredentials FtpCredentials { get; set; }
        public AceCfgCredentials ScpCredentials { get; set; }
        public AceCfgCredentials TTermCredentials { get; set; }
        /// <summary>
        /// Protocol names from PROTOCOL elements, sorted after loading and saved in list order.
        /// </summary>
        public List<string> protocols { get; set; }
        public string localConfigurationPath { get; set; }
        /// <summary>
        /// Constructs the template properties
        /// </summary>
        public AceCfgProperties() {
            // we use string.Empty in place of null strings so that we can always safely call .Length, .Trim(), etc...
            BaseTemplateName = string.Empty;
            // All three compile flags start true and both timestamps start at construction time.
            // The XML constructor takes the compile flags from the file and overrides only what
            // else it holds.
            Name = string.Empty;
            Version = 0;
            Description = string.Empty;
            CompileToUFF = true;
            CompileForHCPNT = true;
            CompileForHCP2 = true;
            UffFileName = string.Empty;
            Created = DateTime.Now;
            LastModified = DateTime.Now;
            protocols = new List<string>();
            localConfigurationPath = string.Empty;
            FtpCredentials = new AceCfgCredentials("FTP");
            ScpCredentials = new AceCfgCredentials("SCP");
            TTermCredentials = new AceCfgCredentials("TTERM");
        }

        public AceCfgProperties(XmlNode parent) : this() {
            // Each compile flag is on only when its element is present.
            CompileToUFF = CompileForHCPNT = CompileForHCP2 = false;
            // Element names are matched exactly and case-sensitively, and unknown names are
            // ignored. A repeated element overwrites the earlier value, except PROTOCOLS, which
            // appends and sorts again.
            foreach (XmlNode propNode in parent.ChildNodes) {
                switch (propNode.Name) {
                    case "BaseTemplate":
                        BaseTemplateName = propNode.InnerText;
                        break;
                    case "Name":
                        Name = propNode.InnerText;
                        break;
                    case "Version":
                        int templateVersion = 0;
                        // A non-numeric Version leaves the default 0.
                        if (int.TryParse(propNode.InnerText, out templateVersion)) {
                            Version = templateVersion;
                        }
                        break;
                    case "Description":
                        Description = propNode.InnerText;
                        break;
                    case "UFFName":
                        UffFileName = propNode.InnerText;
                        break;
                    case "FTP":
                        FtpCredentials = new AceCfgCredentials(propNode, "FTP");
                        break;
                    case "SCP":
                        ScpCredentials = new AceCfgCredentials(propNode, "SCP");
                        break;
                    case "TTERM":
                        TTermCredentials = new AceCfgCredentials(propNode, "TTERM");
                        break;
                    case "UFF":
                        // These elements act as flags: their presence, not their text, turns the
                        // option on.
                        CompileToUFF = true;
                        break;
                    case "CompileHCPNT":
                        CompileForHCPNT = true;
                        break;
                    case "CompileHCP2":
                        CompileForHCP2 = true;
                        break;
                    case "TimeStampCreated":
                        // DateTime.Parse uses the current culture, as do the short date and time
                        // strings SaveToXml writes. A failed parse keeps the construction-time
                        // value.
                        try {
                            Created = DateTime.Parse(propNode.InnerText);
                        }
                        catch { }
                        break;
                    case "TimeStampSaved":
                        try {
                            LastModified = DateTime.Parse(propNode.InnerText);
                        }
                        catch { }
                        break;
                    case "PROTOCOLS":
                        if (propNode.HasChildNodes) {
                            foreach (XmlNode protocol in propNode.ChildNodes) {
                                if (protocol.Name.Equals("PROTOCOL")) {
                                    protocols.Add(protocol.InnerText);
                                }
                            }
                            if (protocols.Count > 0) {
                                // Sorting uses the default string comparer, so the saved order no
                                // longer depends on the order in the file.
                                protocols.Sort();
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Version, both timestamps, all three credential blocks and the PROTOCOLS element are
        /// always written, even when the list is empty. Empty strings are left out.
        /// </summary>
        public void SaveToXml(XmlDocument xml, XmlElement parentElement) {
            XmlElement templatePropertiesElement = xml.CreateElement("TemplateProperties");

            if (!string.IsNullOrEmpty(BaseTemplateName)) {
                XmlElement newNode = xml.CreateElement("BaseTemplate");
                newNode.InnerText = BaseTemplateName;
                templatePropertiesElement.AppendChild(newNode);
            }
            if (!string.IsNullOrEmpty(Name)) {
                XmlElement newNode = xml.CreateElement("Name");
                newNode.InnerText = Name;
                templatePropertiesElement.AppendChild(newNode);
            }
            XmlElement versionNode = xml.CreateElement("Version");
            versionNode.InnerText = Version.ToString();
            templatePropertiesElement.AppendChild(versionNode);
            if (!string.IsNullOrEmpty(Description)) {
                XmlElement newNode = xml.CreateElement("Description");
                newNode.InnerText = Description;
                templatePropertiesElement.AppendChild(newNode);
            }
            if (!string.IsNullOrEmpty(UffFileName)) {
                XmlElement newNode = xml.CreateElement("UFFName");
                newNode.InnerText = UffFileName;
                templatePropertiesElement.AppendChild(newNode);
            }

            // CompileHCPNT and CompileHCP2 are nested under CompileToUFF. With CompileToUFF false
            // neither is written, so on reload all three flags come back false even if the HCP
            // flags were true.
            if (CompileToUFF) {
                XmlElement newNode = xml.CreateElement("UFF");
                templatePropertiesElement.AppendChild(newNode);
                if (CompileForHCPNT) {
                    newNode = xml.CreateElement("CompileHCPNT");
                    templatePropertiesElement.AppendChild(newNode);
                }
                if (CompileForHCP2) {
                    newNode = xml.CreateElement("CompileHCP2");
                    templatePropertiesElement.AppendChild(newNode);
                }
            }
            XmlElement timeStampNode = xml.CreateElement("TimeStampCreated");
            // Date and time are joined with a space in the current culture's short formats, the
            // text the XML constructor parses back.
            timeStampNode.InnerText = Created.ToShortDateString() + " " + Created.ToShortTimeString();
            templatePropertiesElement.AppendChild(timeStampNode);
            timeStampNode = xml.CreateElement("TimeStampSaved");
            timeStampNode.InnerText = LastModified.ToShortDateString() + " " + LastModified.ToShortTimeString();
            templatePropertiesElement.AppendChild(timeStampNode);

            FtpCredentials.SaveToXml(xml, templatePropertiesElement);
            ScpCredentials.SaveToXml(xml, templatePropertiesElement);
            TTermCredentials.SaveToXml(xml, templatePropertiesElement);
            // Save supported protocols
            XmlElement protocolsElement = xml.CreateElement("PROTOCOLS");
            foreach (string protocol in protocols) {
                XmlElement protocolElement = xml.CreateElement("PROTOCOL");
                protocolElement.InnerText = protocol;
                protocolsElement.AppendChild(protocolElement);
            }
            templatePropertiesElement.AppendChild(protocolsElement);
            parentElement.AppendChild(templatePropertiesElement);
        }
    }
}
