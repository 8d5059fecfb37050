/*
 * Reads one legacy configuration folder into a single AceConfiguration and fills in its properties
 * and object nodes. Parse opens the configuration file, then the template file that it names, then
 * one object file per listed object, then any table-definition files those objects point to. Every
 * file is resolved inside the configuration folder that Parse stores in a field, so the private
 * helpers only work after Parse has set it. The same AceConfiguration instance is filled and
 * returned by every Parse call on a parser. Errors are swallowed, so a failure leaves a partly
 * filled result rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace EvvoNia
{
    public class LegacyCfgParser
    {
        /// <summary>
        /// Set by Parse and read by ParseAceObjectFields and ParseTableColumns to resolve every
        /// file after the configuration file itself.
        /// </summary>
        string aceConfigFolder = null;
        string aceRootFolder = null;
        string aceConfigurationsGroupFolder = null;

        /// <summary>
        /// Created once per parser, so a second Parse call writes into and adds nodes to the object
        /// returned by the first.
        /// </summary>
        AceConfiguration config = new AceConfiguration();

        /// <summary>
        /// Only builds paths; no file is touched until Parse runs.
        /// </summary>
        public LegacyCfgParser(string aceBaseFolder)
        {
            aceRootFolder = aceBaseFolder;
            aceConfigurationsGroupFolder = Path.Combine(aceBaseFolder, "Configs");
        }

        /// <summary>
        /// The outer catch means a missing file or bad value stops parsing at that point and still
        /// returns the partly filled configuration.
        /// </summary>
        public AceConfiguration Parse(string configName)
        {
            try
            {
                aceConfigFolder = Path.Combine(aceConfigurationsGroupFolder, configName);
                // The configuration file has the same name as its folder, e.g. configName "ABC"
                // reads Configs/ABC/ABC.
                IniParser configCfgParser = new IniParser(Path.Combine(aceConfigFolder, configName));

                // The template file's name is the OriginalTDFFile value wrapped in "@@", e.g.
                // "BASE.TDF" becomes "@@BASE.TDF@@".
                string templateTdfFileName = string.Format("@@{0}@@", configCfgParser.GetSetting("Configuration", "OriginalTDFFile"));
                IniParser templateTdfIni = new IniParser(Path.Combine(aceConfigFolder, templateTdfFileName));

                config.Properties.Name = configCfgParser.GetSetting("Configuration", "Name");

                string desc = configCfgParser.GetSetting("Configuration", "Description");
                string type = configCfgParser.GetSetting("Configuration", "Type");
                // Builds "description [type]", e.g. "Main" and "Router" give "Main [Router]"; the
                // space is always appended, so when both values are empty the result is a single
                // space.
                StringBuilder descBuilder = new StringBuilder();
                if (!string.IsNullOrEmpty(desc))
                {
                    descBuilder.Append(desc);
                }
                descBuilder.Append(' ');
                if (!string.IsNullOrEmpty(type))
                {
                    descBuilder.AppendFormat("[{0}]", type);
                }
                config.Properties.Description = descBuilder.ToString();

                int uffVersionNumber;
                // A missing or non-numeric UFFBuild gives version 1.
                if (!int.TryParse(configCfgParser.GetSetting("Configuration", "UFFBuild"), out uffVersionNumber))
                {
                    uffVersionNumber = 1;
                }
                config.Properties.Version = uffVersionNumber;

                DateTime lastSaved;
                // Parsed with the current culture; an unparsable or missing value falls back to
                // the current local time, and the creation date below does the same.
                if (DateTime.TryParse(configCfgParser.GetSetting("Configuration", "LastSavedOn"), out lastSaved))
                {
                    config.Properties.LastModified = lastSaved;
                }
                else
                {
                    config.Properties.LastModified = DateTime.Now;
                }

                DateTime dateCreated;
                if (DateTime.TryParse(configCfgParser.GetSetting("Configuration", "DateCreated"), out dateCreated))
                {
                    config.Properties.Created = dateCreated;
                }
                else
                {
                    config.Properties.Created = DateTime.Now;
                }

                string baseTemplateName = configCfgParser.GetSetting("Configuration", "OriginalTDFFile");
                if (!string.IsNullOrEmpty(baseTemplateName))
                {
                    // Upper-cases and removes every ".TDF", e.g. "base.tdf" becomes "BASE".
                    config.Properties.BaseTemplateName = baseTemplateName.ToUpper().Replace(".TDF", "");
                }

                // The UFF flag is compared after upper-casing, so "yes" and "Yes" both count.
                config.Properties.CompileToUFF = templateTdfIni.GetSetting("Template", "UFF").ToUpper().Equals("YES");
                config.Properties.UffFileName = templateTdfIni.GetSetting("Template", "UFFName");

                string ftpHostName = configCfgParser.GetSetting("Configuration", "FtpHostName");
                string ftpUserName = configCfgParser.GetSetting("Configuration", "FtpUserName");
                // Credentials are created only when a host name is present, and the port is
                // always empty here.
                if (!string.IsNullOrEmpty(ftpHostName))
                {
                    config.Properties.FtpCredentials = new AceCfgCredentials(ftpHostName, ftpUserName, "FTP", string.Empty);
                }

                //
                // parse objects listed in TDF file
                //
                for (int i = 0; i < 10000; i++)
                {
                    string key = string.Format("Object{0:D4}", i);
                    string objectName = templateTdfIni.GetSetting("Template", key);
                    if (string.IsNullOrEmpty(objectName))
                    {
                        break;
                    }
                    // Catching per object lets one bad object be dropped while the remaining
                    // objects are still read.
                    try
                    {
                        if (!objectName.ToUpper().Equals("NULL"))
                        {
                            AceCfgNode objectNode = ParseAceObject(templateTdfIni, objectName);
                            if (objectNode != null)
                            {
                                config.AddNodeToFamilyTree(objectNode);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            return config;
        }

        /// <summary>
        /// Returns null when the ODFFile value yields no type, e.g. "ROUTER.ODF" gives type
        /// "ROUTER" but "A.B.ODF" or an empty value gives null. The fields come from the DownFile
        /// value wrapped in "@@", not from the ODFFile.
        /// </summary>
        private AceCfgNode ParseAceObject(IniParser tdf, string objectName)
        {
            AceCfgNode outValue = null;

            string objectType = ExtractObjectTypeFromOdfFilename(tdf.GetSetting(objectName, "ODFFile"));
            if (!string.IsNullOrEmpty(objectType))
            {
                outValue = new AceCfgNode(objectName, objectType);
                outValue.Description = tdf.GetSetting(objectName, "HelpText");
                outValue.DownloadFilename = tdf.GetSetting(objectName, "DownFile");
                outValue.Parent = tdf.GetSetting(objectName, "Parent");
                outValue.Instance = DetermineObjectInstance(tdf, objectName, outValue.Parent);
                outValue.IsUffExternal = tdf.GetSetting(objectName, "UffExternal").Trim().Equals("1");

                bool enabled;
                string odfFileName = string.Format("@@{0}@@", outValue.DownloadFilename);
                outValue.Fields = ParseAceObjectFields(odfFileName, out enabled);
                outValue.Enabled = enabled;
            }
            return outValue;
        }

        /// <summary>
        /// Removes as many leading characters as the parent's DownFileKey has and parses the rest,
        /// e.g. parent key "OBJ1" and own key "OBJ12" give "2" and instance 2. Only the length is
        /// used, not the characters. With no parent key the whole own key is parsed, and an
        /// unparsable value gives 0.
        /// </summary>
        private int DetermineObjectInstance(IniParser tdf, string objectName, string parentName)
        {
            int outValue = 0;
            string downloadFileKey = tdf.GetSetting(objectName, "DownFileKey");
            string parentDownloadKey = tdf.GetSetting(parentName, "DownFileKey");
            if (!string.IsNullOrEmpty(downloadFileKey))
            {
                string instanceAsStr = downloadFileKey;
                if (!string.IsNullOrEmpty(parentDownloadKey) && downloadFileKey.Length >= parentDownloadKey.Length)
                {
                    instanceAsStr = downloadFileKey.Substring(parentDownloadKey.Length);
                }
                int.TryParse(instanceAsStr, out outValue);
            }
            return outValue;
        }

        /// <summary>
        /// enabled starts true. A property named ENABLED in any case sets it to whether its trimmed
        /// value is "1" and is left out of the returned list.
        /// </summary>
        private List<AceCfgObjectField> ParseAceObjectFields(string odfFileName, out bool enabled)
        {
            enabled = true;
            List<AceCfgObjectField> outValue = new List<AceCfgObjectField>();

            IniParser odfIni = new IniParser(Path.Combine(aceConfigFolder, odfFileName));

            // Reads Property0000 onward in the Object section and stops at the first missing name.
            for (int i = 0; i < 10000; i++)
            {
                string key = string.Format("Property{0:D4}", i);
                string fieldName = odfIni.GetSetting("Object", key);
                if (string.IsNullOrEmpty(fieldName))
                {
                    break;
                }
                // Top-level properties may hold a table.
                AceCfgObjectField objField = ParseAceObjectField(odfIni, fieldName, true);

                bool skipAdd = false;
                if (objField.Name.ToUpper().Equals("ENABLED"))
                {
                    enabled = objField.Value.Trim().Equals("1");
                    skipAdd = true;
                }

                if (!skipAdd)
                {
                    outValue.Add(objField);
                }
            }
            return outValue;
        }

        /// <summary>
        /// maxChars stays -1 for non-STRING types; for STRING it is parsed, and a missing or bad
        /// MaxChars makes TryParse set it to 0, not -1.
        /// </summary>
        private AceCfgObjectField ParseAceObjectField(IniParser odf, string propertyName, bool isTableAllowed)
        {
            string type = odf.GetSetting(propertyName, "DataType");
            int maxChars = -1;
            if (type.ToUpper().Equals("STRING"))
            {
                int.TryParse(odf.GetSetting(propertyName, "MaxChars"), out maxChars);
            }
            AceCfgObjectField outValue = new AceCfgObjectField(propertyName, type, maxChars, -1);
            // Columns are parsed with isTableAllowed false, so a table-type column gets a plain
            // Value and tables go only one level deep.
            if (outValue.HasTable & isTableAllowed)
            {
                if (outValue.DataType == AceFieldTypes.UINT16LIST)
                {
                    outValue.TableColumns = ParseUint16listColumns(odf, propertyName);
                }
                else
                {
                    outValue.TableColumns = ParseTableColumns(odf, propertyName);
                }
            }
            else
            {
                outValue.Value = odf.GetSetting(propertyName, "Value");
            }
            outValue.HelpText = odf.GetSetting(propertyName, "HelpText");
            return outValue;
        }

        /// <summary>
        /// ListVal lines of the form "a,b" each make one UINT16 column named after the part after
        /// the comma. Lines that do not split into exactly two parts are skipped.
        /// </summary>
        private List<AceCfgObjectField> ParseUint16listColumns(IniParser odf, string propertyName)
        {
            List<AceCfgObjectField> outValue = new List<AceCfgObjectField>();
            for (int i = 0; i < 10000; i++)
            {
                string key = string.Format("ListVal{0:D4}", i);
                string fieldNameAndValue = odf.GetSetting(propertyName, key);
                if (string.IsNullOrEmpty(fieldNameAndValue))
                    break;
                string[] splitPts = fieldNameAndValue.Split(',');
                if (splitPts.Length == 2)
                {
                    AceCfgObjectField objField = new AceCfgObjectField(splitPts[1], AceFieldTypes.UINT16.ToString(), -1, -1);
                    outValue.Add(objField);
                }
            }
            int columnCount = outValue.Count;

            // Each Value line is split on commas and gives one value per column in order. For
            // example, with 3 columns "5,7" adds "5", "7" and "" so every column keeps the same
            // row count. Extra values are dropped.
            for (int i = 0; i < 10000; i++)
            {
                string key = string.Format("Value{0:D4}", i);
                string valueLine = odf.GetSetting(propertyName, key);
                if (string.IsNullOrEmpty(valueLine))
                    break;
                var values = valueLine.Split(',');
                for (int j = 0; j < columnCount; j++)
                {
                    if (j < values.Length)
                    {
                        outValue[j].Values.Add(values[j]);
                    }
                    else
                    {
                        outValue[j].Values.Add(string.Empty);
                    }
                }
            }
            return outValue;
        }

        /// <summary>
        /// Column definitions come from the separate file named by Fields in the configuration
        /// folder, Table section, while the row values stay in this property's own section.
        /// </summary>
        private List<AceCfgObjectField> ParseTableColumns(IniParser odf, string propertyName)
        {
            List<AceCfgObjectField> outValue = new List<AceCfgObjectField>();
            string fields = odf.GetSetting(propertyName, "Fields");
            IniParser fieldsIni = new IniParser(Path.Combine(aceConfigFolder, fields));
            for (int i = 0; i < 10000; i++)
            {
                string key = String.Format("Property{0:D4}", i);
                string fieldName = fieldsIni.GetSetting("Table", key);
                if (string.IsNullOrEmpty(fieldName))
                    break;
                outValue.Add(ParseAceObjectField(fieldsIni, fieldName, false));
            }

            int columnCount = outValue.Count;
            //
            // parse values from odf
            //

            char[] separators = { '|', '\\' };
            for (int i = 0; i < 10000; i++)
            {
                string key = String.Format("Value{0:D4}", i);
                string valueLine = odf.GetSetting(propertyName, key);
                if (string.IsNullOrEmpty(valueLine))
                    break;
                var values = valueLine.Split(separators);
                for (int j = 0; j < columnCount; j++)
                {
                    if (j < values.Length)
                    {
                        outValue[j].Values.Add(values[j]);
                    }
                    else
                    {
                        outValue[j].Values.Add(string.Empty);
                    }
                }
            }
            return outValue;
        }

        /// <summary>
        /// Returns the part before the dot only when the name has exactly one dot, e.g.
        /// "ROUTER.ODF" gives "ROUTER". Otherwise it returns an empty string, which makes
        /// ParseAceObject skip the object.
        /// </summary>
        private string ExtractObjectTypeFromOdfFilename(string OdfFile)
        {
            string outValue = string.Empty;
            if (!string.IsNullOrEmpty(OdfFile))
            {
                var split = OdfFile.Split('.');
                if (split.Length == 2)
                {
                    outValue = split[0];
                }
            }
            return outValue;
        }
    }
}
