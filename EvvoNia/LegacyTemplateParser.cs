/*
 * Builds an AceTemplate from an older INI-style template in the TEMPLATS.ACE folder by walking
 * object definition files in the OBJECTS.ACE folder. Parse reads the template header, then passes
 * the ODF file named by Object0000 to ParseObject, but only when that object's parent is ROOT.
 * ParseObject creates a node, turns each PropertyNNNN entry into a field through ParseField, adds
 * the node to the shared template, and then recurses into each ChildNNNN entry. ParseField hands
 * list, option and table data to the three helper parsers. Every call fills and returns the same
 * template object held by the parser.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace EvvoNia
{
    /// <summary>
    /// Parses version 2 acetare templates
    /// </summary>
    public class LegacyTemplateParser
    {
        string aceRootFolder    = string.Empty;
        string aceTemplateFolder= string.Empty;
        string aceObjectFolder  = string.Empty;

        /// <summary>
        /// Shared state for the whole parse: ParseObject adds nodes to it at every level of
        /// recursion, and Parse returns it.
        /// </summary>
        AceTemplate template = new AceTemplate();

        /// <summary>
        /// For example, a base folder of C:\ace gives template and object folders of
        /// C:\ace\TEMPLATS.ACE and C:\ace\OBJECTS.ACE.
        /// </summary>
        public LegacyTemplateParser(string aceBaseFolder)
        {
            aceRootFolder = aceBaseFolder;
            aceTemplateFolder = Path.Combine(aceBaseFolder, "TEMPLATS.ACE");
            aceObjectFolder = Path.Combine(aceBaseFolder, "OBJECTS.ACE");
        }

        public AceTemplate Parse(string templateFileName)
        {
            // Open template
            IniParser ini = new IniParser(Path.Combine(aceTemplateFolder, templateFileName));

            // populate basics
            template.Name               = ini.GetSetting("Template", "Name");
            template.DefaultProperties.Description = ini.GetSetting("Template", "HelpText");
            template.Version = 1;
            template.DefaultProperties.UffFileName = ini.GetSetting("Template", "UFFName");
            // The comparison ignores case, so "yes" and "Yes" also turn on compiling to UFF; any
            // other value turns it off.
            template.DefaultProperties.CompileToUFF = (ini.GetSetting("Template", "UFF").ToUpper().Equals("YES") ? true : false);

            // Look for first object
            string objectRef = ini.GetSetting("Template", "Object0000");

            // Only Object0000 is read, so any later ObjectNNNN entries in the template are
            // ignored.
            if (!string.IsNullOrEmpty(objectRef))
            {
                string objectParent = ini.GetSetting(objectRef, "Parent");

                // see if parent is root?
                if (objectParent.ToUpper().Equals("ROOT"))
                {
                    string odfFileName = ini.GetSetting(objectRef, "ODFFile");
                    ini = null;

                    // process the object
                    if(!string.IsNullOrEmpty(odfFileName))
                        ParseObject(odfFileName, objectParent);
                }
            }
            // The template comes back with only its header values set when there is no first
            // object, its parent is not ROOT, or it names no ODF file.
            return template;
        }

        /// <summary>
        /// Parses an object in an ACE template file and adds it to the template list
        /// </summary>
        private bool ParseObject(string odfFileName, string parentName)
        {
            // The same counter is reused, first by the property loop and then by the child loop.
            int i = 0;
            bool success = false;
            
            try
            {
                // Open template
                IniParser ini = new IniParser(Path.Combine(aceObjectFolder,odfFileName));
                string nodeName = string.Empty;

                // Remove extension for node name
                string[] nameParts = odfFileName.Split('.');
                // The node name is the text before the first dot, so "RADAR.ODF" becomes "RADAR".
                if (nameParts.Length >= 1)
                    nodeName = nameParts[0];
                else
                    nodeName = odfFileName;

                // Look for duplicates
                if (template.Nodes != null && (template.FindNodeOfType(nodeName) != null))
                {
                    // already exists, so bail out
                    return true;
                }

                // create node
                AceNodeType node = new AceNodeType(nodeName);
                node.Parent     = parentName;
                node.IconFileName = ini.GetSetting("Object", "IconFile");
                node.CompiledFileSpec = ini.GetSetting("Object", "DownFile");

                // A MinInstance or MaxInstance that is missing or not numeric leaves the node's
                // existing value unchanged.
                Int32 value;
                if (Int32.TryParse(ini.GetSetting("Object", "MinInstance"), out value))
                    node.MinimumInstance = value;

                if (Int32.TryParse(ini.GetSetting("Object", "MaxInstance"), out value))
                    node.MaximumInstance = value;

                // look for properties
                for (i = 0; i < 10000; i++)
                {
                    // Entries are read in order from Property0000 up to Property9999, and the
                    // first missing entry ends the loop; for example, i = 7 reads Property0007.
                    string prop = ini.GetSetting("Object", string.Format("Property{0:D4}", i));

                    if (string.IsNullOrEmpty(prop))
                        break;

                    AceFieldDefinition field = this.ParseField(prop, ini);
                    if (field != null)
                    {
                        // A property named ENABLED in any case is not stored as a field. Instead
                        // it sets node.Enabled, which is true only when its default value is
                        // exactly "1".
                        if (prop.ToUpper().Equals("ENABLED"))
                            node.Enabled = field.DefaultValue.Equals("1") ? true : false;
                        else
                            node.Fields.Add(field);
                    }
                }

                // add node to tree; the first one is the root
                if (template.Nodes == null)
                {
                    // The first node parsed becomes the tree root, and its name is recorded as the
                    // root node type.
                    template.Nodes = node;
                    template.RootNodeType = nodeName;
                }
                // The node is in the tree before its children are parsed, so each child is added
                // below a parent that already exists.
                template.AddChildToTree(node);

                // Look for children
                if (template.Nodes != null)
                {
                    success = true;
                    // The loop stops at the first missing ChildNNNN entry or at the first child
                    // that fails to parse, and that failure is returned to the caller.
                    for (i = 0; i < 10000 && success; i++)
                    {
                        string childOdfFileName = ini.GetSetting("Object", string.Format("Child{0:D4}", i));

                        if (string.IsNullOrEmpty(childOdfFileName))
                            break;

                        // The child name is recorded without its extension before parsing starts,
                        // so it stays in Children even when the child's file is missing.
                        node.Children.Add(childOdfFileName.Split('.')[0]);
                        success=ParseObject(childOdfFileName, nodeName);
                    }
                }
            }
            catch (FileNotFoundException)
            {
                // A missing ODF file counts as success, so its siblings are still parsed.
                success = true;
            }
            catch (Exception ex)
            {
                // Any other error is written to the console, and the false result stops the
                // parent's child loop.
                Console.WriteLine("Error parsing object: {0}", odfFileName);
                Console.WriteLine("Error: {0}", ex.Message);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Parses a property for an ACE object and generates the field description for the template
        /// </summary>
        AceFieldDefinition ParseField(string fieldName, IniParser ini)
        {
            // Any exception in this method, including one from the constructor, returns null, and
            // callers then skip the property.
            AceFieldDefinition field = null;

            try
            {
                field = new AceFieldDefinition(ini.GetSetting(fieldName, "DataType"));
                field.Name = fieldName;
                // Options are enabled only when ListBox is exactly "1".
                field.HasOptions = ini.GetSetting(fieldName, "ListBox").Equals("1") ? true : false;

                // min and max are reused for both the value limits and the character limits. A
                // limit that is missing or not numeric keeps the field's current value.
                Int32 min, max;
                if (Int32.TryParse(ini.GetSetting(fieldName, "MinValue"), out min))
                    field.MinValue = min;

                if (Int32.TryParse(ini.GetSetting(fieldName, "MaxValue"), out max))
                    field.MaxValue = max;

                if (Int32.TryParse(ini.GetSetting(fieldName, "MinChars"), out min))
                    field.MinChars = min;

                if (Int32.TryParse(ini.GetSetting(fieldName, "MaxChars"), out max))
                    field.MaxChars = max;

                field.HelpText = ini.GetSetting(fieldName, "HelpText");
                field.DefaultValue = ini.GetSetting(fieldName, "Value");
                field.Color = ini.GetSetting(fieldName, "Color");

                // NOTE: no options exist if its UINT16LIST, so we need to handle this first
                if (field.DataType == AceFieldTypes.UINT16LIST)
                {
                    field.HasOptions = false;
                    field.HasTable = true;
                    field.TableDefinition = ParseFieldUINT16LIST(fieldName, ini);
                }
                else
                {
                    // See if it has a list of options or a reference to a dynamic list
                    if (field.HasOptions)
                    {
                        // A DynList value takes priority: the field then refers to another node's
                        // list, and any ListVal options are not read.
                        string dynlist = ini.GetSetting(fieldName, "DynList");
                        if (!string.IsNullOrEmpty(dynlist))
                            field.OptionsNodeRef = dynlist;
                        else
                            field.Options = ParseFieldOptions(fieldName, ini);
                    }

                    // This method does not set HasTable on this path, so the branch depends on the
                    // value the field holds after it is constructed.
                    if (field.HasTable)
                    {
                        // The Fields setting names a second ODF file in the object folder, whose
                        // Table section lists the columns.
                        string tableOdf = ini.GetSetting(fieldName, "Fields");
                        field.TableDefinition = ParseFieldTable(tableOdf);
                    }
                }
            }
            catch
            {
                field = null;
            }
            return field;
        }

        /// <summary>
        /// Parses an ODF file containing fields for a table in a property group
        /// </summary>
        private List<AceFieldDefinition> ParseFieldTable(string tableOdfFileName)
        {
            // The result is an empty list when the file cannot be opened; fields parsed before an
            // error are kept.
            List<AceFieldDefinition> fields = new List<AceFieldDefinition>();

            try
            {
                // Open table fields file
                IniParser ini = new IniParser(Path.Combine(aceObjectFolder, tableOdfFileName));

                // look for properties
                for (int i = 0; i < 10000; i++)
                {
                    string prop = ini.GetSetting("Table", string.Format("Property{0:D4}", i));

                    if (string.IsNullOrEmpty(prop))
                        break;

                    // Each table column goes through ParseField, so a column that is itself a
                    // table or UINT16LIST is expanded in the same way.
                    AceFieldDefinition field = this.ParseField(prop, ini);
                    if (field != null)
                        fields.Add(field);
                }
                ini = null;
            }
            catch (Exception)
            {
                // Must not exist, thats ok
            }
            return fields;
        }

        /// <summary>
        /// Returns a set of field that represent a UINT16LIST
        /// </summary>
        private List<AceFieldDefinition> ParseFieldUINT16LIST(string fieldName, IniParser ini)
        {
            // Get UINT16LIST from selected field
            // ListVal0000 = 1, Name
            // ListVal0001 = 2, Radar Sound On
            List<AceFieldDefinition> fields = new List<AceFieldDefinition>();

            for (int i = 0; i < 10000; i++)
            {
                string value = ini.GetSetting(fieldName, string.Format("ListVal{0:D4}", i));

                if (string.IsNullOrEmpty(value))
                    break;

                // For example, "2, Radar Sound On" gives DefaultValue "2" and Name " Radar Sound
                // On". The parts are not trimmed here, and any text after a second comma is
                // dropped.
                string[] fieldvals = value.Split(',');
                // Entries without a comma are skipped, but the loop goes on to the next index.
                if (fieldvals.Length >= 2)
                {
                    AceFieldDefinition field = new AceFieldDefinition("UINT16");
                    field.Name = fieldvals[1];
                    field.DefaultValue = fieldvals[0];
                    fields.Add(field);
                }
            }
            return fields;
        }

        private Dictionary<string, string> ParseFieldOptions(string fieldName, IniParser ini )
        {
            // Maps the trimmed value before the comma to the trimmed label after it; for example,
            // "3, High" gives key "3" and label "High".
            Dictionary<string, string> options = new Dictionary<string, string>();

            for (int i = 0; i < 10000; i++)
            {
                string optionsText = ini.GetSetting(fieldName, string.Format("ListVal{0:D4}", i));

                if (string.IsNullOrEmpty(optionsText))
                    break;

                string[] fieldvals = optionsText.Split(',');

                if (fieldvals.Length >= 2)
                {
                    string value;
                    // A repeated key asks the user through a modal dialog, which blocks parsing
                    // until they answer. No keeps the first label. Yes removes it so that the Add
                    // below does not throw.
                    if (options.TryGetValue(fieldvals[0].Trim(), out value))
                    {
                        StringBuilder err = new StringBuilder();
                        err.AppendLine(string.Format("Property {0} already has a value of {1}", fieldName, value));
                        err.AppendLine(string.Format("for the key {0}.", fieldvals[0].Trim()));
                        err.AppendLine(string.Format("Replace with {0}?", fieldvals[1].Trim()));
                        if (MessageBox.Show(err.ToString(), "Import Conflict", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                            continue;
                        else
                            options.Remove(fieldvals[0].Trim());
                    }

                    options.Add(fieldvals[0].Trim(), fieldvals[1].Trim());
                }
            }
            return options;
        }
    }
}
