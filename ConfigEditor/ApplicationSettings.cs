/*
 * Exposes the Configuration Editor's stored settings as typed properties. Each getter reads one
 * named key through the base class's typed readers and supplies a fallback default, and each
 * setter writes back under the same key. The properties share no state beyond that base store, so
 * they can be read and written in any order. The recent-file list is kept under a single key as
 * one string joined with '|'.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvvoNia;

namespace ConfigEditor {
    /// <summary>
    /// The Configuration Editor's settings, kept by AceApplicationSettings. Unset splitter
    /// positions read as -1.
    /// </summary>
    public class ApplicationSettings : AceApplicationSettings {
        /// <summary>
        /// Every key below is read and written through the base class built with this settings
        /// name.
        /// </summary>
        public ApplicationSettings() : base("ConfigEditor.config") {
        }

        public string LocalStorageLocation {
            get { return GetSettingAsString("LocalStorageLocation"); }
            set { SetSetting("LocalStorageLocation", value); }
        }

        public bool IsChildMaximized {
            get { return GetSettingAsBool("IsChildMaximized", false); }
            set { SetSetting("IsChildMaximized", value); }
        }

        public bool OpenChildMaximized {
            get { return GetSettingAsBool("OpenChildMaximized", false); }
            set { SetSetting("OpenChildMaximized", value); }
        }

        public Size ConfigFrameSize {
            // Falls back to 800 by 600 when no size is stored.
            get { return GetSettingAsSize("ConfigFrameSize", 800, 600); }
            set { SetSetting("ConfigFrameSize", value); }
        }

        public int MainSplit {
            get { return GetSettingAsInt("MainSplit", -1); }
            set { SetSetting("MainSplit", value); }
        }

        public int FieldsSplit {
            get { return GetSettingAsInt("FieldsSplit", -1); }
            set { SetSetting("FieldsSplit", value); }
        }

        public int HeaderSplit {
            get { return GetSettingAsInt("HeaderSplit", -1); }
            set { SetSetting("HeaderSplit", value); }
        }

        public bool SecureCopy {
            // Unlike the other flags here, this one defaults to true when the key is missing.
            get { return GetSettingAsBool("SecureCopy", true); }
            set { SetSetting("SecureCopy", value); }
        }

        public bool TerraTerm {
            get { return GetSettingAsBool("TerraTerm", false); }
            set { SetSetting("TerraTerm", value); }
        }

        public string TerraTermPort {
            get { return GetSettingAsString("TerraTermPort"); }
            set { SetSetting("TerraTermPort", value); }
        }

        public string HcpStorageLocation {
            get { return GetSettingAsString("HcpStorageLocation"); }
            set { SetSetting("HcpStorageLocation", value); }
        }

        public bool CompileForHcp {
            get { return GetSettingAsBool("CompileForHcp", false); }
            set { SetSetting("CompileForHcp", value); }
        }

        public int IconSize {
            // Defaults to 16 when no icon size is stored.
            get { return GetSettingAsInt("IconSize", 16); }
            set { SetSetting("IconSize", value); }
        }

        public bool AllowMinorErrors {
            get { return GetSettingAsBool("AllowMinorErrors", false); }
            set { SetSetting("AllowMinorErrors", value); }
        }

        public string AceLegacyFolder {
            get { return GetSettingAsString("AceLegacyFolder"); }
            set { SetSetting("AceLegacyFolder", value); }
        }

        public string RepositoryAddress {
            get { return GetSettingAsString("RepositoryAddress"); }
            set { SetSetting("RepositoryAddress", value); }
        }

        public string RepositoryUserName {
            get { return GetSettingAsString("RepositoryUserName"); }
            set { SetSetting("RepositoryUserName", value); }
        }

        /// <summary>
        /// The most recently saved or opened files, newest first.
        /// </summary>
        public List<string> RecentFiles {
            // The stored string is split on '|' and empty pieces are dropped, keeping the stored
            // order. For example, "a.cfg||b.cfg" reads back as two entries, and an empty string
            // reads as an empty list.
            get { return GetSettingAsString("RecentFiles").Split('|').Where(f => f.Length > 0).ToList(); }
            // Entries are joined with '|' without escaping, so a name containing '|' reads back as
            // separate entries.
            set { SetSetting("RecentFiles", string.Join("|", value)); }
        }
    }
}
