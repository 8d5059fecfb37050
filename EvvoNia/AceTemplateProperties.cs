/*
 * Holds a template's default settings (three compile flags, the UFF file name, creation and save
 * timestamps, a description and two tables of name corrections) and moves them to and from XML.
 * The XmlNode constructor reads the child elements that SaveToXml places inside the
 * DefaultProperties element it creates, so the two must agree on element and attribute names. The
 * first table maps a bad node name to a good one; the second maps a device element name to a list
 * of bad and good property name pairs. A save followed by a load does not always give back the
 * same values: timestamps are written in short form, HCP flags depend on the UFF flag, and device
 * names lose their spaces.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace EvvoNia
{
    public class AceTemplateProperties
    {
        /// <summary>
        /// Defaults for a new template: all three compile flags on, empty name and description,
        /// both timestamps at the current local time, and empty correction tables so the XML
        /// constructor and SaveToXml can use them without null checks.
        /// </summary>
        public AceTemplateProperties()
        {
            CompileToUFF = true;
            CompileForHCPNT = true;
            CompileForHCP2 = true;
            UffFileName = string.Empty;
            Created = DateTime.Now;
            LastModified = DateTime.Now;
            Description = string.Empty;
            mismatches = new Dictionary<string, string>();
            mismatchedProperties = new Dictionary<string, List<KeyValuePair<string, string>>>();
        }

        /// <summary>
        /// Runs the default constructor first, so any element missing from parent keeps its default
        /// value, except the compile flags, which are cleared below. Unknown element names are
        /// ignored, and a repeated Description, UFFName or timestamp element overwrites the earlier
        /// value.
        /// </summary>
        public AceTemplateProperties(XmlNode parent) : this()
        {
            // Cleared after this() turned them on, so a saved template that omitted a flag element
            // loads with that flag off rather than with the default true.
            CompileToUFF = CompileForHCPNT = CompileForHCP2 = false;
            if (parent.HasChildNodes)
            {
                foreach (XmlNode node in parent.ChildNodes)
                {
                    switch (node.Name)
                    {
                        case "Description":
                            Description = node.InnerText;
                            break;
                        case "UFFName":
                            UffFileName = node.InnerText;
                            break;
                        // Each compile flag is on only when its element is present.
                        case "UFF":
                            CompileToUFF = true;
                            break;
                        case "CompileHCPNT":
                            CompileForHCPNT = true;
                            break;
                        case "CompileHCP2":
                            CompileForHCP2 = true;
                            break;
                        // DateTime.Parse uses the current culture, so text written under a
                        // different culture may fail to parse; the exception is swallowed and
                        // Created keeps the load time set by this().
                        case "TimeStampCreated":
                            try
                            {
                                Created = DateTime.Parse(node.InnerText);
                            }
                            catch
                            {
                            }
                            break;
                        // Unparsable text is handled the same way as TimeStampCreated, leaving
                        // LastModified at the time this object was built.
                        case "TimeStampSaved":
                            try
                            {
                                LastModified = DateTime.Parse(node.InnerText);
                            }
                            catch
                            {
                            }
                            break;
                        // Reads MisMatch children whose text is the bad node name and whose
                        // GoodNode attribute is the good name; children with another name, or
                        // without a GoodNode attribute, are skipped.
                        case "MisMatches":
                            if (node.HasChildNodes)
                            {
                                foreach (XmlNode mismatchNode in node.ChildNodes)
                                {
                                    if (mismatchNode.Name.Equals("MisMatch"))
                                    {
                                        string badName = mismatchNode.InnerText;
                                        string goodName = null;
                                        if (mismatchNode.Attributes.Count > 0)
                                        {
                                            foreach (XmlAttribute attribute in mismatchNode.Attributes)
                                            {
                                                if (attribute.Name == "GoodNode")
                                                {
                                                    goodName = attribute.Value;
                                                }
                                                if (goodName != null)
                                                {
                                                    // Dictionary.Add throws ArgumentException when the
                                                    // same bad name appears twice, and nothing here
                                                    // catches it, so the constructor itself throws.
                                                    mismatches.Add(badName, goodName);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        // Each child element names a device, and its MisMatch children hold a bad
                        // property name as text with the good name in a GoodProperty attribute.
                        // Pairs go into a list, so one bad property may appear more than once for
                        // a device without error.
                        case "MisMatchedProperties":
                            if (node.HasChildNodes)
                            {
                                foreach (XmlNode deviceNode in node.ChildNodes)
                                {
                                    if (deviceNode.HasChildNodes)
                                    {
                                        List<KeyValuePair<string, string>> propertyMismatches = new List<KeyValuePair<string, string>>();
                                        foreach (XmlNode mismatchNode in deviceNode.ChildNodes)
                                        {
                                            if (mismatchNode.Name.Equals("MisMatch"))
                                            {
                                                string badProperty = mismatchNode.InnerText;
                                                string goodProperty = null;
                                                if (mismatchNode.Attributes.Count > 0)
                                                {
                                                    foreach (XmlAttribute attribute in mismatchNode.Attributes)
                                                    {
                                                        if (attribute.Name == "GoodProperty")
                                                        {
                                                            goodProperty = attribute.Value;
                                                        }
                                                        if (goodProperty != null)
                                                        {
                                                            KeyValuePair<string, string> propertyPair = new KeyValuePair<string, string>(badProperty, goodProperty);
                                                            propertyMismatches.Add(propertyPair);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Keyed by the device element's name as read, which has no
                                        // spaces because SaveToXml strips them. A device element
                                        // with no children is not added, one whose children
                                        // include no MisMatch gets an empty list, and a repeated
                                        // device name makes Add throw.
                                        mismatchedProperties.Add(deviceNode.Name, propertyMismatches);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Both tables are created by the default constructor; setting either to null makes
        /// SaveToXml throw when it enumerates it.
        /// </summary>
        public Dictionary<string, string> mismatches;
        public Dictionary<string, List<KeyValuePair<string, string>>> mismatchedProperties;

        public bool CompileToUFF { get; set; }
        public bool CompileForHCPNT { get; set; }
        public bool CompileForHCP2 { get; set; }
        public string UffFileName { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastModified { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Builds a new DefaultProperties element holding every property and both correction tables
        /// and appends it to parentElement. xml must be the document that owns parentElement, since
        /// an element created by one XmlDocument cannot be appended into another.
        /// </summary>
        public void SaveToXml(XmlDocument xml, XmlElement parentElement)
        {
            XmlElement defaultNode = xml.CreateElement("DefaultProperties");

            // UFF, UFFName and both HCP flags are written only when CompileToUFF is set, so a
            // template saved with CompileToUFF false reloads with all three flags off even if the
            // HCP flags were true, and its UffFileName comes back empty.
            if (CompileToUFF)
            {
                XmlElement uffFile = xml.CreateElement("UFF");
                defaultNode.AppendChild(uffFile);

                uffFile = xml.CreateElement("UFFName");
                uffFile.InnerText = UffFileName;
                defaultNode.AppendChild(uffFile);

                if (CompileForHCPNT)
                {
                    XmlElement nt = xml.CreateElement("CompileHCPNT");
                    defaultNode.AppendChild(nt);
                }

                if (CompileForHCP2)
                {
                    XmlElement hcp2 = xml.CreateElement("CompileHCP2");
                    defaultNode.AppendChild(hcp2);
                }
            }

            XmlElement created = xml.CreateElement("TimeStampCreated");
            // Written as the current culture's short date and short time joined by a space, so
            // seconds are usually dropped and the constructor's DateTime.Parse reads back only
            // that precision.
            created.InnerText = Created.ToShortDateString() + " " + Created.ToShortTimeString();
            defaultNode.AppendChild(created);

            XmlElement saved = xml.CreateElement("TimeStampSaved");
            saved.InnerText = LastModified.ToShortDateString() + " " + LastModified.ToShortTimeString();
            defaultNode.AppendChild(saved);

            // Skipped when null or empty; on load a missing Description stays at the default empty
            // string, so both come back as empty.
            if (!string.IsNullOrEmpty(Description))
            {
                XmlElement desc = xml.CreateElement("Description");
                desc.InnerText = Description;
                defaultNode.AppendChild(desc);
            }

            // The MisMatches and MisMatchedProperties containers are appended even when empty, and
            // the constructor reads them back as empty tables.
            XmlElement mismatchesList = xml.CreateElement("MisMatches");
            foreach (KeyValuePair<string, string> item in mismatches)
            {
                XmlElement mismatchNode = xml.CreateElement("MisMatch");
                mismatchNode.InnerText = item.Key;
                mismatchNode.SetAttribute("GoodNode", item.Value);
                mismatchesList.AppendChild(mismatchNode);
            }
            defaultNode.AppendChild(mismatchesList);

            XmlElement propertyMismatchesNode = xml.CreateElement("MisMatchedProperties");
            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> node in mismatchedProperties)
            {
                // Spaces are removed because XML element names cannot contain them, so the key
                // changes on a round trip: a device named "Pump A" is saved and reloaded as
                // "PumpA". Other characters not allowed in a name still make CreateElement throw.
                XmlElement deviceNode = xml.CreateElement(node.Key.Replace(" ", ""));

                foreach (KeyValuePair<string, string> item in node.Value)
                {
                    XmlElement mismatchNode = xml.CreateElement("MisMatch");
                    mismatchNode.InnerText = item.Key;
                    mismatchNode.SetAttribute("GoodProperty", item.Value);
                    deviceNode.AppendChild(mismatchNode);
                }
                propertyMismatchesNode.AppendChild(deviceNode);
            }
            defaultNode.AppendChild(propertyMismatchesNode);


            // Appended only after every child is in place, so parentElement gains one complete
            // DefaultProperties element.
            parentElement.AppendChild(defaultNode);
        }
    }
}
