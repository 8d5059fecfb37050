/*
 * Ties a template's properties to a tree of AceCfgNode objects rooted at Nodes. It offers lookup,
 * insertion, deletion, XML load and save, and compilation over that tree. Searches are depth-first
 * and return the first match in child order. ParseFromXml fills Properties and Nodes from a file,
 * SaveToXml writes them back out, and Compile walks the tree into an AceUff.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;

namespace EvvoNia {
    public class AceConfiguration {
        public AceCfgProperties Properties { get; set; }
        /// <summary>
        /// Root of the node tree, or null until a tree is loaded, initialised or added. Every tree
        /// operation here starts from it.
        /// </summary>
        public AceCfgNode Nodes { get; set; }

        public AceConfiguration() {
            // initialize with no Nodes
            Nodes = null;
            Properties = new AceCfgProperties();
        }

        /// <summary>
        /// Starts the refresh at the root, passing "0" as the starting argument. It does nothing
        /// when the tree is empty.
        /// </summary>
        public void RefreshCompiledFilenames(AceTemplate template) {
            AceCfgNode rootNode = Nodes;
            if (rootNode != null) {
                rootNode.RefreshCompiledFilenames(template, "0");
            }
        }
        /// <summary>
        /// Returns false for an empty tree; otherwise the root's FindCompiledFilename decides, with
        /// childNameToSkip passed through.
        /// </summary>
        public bool HasMatchingCompiledFilename(string filenameToMatch, string childNameToSkip) {
            bool foundMatchingFilename = false;
            if (Nodes != null) {
                foundMatchingFilename = Nodes.FindCompiledFilename(filenameToMatch, childNameToSkip);
            }
            return foundMatchingFilename;
        }
        /// <summary>
        /// The AceUff gets this configuration's name and version and the template's version. It is
        /// returned even when the tree is empty, with nothing compiled into it.
        /// </summary>
        public AceUff Compile(AceTemplate aceTemplate) {
            AceUff uff = new AceUff(Properties.Name, Properties.Version, aceTemplate.Version);
            AceCfgNode rootNode = Nodes;
            if (rootNode != null) {
                rootNode.Compile(uff, aceTemplate);
            }
            return uff;
        }

        /// <summary>
        /// The first node added becomes the root whatever its Parent. Each later node goes to the
        /// end of the children of the first node whose Name equals node.Parent, and an empty Parent
        /// targets the root. Returns false when no such parent exists or its Children list is null.
        /// </summary>
        public bool AddNodeToFamilyTree(AceCfgNode node) {
            bool nodeAdded = false;
            if (Nodes == null) {
                Nodes = node;
                nodeAdded = true;
            }
            else {
                AceCfgNode parent = SearchNodeTree(Nodes, node.Parent);
                if (parent != null && parent.Children != null) {
                    parent.Children.AddLast(node);
                    nodeAdded = true;
                }
            }
            return nodeAdded;
        }

        public AceCfgNode FindNode(string searchName) {
            return SearchNodeTree(Nodes, searchName);
        }
        /// <summary>
        /// Pre-order depth-first search by exact, case-sensitive name, returning the first match.
        /// An empty searchName returns the root at once, from whatever node the search starts.
        /// </summary>
        private AceCfgNode SearchNodeTree(AceCfgNode currentNode, string searchName) {
            AceCfgNode nodeFound = null;
            if (currentNode != null) {
                if (searchName == "") {
                    // root node only
                    nodeFound = Nodes;
                }
                else if (currentNode.Name.Equals(searchName)) {
                    nodeFound = currentNode;
                }
                else if (currentNode.Children != null && currentNode.Children.Count > 0) {
                    foreach (AceCfgNode child in currentNode.Children) {
                        nodeFound = SearchNodeTree(child, searchName);
                        if (nodeFound != null) {
                            break;
                        }
                    }
                }
            }
            return nodeFound;
        }

        public AceCfgNode FindDownFile(string searchName) {
            return SearchNodeTreeForDownFile(Nodes, searchName);
        }
        /// <summary>
        /// Same depth-first walk, but it matches DownloadFilename ignoring case under the current
        /// culture.
        /// </summary>
        private AceCfgNode SearchNodeTreeForDownFile(AceCfgNode currentNode, string searchName) {
            AceCfgNode nodeFound = null;
            if (currentNode != null) {
                if (currentNode.DownloadFilename.Equals(searchName, StringComparison.CurrentCultureIgnoreCase)) {
                    nodeFound = currentNode;
                }
                else if (currentNode.Children != null && currentNode.Children.Count > 0) {
                    foreach (AceCfgNode child in currentNode.Children) {
                        nodeFound = SearchNodeTreeForDownFile(child, searchName);
                        if (nodeFound != null) {
                            break;
                        }
                    }
                }
            }
            return nodeFound;
        }

        /// <summary>
        /// Removes the first descendant, in depth-first order, named searchName. The starting node
        /// itself is never matched. The loop stops right after a removal, so the enumeration does
        /// not continue over the changed list.
        /// </summary>
        private bool DeleteTreeNode(AceCfgNode currentNode, string searchName) {
            bool nodeDeleted = false;
            if (currentNode.Children.Count > 0) {
                foreach (AceCfgNode child in currentNode.Children) {
                    if (child.Name.Equals(searchName)) {
                        nodeDeleted = currentNode.Children.Remove(child);
                    }
                    else {
                        nodeDeleted = DeleteTreeNode(child, searchName);
                    }
                    if (nodeDeleted) {
                        break;
                    }
                }
            }
            return nodeDeleted;
        }

        /// <summary>
        /// Removes a node from the tree.
        /// The passed objectName must be unique (no 2 siblings can have the same name)
        /// </summary>
        /// <param name="objectName">unique name of the node to find and delete</param>
        public void DeleteNode(string objectName) {
            // The search result is discarded, so a name that is not found changes nothing.
            DeleteTreeNode(Nodes, objectName);
        }

        #region Serialization

        /// <summary>
        /// Rebuilds the whole document: XML declaration, a Template root, the properties, then a
        /// Nodes element holding the node tree. The Nodes element is left out when the tree is
        /// empty.
        /// </summary>
        public void SaveToXml(string xmlFileName) {
            XmlDocument xml = new XmlDocument();
            XmlNode docNode = xml.CreateXmlDeclaration("1.0", "UTF-8", null);
            xml.AppendChild(docNode);

            XmlElement rootElement = xml.CreateElement("Template");  // no tag name spaces allowed
            xml.AppendChild(rootElement);

            Properties.SaveToXml(xml, rootElement);

            if (Nodes != null) {
                XmlElement nodesElement = xml.CreateElement("Nodes");
                XmlElement childNodeElement = SaveNodeTree(xml, Nodes);
                nodesElement.AppendChild(childNodeElement);
                rootElement.AppendChild(nodesElement);
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            string outputFile;
            using (StringWriter sw = new StringWriter()) {
                using (XmlWriter writer = XmlWriter.Create(sw, settings)) {
                    xml.WriteTo(writer);
                    writer.Flush();
                    outputFile = sw.GetStringBuilder().ToString();
                }
            }
            // Encoding.UTF8 writes a byte order mark at the start of the file.
            File.WriteAllText(xmlFileName, outputFile, System.Text.Encoding.UTF8);
            xml = null;
        }
        /// <summary>
        /// Each node's element gets its children's elements appended in list order, so the XML
        /// nesting mirrors the tree.
        /// </summary>
        private XmlElement SaveNodeTree(XmlDocument xml, AceCfgNode node) {
            XmlElement element = node.SaveToXml(xml);
            if (node.Children != null && node.Children.Count > 0) {
                foreach (AceCfgNode child in node.Children) {
                    XmlElement childElement = SaveNodeTree(xml, child);
                    element.AppendChild(childElement);
                }
            }
            return element;
        }

        /// <summary>
        /// Properties and Nodes are replaced only when their elements are present, so absent parts
        /// keep their current values. Nodes must hold exactly one child and it must be a Node
        /// element; otherwise the tree is left as it was.
        /// </summary>
        public void ParseFromXml(string xmlFileName) {
            XmlDocument xml = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched during Load.
            xml.XmlResolver = null;
            // The file is opened read-only with shared read access and is closed before the tree
            // is walked.
            using (FileStream fs = new FileStream(xmlFileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                xml.Load(fs);
            }
            if (xml.HasChildNodes) {
                foreach (XmlNode node in xml.ChildNodes) {
                    if (node.NodeType == XmlNodeType.Element && node.Name.Equals("Template") && node.HasChildNodes) {
                        foreach (XmlNode templateNode in node.ChildNodes) {
                            switch (templateNode.Name) {
                                case "TemplateProperties":
                                    Properties = new AceCfgProperties(templateNode);
                                    break;
                                case "Nodes":
                                    if (templateNode.ChildNodes.Count == 1) {
                                        XmlNode firstChild = templateNode.FirstChild;
                                        if (firstChild.Name.Equals("Node")) {
                                            Nodes = new AceCfgNode(firstChild);
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            xml = null;
        }
        #endregion

        /// <summary>
        /// Replaces the tree with the template's root instance and copies the template's default
        /// description, UFF name and compile flags. Version restarts at 1. Name, timestamps,
        /// credentials and protocols are not touched.
        /// </summary>
        public void InitializeFromTemplate(AceTemplate template) {
            // a single root node with no children
            Nodes = template.CreateRootChildInstance();

            Properties.BaseTemplateName = template.Name;
            Properties.Description = template.DefaultProperties.Description;
            Properties.UffFileName = template.DefaultProperties.UffFileName;
            Properties.Version = 1;
            Properties.CompileToUFF = template.DefaultProperties.CompileToUFF;
            Properties.CompileForHCPNT = template.DefaultProperties.CompileForHCPNT;
            Properties.CompileForHCP2 = template.DefaultProperties.CompileForHCP2;
        }
    }
}
