/*
 * Holds one protocol's connection details and moves them to and from XML. SaveToXml writes an
 * element named after the protocol, with the upload flag as an attribute and four child elements,
 * which is the same shape the XmlNode constructor reads back.
 */
using System;
using System.Xml;

namespace EvvoNia {
    public class AceCfgCredentials {
        public string UserName { get; set; }
        public string Hostname { get; set; }
        public string Port { get; set; }
        public string HomeDirectory { get; set; }
        public bool UploadOnlyUffFile { get; set; }

        /// <summary>
        /// Becomes the element name in SaveToXml and has no accessor, so it is fixed once the
        /// object is built.
        /// </summary>
        private string ProtocolName;

        public AceCfgCredentials(string protocolName) {
            UserName = string.Empty;
            Hostname = string.Empty;
            Port = string.Empty;
            HomeDirectory = string.Empty;
            UploadOnlyUffFile = false;
            ProtocolName = protocolName;
        }

        /// <summary>
        /// Hostname comes before username here, unlike the property order, so callers must pass
        /// them in that order.
        /// </summary>
        public AceCfgCredentials(string hostname, string username, string protocolName, string port) {
            UserName = username;
            Hostname = hostname;
            Port = port;
            HomeDirectory = string.Empty;
            UploadOnlyUffFile = false;
            ProtocolName = protocolName;
        }

        /// <summary>
        /// Chaining to the protocol-only constructor means any element missing from the XML leaves
        /// its property as string.Empty rather than null.
        /// </summary>
        public AceCfgCredentials(XmlNode parent, string protocolName) : this(protocolName) {
            
            if (parent.Attributes.Count > 0) {
                foreach (XmlAttribute attr in parent.Attributes) {
                    if (attr.Name.Equals("UploadOnlyUff")) {
                        bool tempBool = false;

                        // A value that does not parse, such as "yes", leaves the flag false.
                        if (bool.TryParse(attr.Value, out tempBool)) {
                            UploadOnlyUffFile = tempBool;
                        }
                    }
                }
            }

            if (parent.HasChildNodes) {
                foreach (XmlNode node in parent.ChildNodes) {
                    // Names are matched case-sensitively and unknown children are ignored. If an
                    // element repeats, the last one wins.
                    switch (node.Name) {
                        case "Hostname":
                            Hostname = node.InnerText;
                            break;
                        case "Port":
                            Port = node.InnerText;
                            break;
                        case "UserName":
                            UserName = node.InnerText;
                            break;
                        case "HomeDirectory":
                            HomeDirectory = node.InnerText;
                            break;
                    }
                }

            }

        }

        public void SaveToXml(XmlDocument xml, XmlElement parentElement) {
            
            // A null or empty protocol name appends nothing, so the parent element gets no
            // credentials.
            if(string.IsNullOrEmpty(ProtocolName))
            {
                // I feel that exiting here is better than
                // throwing an exception, since nothing should continue at this point anyway
                return;
            }
            

            XmlElement credentialElement = xml.CreateElement(ProtocolName);
            // bool.ToString gives "True" or "False", which bool.TryParse in the XML constructor
            // reads back.
            credentialElement.SetAttribute("UploadOnlyUff", UploadOnlyUffFile.ToString());

            XmlElement element = xml.CreateElement("Hostname");
            element.InnerText = Hostname;
            credentialElement.AppendChild(element);


            element = xml.CreateElement("Port");
            element.InnerText = Port;
            credentialElement.AppendChild(element);

            element = xml.CreateElement("UserName");
            element.InnerText = UserName;
            credentialElement.AppendChild(element);

            element = xml.CreateElement("HomeDirectory");
            element.InnerText = HomeDirectory;
            credentialElement.AppendChild(element);

            parentElement.AppendChild(credentialElement);
        }
        
    }
}
