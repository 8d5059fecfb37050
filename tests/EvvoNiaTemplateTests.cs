/*
 * Checks AceTemplate and AceFieldDefinition: the XML round trip of the default template, tolerance
 * of XML comments, compiled filename generation from instance numbers, the default root node, and
 * value validation with its corrections. Most tests start from Default.xml beside the test
 * assembly, loaded afresh by LoadDefault, so changes made in one test never reach another; the
 * expected names and limits are those of that file.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using EvvoNia;
using Xunit;

namespace ACE.Tests
{
    public class EvvoNiaTemplateTests
    {
        /// <summary>
        /// The default template, as copied beside the test assembly from TemplateEditor/Default.
        /// </summary>
        internal static AceTemplate LoadDefault()
        {
            AceTemplate template = new AceTemplate();
            template.ParseFromXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default", "Default.xml"));
            return template;
        }

        [Fact]
        public void TemplateSurvivesSaveAndParse()
        {
            AceTemplate template = LoadDefault();
            // The mismatch entries, options reference and HCPNT flag are set before saving so the
            // reload shows each one survives the round trip.
            template.DefaultProperties.mismatches.Add("OldSystem", "System");
            template.DefaultProperties.mismatchedProperties.Add("Channel", new[] { new System.Collections.Generic.KeyValuePair<string, string>("Name", "Label") }.ToList());
            template.FindNodeOfType("Channel").FindFieldOfType("Label").OptionsNodeRef = "LABELS.DAT";
            template.FindNodeOfType("Channel").FindFieldOfType("Label").HasOptions = true;
            template.DefaultProperties.CompileForHCPNT = false;
            string path = Path.Combine(TestEnvironment.NewFolder(), "Default.xml");
            template.SaveToXml(path);

            AceTemplate reloaded = new AceTemplate();
            reloaded.ParseFromXml(path);

            Assert.Equal(new object[] { "Default", 1, "System" }, new object[] { reloaded.Name, reloaded.Version, reloaded.RootNodeType });
            Assert.Equal("DEFAULT.UFF", reloaded.DefaultProperties.UffFileName);
            Assert.Equal(new[] { true, false, true }, new[] { reloaded.DefaultProperties.CompileToUFF, reloaded.DefaultProperties.CompileForHCPNT, reloaded.DefaultProperties.CompileForHCP2 });
            Assert.Equal("Default ACE template", reloaded.DefaultProperties.Description);
            Assert.Equal("System", reloaded.DefaultProperties.mismatches["OldSystem"]);
            Assert.Equal("Label", reloaded.DefaultProperties.mismatchedProperties["Channel"].Single(p => p.Key == "Name").Value);

            AceNodeType system = reloaded.FindNodeOfType("System");
            Assert.Equal(new[] { "Channel" }, system.Children);
            // Field order is kept as in the file.
            Assert.Equal(new[] { "SiteName", "Address", "Timeout", "Mode" }, system.Fields.Select(f => f.Name));
            AceFieldDefinition timeout = system.FindFieldOfType("Timeout");
            Assert.Equal(new object[] { AceFieldTypes.UINT16, 1, 600, "30" }, new object[] { timeout.DataType, timeout.MinValue, timeout.MaxValue, timeout.DefaultValue });
            Assert.Equal("Automatic", system.FindFieldOfType("Mode").Options["2"]);
            Assert.Equal(33, system.FindFieldOfType("SiteName").MaxChars);

            // Lowercase channel still finds Channel, so type lookup ignores case.
            AceNodeType channel = reloaded.FindNodeOfType("channel");
            Assert.Equal(new object[] { "CHAN##.DAT", 1, 16 }, new object[] { channel.CompiledFileSpec, channel.MinimumInstance, channel.MaximumInstance });
            Assert.Equal("LABELS.DAT", channel.FindFieldOfType("Label").OptionsNodeRef);
            AceFieldDefinition points = channel.FindFieldOfType("Points");
            Assert.True(points.HasTable);
            Assert.Equal(new[] { "Point", "Tag" }, points.TableDefinition.Select(f => f.Name));
            Assert.Equal(new object[] { AceFieldTypes.STRING, 9, "TAG" }, new object[] { points.TableDefinition[1].DataType, points.TableDefinition[1].MaxChars, points.TableDefinition[1].DefaultValue });
        }

        [Fact]
        public void CommentsInTheNodesAndFieldsAreSkipped()
        {
            string path = Path.Combine(TestEnvironment.NewFolder(), "Commented.xml");
            // An XML comment becomes the first child of every Nodes, Fields and Children element;
            // the counts match the plain file, so comment nodes must not be read as types, fields
            // or children.
            File.WriteAllText(path, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default", "Default.xml"))
                .Replace("<Nodes>", "<Nodes><!-- types -->").Replace("<Fields>", "<Fields><!-- fields -->").Replace("<Children>", "<Children><!-- children -->"));

            AceTemplate template = new AceTemplate();
            template.ParseFromXml(path);

            Assert.Equal(2, template.NodeList.Count);
            Assert.Equal(new[] { "Channel" }, template.FindNodeOfType("System").Children);
            Assert.Equal(3, template.FindNodeOfType("Channel").Fields.Count);
            Assert.Equal(new[] { "Point", "Tag" }, template.FindNodeOfType("Channel").FindFieldOfType("Points").TableDefinition.Select(f => f.Name));
        }

        /// <summary>
        /// Runs of # take the instance and runs of $ the parent instance, zero-padded to the run
        /// length with only the last digits kept: 123 in ## gives 23, parent 3 in $$ gives 03, 7 in
        /// ### gives 007. Only the first # run is filled (F#_#.DAT), a spec without markers is
        /// returned as is, and an unknown type gives an empty string.
        /// </summary>
        [Theory]
        [InlineData("CHAN##.DAT", "0", 3, "CHAN03.DAT")]
        [InlineData("CHAN##.DAT", "0", 123, "CHAN23.DAT")]
        [InlineData("M$$_#.BIN", "3", 12, "M03_2.BIN")]
        [InlineData("M$$_#.BIN", "123", 4, "M23_4.BIN")]
        [InlineData("F###.DAT", "", 7, "F007.DAT")]
        [InlineData("F#_#.DAT", "", 7, "F7_#.DAT")]
        [InlineData("SYSTEM.DAT", "5", 1, "SYSTEM.DAT")]
        [InlineData("", "5", 1, "")]
        public void CompiledFilenameFillsTheInstanceRuns(string spec, string parentInstance, int instance, string expected)
        {
            AceTemplate template = new AceTemplate();
            template.AddChildToTree(new AceNodeType("Device") { CompiledFileSpec = spec });

            // The type is asked for as device although added as Device.
            Assert.Equal(expected, template.GenerateCompiledFilename(parentInstance, instance, "device"));
            Assert.Equal(string.Empty, template.GenerateCompiledFilename(parentInstance, instance, "Unknown"));
        }

        [Fact]
        public void RootChildInstanceIsTheRootTypeWithDefaults()
        {
            AceTemplate template = LoadDefault();

            AceCfgNode root = template.CreateRootChildInstance();

            Assert.Equal(new object[] { "System", "System", 0, "ROOT", true }, new object[] { root.Name, root.ObjectType, root.Instance, root.Parent, root.Enabled });
            // Values are the template defaults, help text is not copied, and SiteName's MaxChars
            // 33 becomes its StringWidth.
            Assert.Equal(new[] { "SITE", "192.168.0.1", "30", "0" }, root.Fields.Select(f => f.Value));
            Assert.All(root.Fields, f => Assert.Equal(string.Empty, f.HelpText));
            Assert.Equal(33, root.FindField("SiteName").StringWidth);
            Assert.Empty(root.Children);

            // A root type name matching no type yields no instance.
            template.RootNodeType = "Missing";
            Assert.Null(template.CreateRootChildInstance());
        }

        /// <summary>
        /// Cases: in range is valid; parseable but out of range is a soft error clamped to the
        /// nearer limit (700 to 600, 0 to 1, -11 to -10); unparseable or beyond the type itself
        /// (256 for UINT8, 40000 for SINT16) is a hard error replaced by DefaultValue; min and max
        /// both 0 turn the range check off. Strings shorter than MinChars are padded with '*'; with
        /// MaxChars 9, eight characters pass and nine are cut to eight. A bad address becomes all
        /// zeros, and TABLE values pass unchecked.
        /// </summary>
        [Theory]
        [InlineData("UINT16", 1, 600, 0, 0, "30", true, false, false, "30")]
        [InlineData("UINT16", 1, 600, 0, 0, "700", false, false, true, "600")]
        [InlineData("UINT16", 1, 600, 0, 0, "0", false, false, true, "1")]
        [InlineData("UINT16", 1, 600, 0, 0, "abc", false, true, false, "DEF")]
        [InlineData("UINT16", 0, 0, 0, 0, "65535", true, false, false, "65535")]
        [InlineData("UINT8", 0, 0, 0, 0, "256", false, true, false, "DEF")]
        [InlineData("BOOL8", 0, 1, 0, 0, "-1", false, true, false, "DEF")]
        [InlineData("SINT8", -10, 10, 0, 0, "-11", false, false, true, "-10")]
        [InlineData("SINT16", -10, 10, 0, 0, "40000", false, true, false, "DEF")]
        [InlineData("SINT32", -10, 10, 0, 0, "-5", true, false, false, "-5")]
        [InlineData("UINT32", 0, 0, 0, 0, "3000000000", true, false, false, "3000000000")]
        [InlineData("STRING", 0, 0, 4, 9, "ab", false, false, true, "ab**")]
        [InlineData("STRING", 0, 0, 4, 9, "abcdefgh", true, false, false, "abcdefgh")]
        [InlineData("STRING", 0, 0, 4, 9, "abcdefghi", false, true, false, "abcdefgh")]
        [InlineData("IPADDRESS", 0, 0, 0, 0, "10.0.0.1", true, false, false, "10.0.0.1")]
        [InlineData("IPADDRESS", 0, 0, 0, 0, "10.0.0.x", false, true, false, "0.0.0.0")]
        [InlineData("TABLE", 0, 0, 0, 0, "anything", true, false, false, "anything")]
        public void ValidateNewValueFlagsAndCorrects(string type, int min, int max, int minChars, int maxChars, string value,
            bool valid, bool hard, bool soft, string corrected)
        {
            AceFieldDefinition definition = new AceFieldDefinition(type) { MinValue = min, MaxValue = max, MinChars = minChars, MaxChars = maxChars, DefaultValue = "DEF" };

            string message;
            string correctedValue;
            Assert.Equal(valid, definition.ValidateNewValue(value, out message, out correctedValue));

            // A message is returned exactly when the value is invalid, whether the error is soft
            // or hard.
            Assert.Equal(new object[] { hard, soft, corrected, valid }, new object[] { definition.HasHardError, definition.HasSoftError, correctedValue, message == null });
        }

        /// <summary>
        /// A default read from XML is corrected on load unlike ValidateNewValue: unparseable and
        /// above-range values both become MinValue (20 gives 5, not 9), an empty string is padded
        /// to MinChars with '*', and a bad address becomes all zeros.
        /// </summary>
        [Theory]
        [InlineData("DataType='UINT16' MinValue='5' MaxValue='9'", "abc", "5")]
        [InlineData("DataType='UINT16' MinValue='5' MaxValue='9'", "20", "5")]
        [InlineData("DataType='UINT16' MinValue='5' MaxValue='9'", "7", "7")]
        [InlineData("DataType='STRING' MinChars='3' MaxChars='9'", "", "***")]
        [InlineData("DataType='IPADDRESS'", "host", "0.0.0.0")]
        public void TemplateDefaultValueIsMadeSafe(string attributes, string value, string expected)
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(string.Format("<Field Name='F' {0}><Value>{1}</Value></Field>", attributes, value));

            Assert.Equal(expected, new AceFieldDefinition(xml.DocumentElement).DefaultValue);
        }
    }
}
