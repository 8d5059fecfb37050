using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace EvvoNia
{
    /// <summary>
    /// Stores information about an ACE file stored in the ACE repository
    /// </summary>
    public class RepositoryFileInfo
    {
        /// <summary>
        /// Name of the file
        /// </summary>
        public string FileName
        {
            get;
            set;
        }

        /// <summary>
        /// Type of file
        /// </summary>
        public RepositoryFileType FileType
        {
            get;
            set;
        }

        /// <summary>
        /// Version of the file
        /// </summary>
        public Int32 Version
        {
            get;
            set;
        }

        /// <summary>
        /// Description of the file
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Username of the repository client with the file locked
        /// </summary>
        public string UserName
        {
            get;
            set;
        }

        /// <summary>
        /// State of the file
        /// </summary>
        public RepositoryFileState RepositoryState
        {
            get;
            set;
        }

        /// <summary>
        /// [Internal] Timestamp for database manipulation
        /// </summary>
        DateTime _Timestamp = DateTime.Now;

        /// <summary>
        /// Default constructor
        /// </summary>
        public RepositoryFileInfo()
        {
            // The timestamp is not set here; it already holds the construction time.
            FileName = string.Empty;
            FileType = RepositoryFileType.NONE;
            Version = 0;
            Description = string.Empty;
            UserName = string.Empty;
            RepositoryState = RepositoryFileState.NOT_EXIST;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public RepositoryFileInfo(RepositoryFileInfo existing)
        {
            // The timestamp is not copied, so the copy keeps the time it was constructed.
            FileName = existing.FileName;
            FileType = existing.FileType;
            Version = existing.Version;
            Description = existing.Description;
            UserName = existing.UserName;
            RepositoryState = existing.RepositoryState;
        }

        /// <summary>
        /// Descriptive string of object
        /// </summary>
        public override string ToString()
        {
            // Produces two lines, each ending in a line break.
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("File={0} Version={1} Date={2} [{3}]", FileName, Version.ToString(), this.Timestamp, this.RepositoryState.ToString());
            builder.AppendLine();
            builder.AppendFormat("   User={0}  Descr={1}", this.UserName, this.Description);
            builder.AppendLine();
            return builder.ToString();
        }

        /// <summary>
        /// Timestamp of the file save on the server associated to this entry
        /// </summary>
        public string Timestamp
        {
            get
            {
                // Uses the current culture's short date and short time. Seconds are dropped, so
                // reading the value and writing it back loses them.
                return _Timestamp.ToShortDateString() + " " + _Timestamp.ToShortTimeString();
            }
            set
            {
                try
                {
                    // A value that cannot be parsed, including an empty string, leaves the
                    // previous timestamp in place.
                    _Timestamp = DateTime.Parse(value);
                }
                catch
                {
                    // Invalid date/time
                }
            }
        }

        /// <summary>
        /// Sets the state to locked or released
        /// </summary>
        public void SetState(string state)
        {
            // Matching is exact and case-sensitive against the names LOCKED and RELEASED. Any
            // other text leaves the state unchanged.
            if (state.Equals(RepositoryFileState.LOCKED.ToString()))
                RepositoryState = RepositoryFileState.LOCKED;
            else if (state.Equals(RepositoryFileState.RELEASED.ToString()))
                RepositoryState = RepositoryFileState.RELEASED;
        }

        /// <summary>
        /// Resets the timestamp to the current date/time
        /// </summary>
        public void ResetTimestamp()
        {
            _Timestamp = DateTime.Now;
        }

        /// <summary>
        /// Constructs a file info object from an XML node
        /// </summary>
        public static RepositoryFileInfo ConstructFromXml(XmlNode node)
        {
            // Returns null unless the node has a non-empty User child. Version stays 0 when Ver is
            // missing or not a number. Names are case-sensitive, and a repeated element keeps the
            // last one's text.
            RepositoryFileInfo file = null;
            Int32 ver = 0;
            string localUser = null;
            string desc = string.Empty;
            string stamp = string.Empty;
            string state = string.Empty;
            string fileName = string.Empty;

            // Process attributes for version and name
            if ( node.Attributes.Count > 0 )
            {
                foreach (XmlAttribute attr in node.Attributes)
                {
                    if (attr.Name.Equals("Ver"))
                    {
                        Int32.TryParse(attr.Value, out ver);
                    }
                    else if (attr.Name.Equals("Name"))
                    {
                        fileName = attr.Value;
                    }
                }
            }

            // Gather other stuff
            if (node.HasChildNodes)
            {
                foreach (XmlElement child in node.ChildNodes.OfType<XmlElement>())
                {
                    switch (child.Name)
                    {
                        case "Description":
                            desc = child.InnerText;
                            break;

                        case "Timestamp":
                            stamp = child.InnerText;
                            break;

                        case "User":
                            localUser = child.InnerText;
                            break;

                        case "Status":
                            state = child.InnerText;
                            break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(localUser))
            {
                file = new RepositoryFileInfo();
                file.FileName = fileName;
                file.Version = ver;
                file.UserName = localUser;
                file.Description = desc;
                // A missing or empty Timestamp element leaves the time this object was created.
                file.Timestamp = stamp;
                // A missing or unknown Status keeps NOT_EXIST.
                file.SetState(state);
            }
            return file;
        }
    }
}
