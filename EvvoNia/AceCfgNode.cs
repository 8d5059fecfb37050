using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace EvvoNia {
    /// <summary>
    /// One configuration node in a tree. Its Fields compile into one binary image that is
    /// registered with the UFF under DownloadFilename, and its Children are compiled after it.
    /// </summary>
    public class AceCfgNode {
        public bool Enabled { get; set; }
        public string Name { get; set; }
        public string Parent { get; set; }
        public string ObjectType { get; set; }
        public int Instance { get; set; }
        public string DownloadFilename { get; set; }
        public string Description { get; set; }
        public bool IsUffExternal { get; set; }
        public List<AceCfgObjectField> Fields;
        public LinkedList<AceCfgNode> Children;

        public AceCfgNode() {
            Enabled = false;
            Name = string.Empty;
            Parent = string.Empty;
            ObjectType = string.Empty;
            Instance = 0;
            DownloadFilename = string.Empty;
            Description = string.Empty;
            IsUffExternal = false;
            Fields = new List<AceCfgObjectField>();
            Children = new LinkedList<AceCfgNode>();
        }

        /// <summary>
        /// When a new node is added to the catalog in the ACE software, this constructor is called.  Nothing needs
        /// to get set, except what the user picked from the catalog
        /// </summary>
        public AceCfgNode(string name, string objectTypeName)
            : this() {
            Enabled = true;
            Name = name;
            ObjectType = objectTypeName;
        }

        /// <summary>
        /// Builds the whole subtree recursively from nested Node elements. Attributes and
        /// properties that are missing keep the defaults set by the parameterless constructor.
        /// </summary>
        public AceCfgNode(XmlNode node)
            : this() {
            if (node.Attributes.Count > 0) {
                foreach (XmlAttribute a in node.Attributes) {
                    switch (a.Name) {
                        case "Type":
                            ObjectType = a.Value;
                            break;
                        case "Name":
                            Name = a.Value;
                            break;
                        case "Enabled":
                            // Any value other than "yes" in any case, such as "true", reads as
                            // disabled. SaveToXml writes "Yes"/"No".
                            Enabled = a.Value.ToUpper().Equals("YES");
                            break;
                    }
                }
            }

            if (node.HasChildNodes) {
                foreach (XmlNode child in node.ChildNodes) {
                    switch (child.Name) {
                        case "Properties":
                            if (child.HasChildNodes) {
                                foreach (XmlNode gchild in child.ChildNodes) {
                                    switch (gchild.Name) {
                                        case "Instance":
                                            int tmp = 0;

                                            // A non-numeric Instance leaves 0.
                                            if (int.TryParse(gchild.InnerText, out tmp)) {
                                                Instance = tmp;
                                            }
                                            break;
                                        case "DownFile":
                                            DownloadFilename = gchild.InnerText;
                                            break;
                                        case "Description":
                                            Description = gchild.InnerText;
                                            break;
                                        case "UFFExternal":
                                            IsUffExternal = gchild.InnerText.ToUpper().Equals("YES");
                                            break;
                                    }
                                }
                            }
                            break;

                        case "Fields":
                            if (child.HasChildNodes) {
                                foreach (XmlNode field in child.ChildNodes.OfType<XmlElement>()) {
                                    Fields.Add(new AceCfgObjectField(field));
                                }
                            }
                            break;

                        case "Node":
                            AceCfgNode childNode = new AceCfgNode(child);
                            Children.AddLast(childNode);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Recursive routine to regenerate the TDC file names
        /// </summary>
        public void RefreshCompiledFilenames(AceTemplate template, string parentInstance) {
            string newVal = template.GenerateCompiledFilename(parentInstance, Instance, ObjectType);

            // When the template produces no name, this node keeps its old filename and its
            // children are not refreshed either.
            if(!string.IsNullOrEmpty(newVal)) {
                DownloadFilename = newVal;

                if(Children.Count > 0) {
                    // Children get this node's instance text cut out of its newly generated
                    // filename. That is why DownloadFilename is assigned first.
                    string myInstance = GetObjectInstance(template);

                    foreach(AceCfgNode child in Children) {
                        child.RefreshCompiledFilenames(template, myInstance);
                    }
                }
            }
        }

        /// <summary>
        /// Recursive search for a compied filename (aka the TDC file name) that is being matched.  Also provides the full stop of the 
        /// recursion through the "childNameToSkip" argument
        /// </summary>
        /// <param name="filenameToMatch">String to look for through the tree</param>
        /// <param name="childNameToSkip">Prevent searching a particular child (this usually represents
        /// the node that is calling out the filename match</param>
        public bool FindCompiledFilename(string filenameToMatch, string childNameToSkip) {
            bool found = false;

            // Checks this node itself before its children. The skip applies only by child Name, at
            // every level, so any same-named descendant is skipped too.
            if(DownloadFilename.Equals(filenameToMatch)) {
                found = true;
            }
            else {
                if (Children.Count > 0) {
                    foreach (AceCfgNode child in Children) {
                        bool searchChild = false;

                        if(string.IsNullOrEmpty(childNameToSkip)) {
                            searchChild = true;
                        }
                        else {
                            // don't look at the child node being skipped (which is the node doing the am I unique search normally)
                            if (!child.Name.Equals(childNameToSkip)) {
                                searchChild = true;
                            }
                        }

                        if (searchChild && child.FindCompiledFilename(filenameToMatch, childNameToSkip)) {
                            found = true;
                            break;
                        }
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Takes the compiled filename property and compares it against the compiled file spec in the template to determine
        /// what the instance in the filename is.  This is necessary for nodes to determine what child nodes are supposed to
        /// be when spawning off children representing other actual instances (e.g. Analytes -> $ = Analyte1, Analyte2, Analyte3)
        /// </summary>
        public string GetObjectInstance(AceTemplate template) {
            string retVal = string.Empty;
            AceNodeType nodeType = template.FindNodeOfType(ObjectType);

            if (nodeType != null && !string.IsNullOrEmpty(nodeType.CompiledFileSpec)) {
                // chop up the spec into characters in an array
                char[] specArray = nodeType.CompiledFileSpec.ToCharArray();
                // The first '$' or '#' marks where the instance starts, and every such character
                // adds to its length. For spec "Analyte$$" and filename "Analyte12", this returns
                // "12".
                int parentIndex = -1;
                int countOfInstanceChars = 0;

                for (int i = 0; i < specArray.Length; i++) {
                    char c = specArray[i];

                    if (c == '$' || c == '#') {
                        // only save the starting index (aka where the instance gets filled in)
                        if (parentIndex < 0) {
                            parentIndex = i;
                        }

                        ++countOfInstanceChars;
                    }
                }

                if (parentIndex >= 0) {
                    // Assumes the instance characters in the spec are contiguous and that
                    // DownloadFilename is at least as long as the spec. Otherwise Substring throws
                    // or returns the wrong characters.
                    retVal = DownloadFilename.Substring(parentIndex, countOfInstanceChars);
                }
            }

            return retVal;
        }

        public AceCfgObjectField FindField(string name) {
            AceCfgObjectField foundField = null;

            if (Fields != null && Fields.Count > 0) {
                foreach (AceCfgObjectField field in Fields) {
                    if (field.Name.Equals(name)) {
                        foundField = field;
                        break;
                    }
                }
            }

            return foundField;
        }

        /// <summary>
        /// 
        /// IMPORTANT! This method should NOT be called before all the possible child nodes have been added.  It relies upon recursion
        /// 
        /// </summary>
        public void Compile(AceUff uff, AceTemplate aceTemplate) {
            // A disabled node compiles nothing, and neither do any of its children.
            if(!Enabled) {
                return;
            }

            using (MemoryStream ms = new MemoryStream()) {
                using (BinaryWriter bw = new BinaryWriter(ms)) {
                    // A node with no fields adds no UFF entry, but its children are still
                    // compiled.
                    if (Fields.Count > 0) {
                        // nodeType is dereferenced below, so the template must define this
                        // ObjectType whenever the node has fields.
                        AceNodeType nodeType = aceTemplate.FindNodeOfType(ObjectType);

                        // compile the properties that have been spelled out.  IT IS VERY ANNOYING!!! that we need to look in the UFF file for position
                        foreach (AceCfgObjectField field in Fields) {
                            // we need to find the field in the template first and foremost
                            AceFieldDefinition def = nodeType.FindFieldOfType(field.Name);
                            
                            // some of the properties aren't supposed to show up in the UFF file (e.g. PT Thrs Cal Done Date)
                            // and most are almost certainly being named differently THAN what the template expects (e.g. Pkg Expiration Date vs Expiration Date)
                            if (def == null) {
                                // When a template lookup fails, the field is looked up again under
                                // its mapped name. The mismatch table is keyed by the type name
                                // with spaces removed.
                                List<KeyValuePair<string, string>> possibleMismatches = null;

                                if (aceTemplate.DefaultProperties.mismatchedProperties.TryGetValue(nodeType.TypeName.Replace(" ", ""), out possibleMismatches)) {
                                    // we found mismatched property names for this node type, so look for them now
                                    foreach (KeyValuePair<string, string> kvp in possibleMismatches) {
                                        if (kvp.Key == field.Name) {
                                            // rename.  Now we have the correct property name on the field
                                            field.Name = kvp.Value;
                                            // run the search again
                                            def = nodeType.FindFieldOfType(field.Name);
                                            break;
                                        }
                                    }
                                }
                            }

                            // The field is still compiled with a null definition, so the output
                            // for it comes from the configuration alone.
                            if (def == null) {
                                MessageBox.Show(string.Format("The template is missing the field {0} in the node {1}.  Creating UFF based off of configuration file for this field.", field.Name, Name), "ACE - template error");
                            }

                            // we will deal with the position in the UFF file first
                            field.Compile(bw, def);
                        }

                        // ms is read before the writer is disposed. Fields write in list order, so
                        // that order fixes the image layout.
                        uff.AddUffFile(IsUffExternal, DownloadFilename, ms.ToArray());
                    }
                }
            }

            // Children compile after the parent has added its own entry, so the parent's image
            // precedes its descendants' in the UFF.
            if (Children.Count > 0) {
                foreach (AceCfgNode child in Children) {
                    child.Compile(uff, aceTemplate);
                }
            }
        }

        public XmlElement SaveToXml(XmlDocument xml) {
            XmlElement el = xml.CreateElement("Node");
            el.SetAttribute("Type", ObjectType);
            el.SetAttribute("Name", Name);
            el.SetAttribute("Enabled", Enabled ? "Yes" : "No");

            XmlElement properties = xml.CreateElement("Properties");
            XmlElement propertyEl = xml.CreateElement("Instance");
            propertyEl.InnerText = Instance.ToString();
            properties.AppendChild(propertyEl);

            propertyEl = xml.CreateElement("DownFile");
            propertyEl.InnerText = DownloadFilename;
            properties.AppendChild(propertyEl);

            // UFFExternal and Description are written only when set, and the reading constructor
            // treats their absence as false and empty.
            if (IsUffExternal) {
                propertyEl = xml.CreateElement("UFFExternal");
                propertyEl.InnerText = "Yes";
                properties.AppendChild(propertyEl);
            }

            if (!string.IsNullOrEmpty(Description)) {
                propertyEl = xml.CreateElement("Description");
                propertyEl.InnerText = Description;
                properties.AppendChild(propertyEl);
            }

            el.AppendChild(properties);

            if (Fields != null && Fields.Count > 0) {
                XmlElement fieldEl = xml.CreateElement("Fields");

                // Help text is cleared on the live field objects, not just in the output, so it is
                // lost from memory after saving.
                foreach (AceCfgObjectField field in Fields) {
                    if (!string.IsNullOrEmpty(field.HelpText)) {
                        field.HelpText = string.Empty;
                    }

                    if (field.HasTable) {
                        foreach (AceCfgObjectField column in field.TableColumns) {
                            if (!string.IsNullOrEmpty(column.HelpText)) {
                                column.HelpText = string.Empty;
                            }
                        }
                    }

                    fieldEl.AppendChild(field.SaveToXml(xml, field));
                }

                el.AppendChild(fieldEl);
            }
        

            return el;
        }
    }
}
