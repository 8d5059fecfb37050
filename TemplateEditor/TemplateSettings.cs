/*
 * Four string settings of the Template Editor, each getter and setter pair reading and writing one
 * key through the AceApplicationSettings base, which is constructed with the name
 * TemplateEditor.config.
 */
using EvvoNia;

namespace TemplateEditor
{
    /// <summary>
    /// The Template Editor's settings, kept by AceApplicationSettings.
    /// </summary>
    public class TemplateSettings : AceApplicationSettings
    {
        public TemplateSettings() : base("TemplateEditor.config")
        {
        }

        public string LocalStorageLocation
        {
            // Getter and setter must name the same key; if they differ, a property reads back a
            // different setting than the one it stores.
            get { return GetSettingAsString("LocalStorageLocation"); }
            set { SetSetting("LocalStorageLocation", value); }
        }

        public string AceLegacyFolder
        {
            get { return GetSettingAsString("AceLegacyFolder"); }
            set { SetSetting("AceLegacyFolder", value); }
        }

        public string RepositoryAddress
        {
            get { return GetSettingAsString("RepositoryAddress"); }
            set { SetSetting("RepositoryAddress", value); }
        }

        public string RepositoryUserName
        {
            get { return GetSettingAsString("RepositoryUserName"); }
            set { SetSetting("RepositoryUserName", value); }
        }
    }
}
