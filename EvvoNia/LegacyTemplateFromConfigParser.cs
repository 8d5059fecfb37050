/*
 * Builds an AceTemplate, a set of node types with their fields and allowed children, from the
 * template file named in a configuration folder. Parse reads the template's object list and, for
 * each object with a parent, calls ParseObject. ParseObject reads that object's definition file
 * from the OBJECTS.ACE folder, creates one node type per distinct type and adds it to the shared
 * template. ParseField turns each property section into a field definition, recursing through
 * ParseFieldTable for table columns and using ParseFieldUINT16LIST and ParseFieldOptions for
 * lists. ParseObjectFromOdf reads a single definition file the same way but returns the node type
 * without touching the template. Missing files are reported in a message box; other errors are
 * swallowed or written to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace EvvoNia
{
    public class LegacyTemplateFromConfigParser
    {
        string aceRootFolder = null;
        /// <summary>
        /// Object definition and table files are resolved here, while the configuration and
        /// template files come from aceConfigFolder.
        /// </summary>
        string aceObjectFolder = null;
        string aceConfigurationsGroupFolder = null;
        string aceConfigFolder = null;

        /// <summary>
        /// One template per parser; because ParseObject skips types already present, repeated Parse
        /// calls add only new types.
        /// </summary>
        AceTemplate template = new AceTemplate();

        public LegacyTemplateFromConfigParser(string aceBaseFolder)
        {
            aceRootFolder = aceBaseFolder;
            aceObjectFolder = Path.Combine(aceBaseFolder, "OBJECTS.ACE");
            aceConfigurationsGroupFolder = Path.Combine(aceBaseFolder, "Configs");
        }

        /// <summary>
        /// Unlike the failures inside ParseObject, an error while reading the configuration or
        /// template file here is not caught and propagates to the caller.
        /// </summary>
        public AceTemplate Parse(string configName)
        {
            aceConfigFolder = Path.Combine(aceConfigurationsGroupFolder, configName);
            IniParser configCfgParser = new IniParser(Path.Combine(aceConfigFolder, configName));

            // The template file name is used as written here, without the "@@" wrapping.
            string templateTdfFileName = configCfgParser.GetSetting("Configuration", "TDFFile");
            string baseTdfName = configCfgParser.GetSetting("Configuration", "OriginalTDFFile");

            IniParser templateTdfIni = new IniParser(Path.Combine(aceConfigFolder, templateTdfFileName));

            // The template name is the original template file name up to its first dot, e.g.
            // "BASE.TDF" gives "BASE".
            template.Name = GetTypeFromOdfFileName(baseTdfName);
            template.DefaultProperties.Description = templateTdfIni.GetSetting("Template", "HelpText");
            template.Version = 1;
            template.DefaultProperties.UffFileName = templateTdfIni.GetSetting("Template", "UFFName");
            template.DefaultProperties.CompileToUFF = templateTdfIni.GetSetting("Template", "UFF").ToUpper().Equals("YES");

            // Scans Object0000 onward and stops at the first missing key.
            for (int i = 0; i < 10000; i++)
            {
                string key = string.Format("Object{0:d4}", i);
                string objectName = templateTdfIni.GetSetting("Template", key);
                if (string.IsNullOrEmpty(objectName))
                    break;
                string parentName = templateTdfIni.GetSetting(objectName, "Parent");
                string objectOdfFileName = templateTdfIni.GetSetting(objectName, "ODFFile");
                // Objects lacking either an ODFFile or a Parent are skipped, but scanning
                // continues.
                if (!string.IsNullOrEmpty(objectOdfFileName) && !string.IsNullOrEmpty(parentName))
                {
                    string parentOdfFileName;
                    // Compared case-sensitively. When several objects have parent "ROOT", the last
                    // one read sets RootNodeType.
                    if (parentName.Equals("ROOT"))
                    {
                        parentOdfFileName = "ROOT";
                        template.RootNodeType = GetTypeFromOdfFileName(objectOdfFileName);
                    }
                    else
                    {
                        // The parent's type comes from the ODFFile in the parent's own section; if
                        // that is missing, the parent type becomes an empty string.
                        parentOdfFileName = templateTdfIni.GetSetting(parentName, "ODFFile");
                    }

                    // we are passed the .odf filename that has our object's parent name...
                    // so we parse the odf file, then we have to derive the parent's type from its odf filename with .ODF removed...
                    ParseObject(objectOdfFileName, GetTypeFromOdfFileName(parentOdfFileName));
                }
            }
            return template;
        }

        /// <summary>
        /// Gives the node type an empty Parent and does not check or add to the template. It
        /// returns null if the file cannot be opened or the node type cannot be created; a later
        /// failure returns the partly filled node type.
        /// </summary>
        public AceNodeType ParseObjectFromOdf(string odfFileName)
        {
            int paramIndex = 0;
            AceNodeType nodeType = null;
            try
            {
                IniParser newObject = new IniParser(Path.Combine(aceObjectFolder, odfFileName));
                nodeType = new AceNodeType(GetTypeFromOdfFileName(odfFileName));

                nodeType.Parent = string.Empty;
                nodeType.IconFileName = newObject.GetSetting("Object", "IconFile");
                nodeType.CompiledFileSpec = newObject.GetSetting("Object", "DownFile");

                int instanceCount;
                if (int.TryParse(newObject.GetSetting("Object", "MinInstance"), out instanceCount))
                {
                    nodeType.MinimumInstance = instanceCount;
                }
                if (int.TryParse(newObject.GetSetting("Object", "MaxInstance"), out instanceCount))
                {
                    nodeType.MaximumInstance = instanceCount;
                }
                // Properties are read in two runs. When a name is missing below 9000 the index
                // jumps to 8999 and the loop's increment resumes at 9000; a missing name at 9000
                // or above ends the scan. So Property0000–0002 plus Property9000 are all read, but
                // Property0004 after a gap at 0003 is not.
                for (paramIndex = 0; paramIndex < 10000; paramIndex++)
                {
                    string fieldName = newObject.GetSetting("Object", string.Format("Property{0:D4}", paramIndex));
                    if (string.IsNullOrEmpty(fieldName))
                    {
                        if (paramIndex >= 9000)
                        {
                            break;
                        }
                        else
                        {
                            paramIndex = 8999;
                        }
                    }
                    else
                    {
                        AceFieldDefinition newField = ParseField(fieldName, newObject);
                        if (newField != null)
                        {
                            // ENABLED in any case becomes the Enabled flag, true only for an
                            // untrimmed "1", and is not added as a field.
                            if (fieldName.ToUpper().Equals("ENABLED"))
                            {
                                nodeType.Enabled = newField.DefaultValue.Equals("1");
                            }
                            else
                            {
                                nodeType.Fields.Add(newField);
                            }
                        }
                    }
                }

                // Child types are read contiguously from Child0000 and stored as names up to the
                // first dot.
                for (paramIndex = 0; paramIndex < 10000; paramIndex++)
                {
                    string childOdfFilename = newObject.GetSetting("Object", string.Format("Child{0:D4}", paramIndex));
                    if (string.IsNullOrEmpty(childOdfFilename))
                    {
                        break;
                    }
                    string objectType = GetTypeFromOdfFileName(childOdfFilename);
                    nodeType.Children.Add(objectType);
                }
            }
            catch (FileNotFoundException)
            {
                // Only a missing file is shown to the user; any other exception returns whatever
                // was built so far.
                MessageBox.Show(string.Format("Unable to find: {0}", odfFileName), "Import warning");
            }
            catch
            {
            }
            return nodeType;
        }

        /// <summary>
        /// Returns the text before the first dot, or the whole name when it has no dot.
        /// </summary>
        private string GetTypeFromOdfFileName(string odfFileName)
        {
            string returnValue = string.Empty;
            string[] splitODF = odfFileName.Split('.');
            if (splitODF.Length >= 1)
                returnValue = splitODF[0];
            else
                returnValue = odfFileName;
            return returnValue;
        }

        /// <summary>
        /// Returns true when the type was added, already existed, or its file was missing. It
        /// returns false when AddChildToTree rejects the type or another exception occurs.
        /// </summary>
        private bool ParseObject(string odfFileName, string parentName)
        {
            int paramIndex = 0;
            bool lookForChildren = false;
            try
            {
                IniParser newObject = new IniParser(Path.Combine(aceObjectFolder, odfFileName));
                string objectType = GetTypeFromOdfFileName(odfFileName);

                // A type is created only once; a later object of the same type reuses the first
                // definition and keeps the first parent recorded.
                if (template.Nodes == null || template.FindNodeOfType(objectType) == null)
                {
                    AceNodeType newObjectType = new AceNodeType(objectType);
                    newObjectType.Parent = parentName;

                    newObjectType.IconFileName = newObject.GetSetting("Object", "IconFile");
                    newObjectType.CompiledFileSpec = newObject.GetSetting("Object", "DownFile");

                    int instanceCount;
                    if (int.TryParse(newObject.GetSetting("Object", "MinInstance"), out instanceCount))
                    {
                        newObjectType.MinimumInstance = instanceCount;
                    }
                    if (int.TryParse(newObject.GetSetting("Object", "MaxInstance"), out instanceCount))
                    {
                        newObjectType.MaximumInstance = instanceCount;
                    }

                    // Same two-run scan as in ParseObjectFromOdf: Property0000 up to the first
                    // gap, then Property9000 up to the next gap.
                    for (paramIndex = 0; paramIndex < 10000; paramIndex++)
                    {
                        string fieldName = newObject.GetSetting("Object", string.Format("Property{0:D4}", paramIndex));
                        if (string.IsNullOrEmpty(fieldName))
                        {
                            if (paramIndex >= 9000)
                            {
                                break;
                            }
                            else
                            {
                                paramIndex = 8999;
                            }
                        }
                        else
                        {
                            AceFieldDefinition newField = ParseField(fieldName, newObject);
                            if (newField != null)
                            {
                                if (fieldName.ToUpper().Equals("ENABLED"))
                                {
                                    newObjectType.Enabled = newField.DefaultValue.Equals("1");
                                }
                                else
                                {
                                    newObjectType.Fields.Add(newField);
                                }
                            }
                        }
                    }

                    for (paramIndex = 0; paramIndex < 10000; paramIndex++)
                    {
                        string childOdfFilename = newObject.GetSetting("Object", string.Format("Child{0:D4}", paramIndex));
                        if (string.IsNullOrEmpty(childOdfFilename))
                        {
                            break;
                        }
                        string childType = GetTypeFromOdfFileName(childOdfFilename);
                        newObjectType.Children.Add(childType);
                    }

                    if (template.AddChildToTree(newObjectType))
                    {
                        lookForChildren = true;
                    }
                }
                else
                {
                    // we've already stored this object in the hierarchy
                    lookForChildren = true;
                }
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show(string.Format("Unable to find: {0}", odfFileName), "Import warning");
                lookForChildren = true;
            }
            catch (Exception ex)
            {
                // Non-file errors go to the console rather than to the user and skip adding the
                // type.
                Console.WriteLine("Error parsing object: {0}", odfFileName);
                Console.WriteLine("Error: {0}", ex.Message);
                lookForChildren = false;
            }
            return lookForChildren;
        }

        /// <summary>
        /// Returns null on any exception, and every caller skips null fields. Limits are only
        /// assigned when they parse, so otherwise the defaults from the constructor remain.
        /// </summary>
        private AceFieldDefinition ParseField(string fieldName, IniParser ini)
        {
            AceFieldDefinition outValue = null;
            try
            {
                outValue = new AceFieldDefinition(ini.GetSetting(fieldName, "DataType"));
                outValue.Name = fieldName;
                outValue.HasOptions = ini.GetSetting(fieldName, "ListBox").Equals("1");

                int value;
                if (int.TryParse(ini.GetSetting(fieldName, "MinValue"), out value))
                {
                    outValue.MinValue = value;
                }
                if (int.TryParse(ini.GetSetting(fieldName, "MaxValue"), out value))
                {
                    outValue.MaxValue = value;
                }
                if (int.TryParse(ini.GetSetting(fieldName, "MinChars"), out value))
                {
                    outValue.MinChars = value;
                }
                if (int.TryParse(ini.GetSetting(fieldName, "MaxChars"), out value))
                {
                    outValue.MaxChars = value;
                }
                outValue.HelpText = ini.GetSetting(fieldName, "HelpText");
                outValue.DefaultValue = ini.GetSetting(fieldName, "Value");
                outValue.Color = ini.GetSetting(fieldName, "Color");
                // UINT16LIST overrides ListBox: it never has options and always gets a table built
                // from its ListVal lines.
                if (outValue.DataType == AceFieldTypes.UINT16LIST)
                {
                    outValue.HasOptions = false;
                    outValue.HasTable = true;
                    outValue.TableDefinition = ParseFieldUINT16LIST(fieldName, ini);
                }
                else
                {
                    // A DynList reference takes precedence, and the ListVal options are read only
                    // when it is absent.
                    if (outValue.HasOptions)
                    {
                        string nodeRef = ini.GetSetting(fieldName, "DynList");
                        if (!string.IsNullOrEmpty(nodeRef))
                        {
                            outValue.OptionsNodeRef = nodeRef;
                        }
                        else
                        {
                            outValue.Options = ParseFieldOptions(fieldName, ini);
                        }
                    }
                    // HasTable is read as left by the constructor and DataType. The table file
                    // comes from this field's Fields value and is parsed by ParseFieldTable, which
                    // calls back into ParseField for each column.
                    if (outValue.HasTable)
                    {
                        string tableFile = ini.GetSetting(fieldName, "Fields");
                        outValue.TableDefinition = ParseFieldTable(tableFile);
                    }
                }
            }
            catch
            {
                outValue = null;
            }
            return outValue;
        }

        /// <summary>
        /// Reads the Table section of a file in the object folder with the same two-run Property
        /// scan, keeping each non-null field. A missing file is reported and other errors return
        /// the columns read so far.
        /// </summary>
        private List<AceFieldDefinition> ParseFieldTable(string tableOdfFileName)
        {
            List<AceFieldDefinition> outValue = new List<AceFieldDefinition>();
            try
            {
                IniParser tableIni = new IniParser(Path.Combine(aceObjectFolder, tableOdfFileName));
                for (int i = 0; i < 10000; i++)
                {
                    string fieldName = tableIni.GetSetting("Table", string.Format("Property{0:D4}", i));
                    if (string.IsNullOrEmpty(fieldName))
                    {
                        if (i >= 9000)
                        {
                            break;
                        }
                        else
                        {
                            i = 8999;
                        }
                    }
                    else
                    {
                        AceFieldDefinition newField = ParseField(fieldName, tableIni);
                        if (newField != null)
                        {
                            outValue.Add(newField);
                        }
                    }
                }

                tableIni = null;
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show(string.Format("Unable to find: {0}", tableOdfFileName), "Import warning");
            }
            catch (Exception)
            {
            }
            return outValue;
        }

        /// <summary>
        /// Each "default,name" line becomes a UINT16 column, e.g. "0,Speed" gives column "Speed"
        /// with default "0". Everything after the first comma is the name, and lines without a
        /// comma or starting with one are skipped.
        /// </summary>
        private List<AceFieldDefinition> ParseFieldUINT16LIST(string fieldName, IniParser ini)
        {
            List<AceFieldDefinition> outValue = new List<AceFieldDefinition>();
            for (int i = 0; i < 10000; i++)
            {
                string option = ini.GetSetting(fieldName, string.Format("ListVal{0:D4}", i));
                if (string.IsNullOrEmpty(option))
                {
                    break;
                }
                else
                {
                    var splitPos = option.IndexOf(',');
                    if (splitPos >= 1 && option.Length > splitPos)
                    {
                        string defaultValue = option.Substring(0, splitPos);
                        string columnName = option.Substring(splitPos + 1);
                        AceFieldDefinition column = new AceFieldDefinition("UINT16");
                        column.Name = columnName;
                        column.DefaultValue = defaultValue;
                        outValue.Add(column);
                    }
                }
            }
            return outValue;
        }

        /// <summary>
        /// Maps each trimmed key before the first comma to its trimmed description, e.g. "1, On"
        /// gives "1" → "On".
        /// </summary>
        private Dictionary<string, string> ParseFieldOptions(string fieldName, IniParser ini)
        {
            Dictionary<string, string> outValue = new Dictionary<string, string>();
            for (int i = 0; i < 10000; i++)
            {
                string option = ini.GetSetting(fieldName, string.Format("ListVal{0:D4}", i));
                if (string.IsNullOrEmpty(option))
                {
                    break;
                }
                else
                {
                    var splitPos = option.IndexOf(',');
                    if (splitPos >= 1 && option.Length > splitPos)
                    {
                        string key = option.Substring(0, splitPos);
                        string description = option.Substring(splitPos + 1);
                        string tempValue;
                        // A repeated key asks the user whether to replace the earlier description;
                        // "No" keeps the first one and moves on to the next line.
                        if (outValue.TryGetValue(key.Trim(), out tempValue))
                        {
                            //
                            // duplicate found
                            //
                            StringBuilder msgBldr = new StringBuilder();
                            msgBldr.AppendLine(string.Format("Property {0} already has a value of {1}", fieldName, tempValue));
                            msgBldr.AppendLine(string.Format("for the key {0}.", key.Trim()));
                            msgBldr.AppendLine(string.Format("Replace with {0}?", description.Trim()));
                            var result = MessageBox.Show(msgBldr.ToString(), "Import Conflict", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                            if (result != DialogResult.Yes)
                            {
                                continue;
                            }
                            outValue.Remove(key.Trim());
                        }
                        outValue.Add(key.Trim(), description.Trim());
                    }
                }
            }
            return outValue;
        }
    }
}
