using Microsoft.Win32;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace EvvoNia {
    public class AceApplicationSettings {
        private string FILENAME;
        private string registryPath = @"Software\Selnerel\ACE";
        private XmlDocument doc = new XmlDocument();

        public AceApplicationSettings(string filename) {
            FILENAME = filename;
            string path = null;

            // PRIOR to GlobalACE v3.6.0, the storage loaction for the settings
            // would be the user's Personal directory in the path Selnerel\ACE
            // We have migrated to the LocalApplicationData in the path Selnerel\ACE
            // This section checks for the settings in the NEW place first
            path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Selnerel", "ACE", FILENAME);

            // The LocalApplicationData copy wins whenever it exists. The registry and the Personal
            // folder are only consulted when it is absent.
            if (File.Exists(path)) {
                // A corrupt or unreadable file leaves doc empty rather than failing construction.
                // The first SetSetting then rebuilds the userSettings root from scratch.
                try {
                    doc.Load(path);
                }
                catch {
                    // there's nothing to do about it, so we'll just continue on
                }
            }
            else {
                // Reset here so the later null test can tell whether the registry supplied a
                // folder.
                path = null;

                // The NEW location for the settings won't exist if Selnerel started
                // and created the settings file before ACtoolkit ran, or the user
                // opened and saved comm profiles before upgrading to v3.6.x
                // ACE 3.6 will also save the settings file to the old location hereafter
                RegistryKey key = Registry.CurrentUser.OpenSubKey(registryPath);

                // When the key or the value is missing, the Personal folder is written into the
                // registry as the default. The path stays null, so the fallback below supplies the
                // same folder for this run.
                if (key != null) {
                    // In this case, we may have a workingLocation stored in teh Registry
                    path = (string)key.GetValue("workingLocation");

                    if (path != null) {
                        path = Path.Combine(path, "Selnerel", "ACE", FILENAME);
                    }
                    else {
                        // set the default location for this setting, the user's
                        // Personal directory (AKA "Documents")
                        using (RegistryKey newKey = Registry.CurrentUser.CreateSubKey(registryPath)) {
                            newKey.SetValue("workingLocation", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                        }
                    }
                    key.Close();
                }
                else {
                    // the registry key doesn't exist, so set the default location
                    // for this setting, the user's Personal directory (AKA "Documents")
                    using (RegistryKey newKey = Registry.CurrentUser.CreateSubKey(registryPath)) {
                        newKey.SetValue("workingLocation", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                    }
                }

                // Reached when the registry had no workingLocation. Personal/Selnerel/ACE/FILENAME
                // is then the only candidate left.
                if (path == null) {
                    // last ditch attempt to find a working path
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Selnerel", "ACE", FILENAME);
                }

                // just in case the last ditch attempt succeeds
                if (File.Exists(path)) {
                    // The settings may load from any of the three folders, but Save always writes
                    // to LocalApplicationData. After one save, later runs read only from there.
                    try {
                        doc.Load(path);
                    }
                    catch {
                        // there's nothing to do about it, so we'll just continue on
                    }
                }
            }
        }

        /// <summary>
        /// The data folder under a local storage location, as both editors use it.
        /// </summary>
        public static string DeterminePath(string pathbase)
        {
            string result = pathbase;
            bool done = false;
            if (result.EndsWith(@"\ACE", StringComparison.CurrentCultureIgnoreCase))
            {
                if (!Directory.Exists(result))
                {
                    Directory.CreateDirectory(result);
                }
                done = true;
            }
            if (!done)
            {
                result = Path.Combine(pathbase, "Selnerel", "ACE");
                if (Directory.Exists(result))
                {
                    done = true;
                }
            }
            if(!done)
            {
                result = Path.Combine(pathbase, "ACE");
                if (!Directory.Exists(result))
                {
                    Directory.CreateDirectory(result);
                }
            }
            return result;
        }

        /// <summary>
        /// Fills the image list with the .ico files of the Images folder that both editors share,
        /// at the given size. Returns false when the folder is missing or holds no .ico files.
        /// </summary>
        public static bool LoadImages(ImageList imageList, Size imageSize)
        {
            bool success = false;
            // The icon folder is fixed under LocalApplicationData and does not follow
            // LocalStorageLocation. ImportIconFiles extracts to the same path, so the two must
            // change together.
            string folderName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Selnerel", "ACE", "Images");
            if (Directory.Exists(folderName))
            {
                DirectoryInfo dir = new DirectoryInfo(folderName);
                FileInfo[] files = Array.FindAll(dir.GetFiles(), file => file.Extension.Equals(".ico", StringComparison.OrdinalIgnoreCase));
                // The list is cleared before reloading so a re-import does not collide with
                // existing keys.
                imageList.Images.Clear();
                // Set before the icons are added: under Mono a later change of size drops their keys.
                imageList.ImageSize = imageSize;
                foreach (FileInfo info in files)
                {
                    // Image.FromFile keeps the file locked until the image is disposed. Copying
                    // into a new Bitmap and disposing the original releases the .ico, so a later
                    // icon import can overwrite it.
                    Image imgInFile = Image.FromFile(info.FullName);
                    Image image = new Bitmap(imgInFile);
                    // Keys are the upper-cased file name with its extension, for example
                    // "PUMP.ICO". GetIconIndex upper-cases its argument to match, so icon names in
                    // the template compare case-insensitively.
                    imageList.Images.Add(info.Name.ToUpper(), image);
                    imgInFile.Dispose();
                }
                if (imageList.Images.Count > 0)
                {
                    success = true;
                }
            }
            return success;
        }

        public void Save() {
            string path = null;

            path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Selnerel", "ACE");

            // CreateDirectory also makes the missing Selnerel and ACE parents. Without it, doc.Save
            // would throw on a first run.
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }

            path = Path.Combine(path, FILENAME);

            // If nothing was loaded and nothing was set, doc has no root element. XmlDocument.Save
            // then throws.
            doc.Save(path);
        }

        public void SetSetting(string name, bool value) {
            SetSetting(name, value.ToString());
        }

        public void SetSetting(string name, int value) {
            SetSetting(name, value.ToString());
        }

        public void SetSetting(string name, Point value) {
            // Point and Size are stored as "X,Y" and "Width,Height", for example "640,480".
            // GetSettingAsPoint and GetSettingAsSize split on the comma to read them back.
            SetSetting(name, String.Format("{0},{1}", value.X, value.Y));
        }

        public void SetSetting(string name, Size value) {
            SetSetting(name, String.Format("{0},{1}", value.Width, value.Height));
        }

        public void SetSetting(string name, string value) {
            // This setting goes to the registry and is also written into the XML.
            // GetSettingAsString reads it back only from the registry, so the XML copy is never
            // read.
            if (name.Equals("LocalStorageLocation")) {
                // This will save the workingLocatoin in the Registry, which is separate
                // from the other settings which are saved in the xml config file
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryPath)) {
                    key.SetValue("workingLocation", value);
                }
            }

            XmlNode userSettings = null;
            XmlElement settingElement = null;
            XmlNode valueElement = null;

            // Only top-level children are scanned, so a userSettings element nested deeper is not
            // matched.
            if (doc.HasChildNodes) {
                foreach (XmlNode node in doc.ChildNodes) {
                    if (node.Name.Equals("userSettings")) {
                        userSettings = node;
                        break;
                    }
                }
            }

            // The element is appended as the document's root. This only works when doc has no
            // other root element.
            if (userSettings == null) {
                // create the user settings node
                userSettings = doc.CreateElement("userSettings");
                doc.AppendChild(userSettings);
            }

            if (userSettings.HasChildNodes) {
                foreach (XmlNode node in userSettings.ChildNodes) {
                    if (node.Name.Equals("setting") && node.Attributes.Count > 0) {
                        foreach (XmlAttribute attr in node.Attributes) {
                            // The first setting with a matching name attribute is reused, so
                            // duplicate names are never created by this method.
                            if (attr.Name.Equals("name") && attr.InnerText.Equals(name)) {
                                settingElement = (XmlElement)node;
                            }
                        }

                        if (settingElement != null) {
                            break;
                        }
                    }
                }
            }

            if (settingElement == null) {
                // create new settings element
                XmlElement element = doc.CreateElement("setting");
                element.SetAttribute("name", name);
                userSettings.AppendChild(element);
                settingElement = element;
            }

            // Only the first value child is updated. Any later value elements are left as they
            // are.
            if (settingElement.HasChildNodes) {
                foreach (XmlNode node in settingElement.ChildNodes) {
                    if (node.Name.Equals("value")) {
                        valueElement = node;
                        break;
                    }
                }
            }

            if (valueElement == null) {
                valueElement = doc.CreateElement("value");
                settingElement.AppendChild(valueElement);
            }

            valueElement.InnerText = value;
        }


        /// <summary>
        /// Returns an empty string when the setting or its value element is absent.
        /// LocalStorageLocation can instead return null when the registry key itself does not
        /// exist.
        /// </summary>
        public string GetSettingAsString(string name) {
            string setting = string.Empty;

            if (name.Equals("LocalStorageLocation")) {
                // THIS section must remain to pick up the working directory that might have been
                // saved in the Registry by the previous code.. we moved the workingLocation setting
                // to the config file itself and wrote the setter so that it saves it in the registry
                // which in turn will diverge from the previous code in setting this value
                string path = null;
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registryPath);

                if (key != null) {
                    path = (string)key.GetValue("workingLocation");

                    // The default is written through a separate CreateSubKey handle and then
                    // re-read through the original key. The result therefore depends on that key
                    // seeing the new value.
                    if (path == null) {
                        using (RegistryKey newKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(registryPath)) {
                            newKey.SetValue("workingLocation", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                        }
                        path = (string)key.GetValue("workingLocation");
                    }
                    key.Close();
                }

                setting = path;
            }
            else {
                XmlNode node = null;

                // The XPath requires userSettings to be the document root. That is the same layout
                // SetSetting produces.
                foreach (XmlNode candidate in doc.SelectNodes("/userSettings/setting")) {
                    XmlAttribute nameAttr = candidate.Attributes["name"];

                    if (nameAttr != null && nameAttr.Value.Equals(name)) {
                        node = candidate;
                        break;
                    }
                }

                if (node != null) {
                    XmlNode valueNode = node.SelectSingleNode("./value");

                    if (valueNode != null) {
                        setting = valueNode.InnerText;
                    }
                }
            }

            return setting;
        }

        public bool GetSettingAsBool(string name, bool defaultValue) {
            bool setting;

            // Uses bool.TryParse, so it accepts "True"/"False" in any case. bool.ToString in
            // SetSetting writes "True" or "False".
            if (!bool.TryParse(GetSettingAsString(name), out setting)) {
                setting = defaultValue;
            }

            return setting;
        }

        public int GetSettingAsInt(string name, int defaultValue) {
            int setting;

            if (!int.TryParse(GetSettingAsString(name), out setting)) {
                setting = defaultValue;
            }

            return setting;
        }

        /// <summary>
        /// An empty stored value is treated the same as a missing one and yields defaultValue.
        /// </summary>
        public string GetSettingAsString(string name, string defaultValue) {
            string setting = GetSettingAsString(name);

            if (string.IsNullOrEmpty(setting)) {
                setting = defaultValue;
            }

            return setting;
        }

        public Size GetSettingAsSize(string name, int defaultWidth, int defaultHeight) {
            string value = GetSettingAsString(name);

            if (!string.IsNullOrEmpty(value)) {
                string[] parts = value.Split(',');
                int tempWidth;
                int tempHeight;

                // Anything other than exactly two comma-separated integers falls back to the
                // defaults. For example, "640,480,1" returns the defaults.
                if (parts.Length == 2) {
                    if (int.TryParse(parts[0], out tempWidth) && int.TryParse(parts[1], out tempHeight)) {
                        return new Size(tempWidth, tempHeight);
                    }
                }
            }

            return new Size(defaultWidth, defaultHeight);
        }

        public Point GetSettingAsPoint(string name, int defaultX, int defaultY) {
            string value = GetSettingAsString(name);

            if (!string.IsNullOrEmpty(value)) {
                string[] parts = value.Split(',');
                int tempX, tempY;

                if (parts.Length == 2) {
                    if (int.TryParse(parts[0], out tempX) && int.TryParse(parts[1], out tempY)) {
                        return new Point(tempX, tempY);
                    }
                }
            }

            return new Point(defaultX, defaultY);
        }
    }
}
