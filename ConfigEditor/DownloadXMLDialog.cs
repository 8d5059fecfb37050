using System;
using System.IO;
using EvvoNia;

using Renci.SshNet;

namespace ConfigEditor
{
    /// <summary>
    /// Download XML from Device: the fields and buttons of UploadUffDialog, fetching the
    /// configuration XML and its template XML from the home directory of the SCP credentials into
    /// their local paths.
    /// </summary>
    public class DownloadXMLDialog : UploadUffDialog
    {
        private string xmlFile;
        private string templateFile;

        public DownloadXMLDialog(AceCfgCredentials scpCredentials, AceCfgCredentials ftpCredentials,
            AceCfgCredentials tTermCredentials, ApplicationSettings settings,
            string xmlFile, string templateFile, string configurationName)
            : base(scpCredentials, settings)
        {
            this.xmlFile = xmlFile;
            this.templateFile = templateFile;
            Name = "DownloadXMLDialog";
            Text = "Download XML from Device - " + configurationName;
            UploadButton.Text = "Download";
        }

        /// <summary>
        /// Both files are fetched before either local file is written, so a file missing on the
        /// device leaves the local files as they were.
        /// </summary>
        protected override string Transfer(ScpClient client)
        {
            using (MemoryStream xml = new MemoryStream())
            using (MemoryStream template = new MemoryStream())
            {
                client.Download(RemotePath(Path.GetFileName(xmlFile)), xml);
                client.Download(RemotePath(Path.GetFileName(templateFile)), template);
                File.WriteAllBytes(xmlFile, xml.ToArray());
                File.WriteAllBytes(templateFile, template.ToArray());
            }
            return string.Format("Downloaded {0} and {1}", Path.GetFileName(xmlFile), Path.GetFileName(templateFile));
        }
    }
}
