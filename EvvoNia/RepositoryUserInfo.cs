using System;
using System.Linq;
using System.Xml;

namespace EvvoNia
{
    /// <summary>
    /// Defines information about a user of the repository
    /// </summary>
    public class RepositoryUserInfo
    {
        /// <summary>
        /// Name of the user
        /// </summary>
        public string UserName
        {
            get;
            set;
        }

        /// <summary>
        /// Description of the user
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Contact information for the user
        /// </summary>
        public string ContactInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Default private constructor not to be used
        /// </summary>
        private RepositoryUserInfo()
        {
            // Fields start empty rather than null, and the name-only constructor relies on this.
            UserName = string.Empty;
            Description = string.Empty;
            ContactInfo = string.Empty;
        }

        /// <summary>
        /// Constructor for a user
        /// </summary>
        public RepositoryUserInfo(string userName, string description, string contactInfo)
        {
            // Values are stored as given, so null arguments stay null.
            UserName = userName;
            Description = description;
            ContactInfo = contactInfo;
        }

        /// <summary>
        /// Constructor for a user
        /// </summary>
        public RepositoryUserInfo(string userName)
            : this()
        {
            UserName = userName;
        }

        /// <summary>
        /// Writes xml node data into an existing xml document for a user
        /// </summary>
        public void WriteToXml(XmlDocument xml, XmlElement root)
        {
            // Writes three sibling elements directly under root with no wrapper. ConstructFromXml
            // reads the same names back from the children of the document element.
            XmlElement child = xml.CreateElement("User");
            child.InnerText = this.UserName;
            root.AppendChild(child);

            child = xml.CreateElement("Description");
            child.InnerText = this.Description;
            root.AppendChild(child);

            child = xml.CreateElement("Contact");
            child.InnerText = this.ContactInfo;
            root.AppendChild(child);
        }
        
        /// <summary>
        /// Constructs a new user from an XML document
        /// </summary>
        /// <param name="rootElementName">Name of the repository</param>
        public static RepositoryUserInfo ConstructFromXml(XmlDocument xml, string rootElementName)
        {
            // Returns null unless a non-empty User element is found.
            RepositoryUserInfo user = null;
            string name = string.Empty;
            string desc = string.Empty;
            string contact = string.Empty;

            if (xml.HasChildNodes)
            {
                // Only the document's top-level nodes are checked, so rootElementName must name
                // the document element. Deeper elements with that name are ignored.
                foreach (XmlNode node in xml.ChildNodes)
                {
                    if (node.Name.Equals(rootElementName))
                    {
                        if (node.HasChildNodes)
                        {
                            // Unknown elements are skipped, and a repeated element keeps the last
                            // one's text.
                            foreach (XmlNode child in node.ChildNodes)
                            {
                                switch (child.Name)
                                {
                                    case "User":
                                        name = child.InnerText;
                                        break;

                                    case "Description":
                                        desc = child.InnerText;
                                        break;

                                    case "Contact":
                                        contact = child.InnerText;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            
            if ( !string.IsNullOrEmpty(name))
                user = new RepositoryUserInfo(name, desc, contact);

            return user;
        }

        /// <summary>
        /// Formatted string for object
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, Desc:{1}, Contact:{2}", this.UserName, this.Description, this.ContactInfo);
        }
    }
}
