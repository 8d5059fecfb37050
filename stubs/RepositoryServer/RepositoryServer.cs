// Stands in for the ACE version repository server, which is not part of this product: it hosts
// AceRepositoryInterface at http://localhost:8000/AceRepository and AceRepositoryFileInterface at
// http://localhost:8000/AceFileRepository (WCF, BasicHttpBinding) and keeps users, files, versions
// and lock states in the data folder named on its command line, so they survive a restart.
// Start: mono RepositoryServer.exe <data folder>
//
// Data folder layout:
//   users/<name>.xml              a user, written by RepositoryUserInfo.WriteToXml
//   <CFG|TMP>/<name>/versions.xml every version, as <File Ver Name> records that
//                                 RepositoryFileInfo.ConstructFromXml reads
//   <CFG|TMP>/<name>/<version>.dat the content of that version
using EvvoNia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml;

namespace RepositoryServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class Repository : AceRepositoryInterface, AceRepositoryFileInterface
    {
        private readonly string dataFolder;

        // StoreRepositoryFile names no user, so the user a new file is locked to is the one that
        // last asked CanStoreRepositoryFile for that name.
        private readonly Dictionary<string, string> storingUsers = new Dictionary<string, string>();

        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: mono RepositoryServer.exe <data folder>");
                return 1;
            }
            Repository repository = new Repository(args[0]);
            ServiceHost host = new ServiceHost(repository);
            // Exact: listen on localhost only, not on every address of the machine.
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.HostNameComparisonMode = HostNameComparisonMode.Exact;
            host.AddServiceEndpoint(typeof(AceRepositoryInterface), binding, "http://localhost:8000/AceRepository");
            BasicHttpBinding fileBinding = new BasicHttpBinding();
            fileBinding.HostNameComparisonMode = HostNameComparisonMode.Exact;
            fileBinding.TransferMode = TransferMode.Streamed;
            fileBinding.MaxReceivedMessageSize = 4194304;
            host.AddServiceEndpoint(typeof(AceRepositoryFileInterface), fileBinding, "http://localhost:8000/AceFileRepository");
            host.Open();
            Console.WriteLine("ACE repository stand-in at http://localhost:8000/, data in {0}", Path.GetFullPath(args[0]));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public Repository(string dataFolder)
        {
            this.dataFolder = dataFolder;
            Directory.CreateDirectory(Path.Combine(dataFolder, "users"));
        }

        #region users

        public List<string> GetRepositoryUserNames()
        {
            return Directory.GetFiles(Path.Combine(dataFolder, "users"), "*.xml").Select(LoadUser).Where(u => u != null).Select(u => u.UserName).OrderBy(n => n).ToList();
        }

        public RepositoryUserInfo GetRepositoryUserDetails(string username)
        {
            string path = UserPath(username);
            return File.Exists(path) ? LoadUser(path) : null;
        }

        public bool AddRepositoryUser(RepositoryUserInfo userInfo)
        {
            if (userInfo == null || string.IsNullOrEmpty(userInfo.UserName) || File.Exists(UserPath(userInfo.UserName)))
            {
                return false;
            }
            XmlDocument xml = new XmlDocument();
            XmlElement root = xml.CreateElement("RepositoryUser");
            xml.AppendChild(root);
            userInfo.WriteToXml(xml, root);
            xml.Save(UserPath(userInfo.UserName));
            return true;
        }

        public bool DeleteRepositoryUser(string userName)
        {
            string path = UserPath(userName);
            if (!File.Exists(path))
            {
                return false;
            }
            File.Delete(path);
            return true;
        }

        private string UserPath(string userName)
        {
            return Path.Combine(dataFolder, "users", Key(userName) + ".xml");
        }

        private static RepositoryUserInfo LoadUser(string path)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(path);
            return RepositoryUserInfo.ConstructFromXml(xml, "RepositoryUser");
        }

        #endregion

        #region files

        public List<RepositoryFileInfo> GetRepositoryFiles(RepositoryFileType fileType)
        {
            List<RepositoryFileInfo> files = new List<RepositoryFileInfo>();
            string folder = Path.Combine(dataFolder, fileType.ToString());
            if (Directory.Exists(folder))
            {
                foreach (string fileFolder in Directory.GetDirectories(folder))
                {
                    RepositoryFileInfo current = LoadVersions(fileFolder, fileType).LastOrDefault();
                    if (current != null)
                    {
                        files.Add(current);
                    }
                }
            }
            return files.OrderBy(f => f.FileName).ToList();
        }

        public RepositoryFileInfo GetRepositoryCurrentFileVersion(string fileName, RepositoryFileType fileType)
        {
            return LoadVersions(FileFolder(fileName, fileType), fileType).LastOrDefault();
        }

        public List<RepositoryFileInfo> GetRepositoryFileVersionHistory(string fileName, RepositoryFileType fileType)
        {
            return LoadVersions(FileFolder(fileName, fileType), fileType);
        }

        public bool CanStoreRepositoryFile(string fileName, string userName, RepositoryFileType fileType)
        {
            RepositoryFileInfo current = GetRepositoryCurrentFileVersion(fileName, fileType);
            bool canStore = current == null || (current.RepositoryState == RepositoryFileState.LOCKED && current.UserName == userName);
            if (canStore)
            {
                storingUsers[fileType + "/" + fileName] = userName;
            }
            return canStore;
        }

        public bool StoreRepositoryFile(string fileName, bool firstDataChunk, byte[] data, int dataLength, RepositoryFileType fileType)
        {
            string folder = FileFolder(fileName, fileType);
            List<RepositoryFileInfo> versions = LoadVersions(folder, fileType);
            RepositoryFileInfo current = versions.LastOrDefault();
            string userName;
            if (current == null)
            {
                // A new name starts at version 1, checked out to the user that asked to store it.
                if (!firstDataChunk || !storingUsers.TryGetValue(fileType + "/" + fileName, out userName))
                {
                    return false;
                }
                current = new RepositoryFileInfo() { FileName = fileName, FileType = fileType, Version = 1, UserName = userName, Description = "New file", RepositoryState = RepositoryFileState.LOCKED };
                versions.Add(current);
                SaveVersions(folder, versions);
            }
            else if (current.RepositoryState != RepositoryFileState.LOCKED)
            {
                return false;
            }
            using (FileStream content = new FileStream(ContentPath(folder, current.Version), firstDataChunk ? FileMode.Create : FileMode.Append))
            {
                content.Write(data, 0, dataLength);
            }
            return true;
        }

        public bool CheckOutFile(string fileName, string userName, string description, RepositoryFileType fileType)
        {
            string folder = FileFolder(fileName, fileType);
            List<RepositoryFileInfo> versions = LoadVersions(folder, fileType);
            RepositoryFileInfo current = versions.LastOrDefault();
            if (current == null || current.RepositoryState != RepositoryFileState.RELEASED)
            {
                return false;
            }
            RepositoryFileInfo working = new RepositoryFileInfo(current) { Version = current.Version + 1, UserName = userName, Description = description, RepositoryState = RepositoryFileState.LOCKED };
            File.Copy(ContentPath(folder, current.Version), ContentPath(folder, working.Version), true);
            versions.Add(working);
            SaveVersions(folder, versions);
            return true;
        }

        public bool CheckInFile(string fileName, string userName, string description, RepositoryFileType fileType)
        {
            string folder = FileFolder(fileName, fileType);
            List<RepositoryFileInfo> versions = LoadVersions(folder, fileType);
            RepositoryFileInfo current = versions.LastOrDefault();
            if (current == null || current.RepositoryState != RepositoryFileState.LOCKED || current.UserName != userName)
            {
                return false;
            }
            current.RepositoryState = RepositoryFileState.RELEASED;
            current.Description = description;
            current.ResetTimestamp();
            SaveVersions(folder, versions);
            return true;
        }

        public bool RevertFile(string fileName, string userName, RepositoryFileType fileType)
        {
            // The working version is dropped; the one before it (RELEASED) is current again. A
            // file that never was checked in leaves the repository.
            string folder = FileFolder(fileName, fileType);
            List<RepositoryFileInfo> versions = LoadVersions(folder, fileType);
            RepositoryFileInfo current = versions.LastOrDefault();
            if (current == null || current.RepositoryState != RepositoryFileState.LOCKED || current.UserName != userName)
            {
                return false;
            }
            File.Delete(ContentPath(folder, current.Version));
            versions.Remove(current);
            SaveVersions(folder, versions);
            return true;
        }

        public bool CheckOutOverrideFile(string fileName, string userName, string description, RepositoryFileType fileType)
        {
            string folder = FileFolder(fileName, fileType);
            List<RepositoryFileInfo> versions = LoadVersions(folder, fileType);
            RepositoryFileInfo current = versions.LastOrDefault();
            if (current == null || current.RepositoryState != RepositoryFileState.LOCKED)
            {
                return false;
            }
            current.UserName = userName;
            current.Description = description;
            current.ResetTimestamp();
            SaveVersions(folder, versions);
            return true;
        }

        public Stream GetRepositoryFile(string fileName, int fileVersion, RepositoryFileType fileType)
        {
            string folder = FileFolder(fileName, fileType);
            List<RepositoryFileInfo> versions = LoadVersions(folder, fileType);
            RepositoryFileInfo info = fileVersion == -1 ? versions.LastOrDefault() : versions.FirstOrDefault(v => v.Version == fileVersion);
            if (info == null || !File.Exists(ContentPath(folder, info.Version)))
            {
                throw new FaultException(string.Format("{0} {1} version {2} is not in the repository", fileType, fileName, fileVersion));
            }
            return new MemoryStream(File.ReadAllBytes(ContentPath(folder, info.Version)));
        }

        private string FileFolder(string fileName, RepositoryFileType fileType)
        {
            return Path.Combine(dataFolder, fileType.ToString(), Key(fileName));
        }

        private static string ContentPath(string folder, int version)
        {
            return Path.Combine(folder, version + ".dat");
        }

        private static List<RepositoryFileInfo> LoadVersions(string folder, RepositoryFileType fileType)
        {
            List<RepositoryFileInfo> versions = new List<RepositoryFileInfo>();
            string path = Path.Combine(folder, "versions.xml");
            if (File.Exists(path))
            {
                XmlDocument xml = new XmlDocument();
                xml.Load(path);
                foreach (XmlNode node in xml.DocumentElement.ChildNodes)
                {
                    RepositoryFileInfo info = RepositoryFileInfo.ConstructFromXml(node);
                    info.FileType = fileType;
                    versions.Add(info);
                }
            }
            return versions;
        }

        private static void SaveVersions(string folder, List<RepositoryFileInfo> versions)
        {
            if (versions.Count == 0)
            {
                Directory.Delete(folder, true);
                return;
            }
            Directory.CreateDirectory(folder);
            XmlDocument xml = new XmlDocument();
            XmlElement root = xml.CreateElement("Versions");
            xml.AppendChild(root);
            foreach (RepositoryFileInfo info in versions)
            {
                XmlElement file = xml.CreateElement("File");
                file.SetAttribute("Ver", info.Version.ToString());
                file.SetAttribute("Name", info.FileName);
                AppendChild(file, "Description", info.Description);
                AppendChild(file, "Timestamp", info.Timestamp);
                AppendChild(file, "User", info.UserName);
                AppendChild(file, "Status", info.RepositoryState.ToString());
                root.AppendChild(file);
            }
            xml.Save(Path.Combine(folder, "versions.xml"));
        }

        private static void AppendChild(XmlElement parent, string name, string text)
        {
            XmlElement child = parent.OwnerDocument.CreateElement(name);
            child.InnerText = text;
            parent.AppendChild(child);
        }

        #endregion

        /// <summary>
        /// A name as a file or folder name: escaped so that no name reaches outside its folder.
        /// </summary>
        private static string Key(string name)
        {
            return Uri.EscapeDataString(name ?? string.Empty).Replace(".", "%2E");
        }
    }
}
