/*
 * Tests AceConfiguration on the default template. Building from the template, attaching and
 * removing nodes, and searching by name or download file are covered, along with filenames derived
 * from each node type's file spec. A round trip through SaveToXml and ParseFromXml is also
 * checked, including fields and table columns. Build gives most tests the same small tree.
 * AddNodeToFamilyTree is called before RefreshCompiledFilenames so the new nodes get filenames
 * too.
 */
using System.IO;
using System.Linq;
using EvvoNia;
using Xunit;

namespace ACE.Tests
{
    public class EvvoNiaConfigurationTests
    {
        /// <summary>
        /// A configuration of the default template: the System root with channels Chan1 and Chan3
        /// (instances 1 and 3), their filenames refreshed.
        /// </summary>
        internal static AceConfiguration Build(AceTemplate template)
        {
            // Filenames are refreshed only after both channels exist, so Chan1 and Chan3 get
            // CHAN01.DAT and CHAN03.DAT.
            AceConfiguration configuration = new AceConfiguration();
            configuration.Properties.Name = "Plant";
            configuration.InitializeFromTemplate(template);
            AceNodeType channel = template.FindNodeOfType("Channel");
            Assert.True(configuration.AddNodeToFamilyTree(channel.CreateInstance("Chan1", 1, "System")));
            Assert.True(configuration.AddNodeToFamilyTree(channel.CreateInstance("Chan3", 3, "System")));
            configuration.RefreshCompiledFilenames(template);
            return configuration;
        }

        [Fact]
        public void InitializeFromTemplateTakesTheRootAndDefaults()
        {
            AceTemplate template = EvvoNiaTemplateTests.LoadDefault();
            AceConfiguration configuration = new AceConfiguration();
            configuration.Properties.Name = "Plant";
            // This version is replaced: the assertion below expects 1 after
            // InitializeFromTemplate, while the name Plant stays.
            configuration.Properties.Version = 9;

            configuration.InitializeFromTemplate(template);

            Assert.Equal("System", configuration.Nodes.ObjectType);
            Assert.Empty(configuration.Nodes.Children);
            AceCfgProperties p = configuration.Properties;
            // Base template name, description, UFF filename, version and CompileToUFF all come
            // from Default.xml.
            Assert.Equal(new object[] { "Plant", "Default", "Default ACE template", "DEFAULT.UFF", 1, true }, new object[] { p.Name, p.BaseTemplateName, p.Description, p.UffFileName, p.Version, p.CompileToUFF });
        }

        [Fact]
        public void AddNodeToFamilyTreeAttachesByParentName()
        {
            AceTemplate template = EvvoNiaTemplateTests.LoadDefault();
            AceConfiguration configuration = Build(template);
            AceNodeType channel = template.FindNodeOfType("Channel");

            // An unknown parent name gives false, and the node is not added anywhere, as the
            // FindNode check below confirms.
            Assert.False(configuration.AddNodeToFamilyTree(channel.CreateInstance("Orphan", 2, "NoSuchParent")));
            // A node can hang under any existing node, not only the root.
            Assert.True(configuration.AddNodeToFamilyTree(channel.CreateInstance("Sub", 4, "Chan3")));

            // Chan1 and Chan3 keep the order they were added in.
            Assert.Equal(new[] { "Chan1", "Chan3" }, configuration.Nodes.Children.Select(c => c.Name));
            Assert.Equal("Sub", configuration.FindNode("Chan3").Children.Single().Name);
            Assert.Null(configuration.FindNode("Orphan"));
        }

        [Theory]
        [InlineData("Chan3", "Chan3")]
        [InlineData("System", "System")]
        [InlineData("", "System")]
        [InlineData("chan3", null)]
        [InlineData("Chan2", null)]
        public void FindNodeMatchesNamesExactly(string name, string expected)
        {
            AceConfiguration configuration = Build(EvvoNiaTemplateTests.LoadDefault());

            Assert.Equal(expected, configuration.FindNode(name)?.Name);
        }

        /// <summary>
        /// Download filenames match without regard to case, unlike node names.
        /// </summary>
        [Theory]
        [InlineData("CHAN03.DAT", "Chan3")]
        [InlineData("chan01.dat", "Chan1")]
        [InlineData("SYSTEM.DAT", "System")]
        [InlineData("CHAN02.DAT", null)]
        public void FindDownFileIgnoresCase(string downFile, string expected)
        {
            AceConfiguration configuration = Build(EvvoNiaTemplateTests.LoadDefault());

            Assert.Equal(expected, configuration.FindDownFile(downFile)?.Name);
        }

        [Fact]
        public void DeleteNodeRemovesAChildButNeverTheRoot()
        {
            AceTemplate template = EvvoNiaTemplateTests.LoadDefault();
            AceConfiguration configuration = Build(template);
            configuration.AddNodeToFamilyTree(template.FindNodeOfType("Channel").CreateInstance("Sub", 4, "Chan3"));

            configuration.DeleteNode("Sub");
            configuration.DeleteNode("Chan1");
            // Deleting the root by name is ignored; the tree keeps System with Chan3 below it.
            configuration.DeleteNode("System");

            Assert.Equal("Chan3", configuration.Nodes.Children.Single().Name);
            Assert.Empty(configuration.FindNode("Chan3").Children);
        }

        [Fact]
        public void RefreshCompiledFilenamesPassesTheParentInstanceDown()
        {
            AceTemplate template = EvvoNiaTemplateTests.LoadDefault();
            // A node type whose spec uses $$ and #; the result below, P03_1.DAT, shows how they
            // are filled.
            template.AddChildToTree(new AceNodeType("Probe") { CompiledFileSpec = "P$$_#.DAT" });
            template.FindNodeOfType("Channel").Children.Add("Probe");
            AceConfiguration configuration = Build(template);
            configuration.AddNodeToFamilyTree(template.FindNodeOfType("Probe").CreateInstance("Probe1", 1, "Chan3"));
            // A stale filename that the refresh must overwrite.
            configuration.FindNode("Chan1").DownloadFilename = "OLD.DAT";

            configuration.RefreshCompiledFilenames(template);

            Assert.Equal("SYSTEM.DAT", configuration.Nodes.DownloadFilename);
            Assert.Equal(new[] { "CHAN01.DAT", "CHAN03.DAT" }, configuration.Nodes.Children.Select(c => c.DownloadFilename));
            // Probe1 under Chan3: $$ takes the parent's instance 3 as "03" and # takes its own
            // instance 1, giving P03_1.DAT.
            Assert.Equal("P03_1.DAT", configuration.FindNode("Probe1").DownloadFilename);
        }

        [Fact]
        public void ConfigurationSurvivesSaveAndParse()
        {
            AceConfiguration configuration = Build(EvvoNiaTemplateTests.LoadDefault());
            AceCfgProperties p = configuration.Properties;
            p.Version = 5;
            p.CompileForHCP2 = false;
            // Only the SCP credentials are set; FTP is left at its defaults to check the empty
            // hostname after reload.
            p.ScpCredentials = new AceCfgCredentials("localhost", "ace", "SCP", "22") { HomeDirectory = "/home/ace", UploadOnlyUffFile = true };
            p.protocols.AddRange(new[] { "SCP", "FTP" });
            AceCfgNode chan3 = configuration.FindNode("Chan3");
            chan3.Enabled = false;
            chan3.IsUffExternal = true;
            chan3.Description = "Spare";
            // The & and < > characters check that values are escaped in the XML and come back
            // unchanged.
            chan3.FindField("Label").Value = "Pump & <3>";
            AceCfgObjectField points = chan3.FindField("Points");
            // Column 0 is Point and column 1 is Tag, as the assertions after the reload show.
            points.TableColumns[0].Values.AddRange(new[] { "1", "2" });
            points.TableColumns[1].Values.AddRange(new[] { "A", "B" });
            string path = Path.Combine(TestEnvironment.NewFolder(), "Plant.xml");
            configuration.SaveToXml(path);

            AceConfiguration reloaded = new AceConfiguration();
            reloaded.ParseFromXml(path);

            AceCfgProperties r = reloaded.Properties;
            Assert.Equal(new object[] { "Plant", "Default", "DEFAULT.UFF", 5 }, new object[] { r.Name, r.BaseTemplateName, r.UffFileName, r.Version });
            Assert.Equal(new object[] { "localhost", "ace", "22", "/home/ace", true }, new object[] { r.ScpCredentials.Hostname, r.ScpCredentials.UserName, r.ScpCredentials.Port, r.ScpCredentials.HomeDirectory, r.ScpCredentials.UploadOnlyUffFile });
            Assert.Equal(string.Empty, r.FtpCredentials.Hostname);
            // Added as SCP, FTP, the protocols come back as FTP, SCP.
            Assert.Equal(new[] { "FTP", "SCP" }, r.protocols);
            // CompileForHCP2 keeps false; the two flags not set here come back true.
            Assert.Equal(new[] { true, true, false }, new[] { r.CompileToUFF, r.CompileForHCPNT, r.CompileForHCP2 });

            Assert.Equal(new[] { "Chan1", "Chan3" }, reloaded.Nodes.Children.Select(c => c.Name));
            AceCfgNode node = reloaded.FindNode("Chan3");
            Assert.Equal(new object[] { "Channel", 3, "CHAN03.DAT", "Spare", false, true }, new object[] { node.ObjectType, node.Instance, node.DownloadFilename, node.Description, node.Enabled, node.IsUffExternal });
            Assert.True(reloaded.FindNode("Chan1").Enabled);
            // Enabled was never set, yet it reloads as "1" with type BOOL8, taken from the
            // template's default.
            Assert.Equal(new[] { "Pump & <3>", "1" }, new[] { node.FindField("Label").Value, node.FindField("Enabled").Value });
            Assert.Equal(AceFieldTypes.BOOL8, node.FindField("Enabled").DataType);
            // Widths 17 and 9 come from the template; this test never sets them.
            Assert.Equal(17, node.FindField("Label").StringWidth);
            AceCfgObjectField table = node.FindField("Points");
            Assert.True(table.HasTable);
            Assert.Equal(new[] { "Point", "Tag" }, table.TableColumns.Select(c => c.Name));
            Assert.Equal(new[] { "1", "2" }, table.TableColumns[0].Values);
            Assert.Equal(new[] { "A", "B" }, table.TableColumns[1].Values);
            Assert.Equal(9, table.TableColumns[1].StringWidth);
        }

        [Theory]
        [InlineData("<TR><TD>1</TD><TD>A</TD></TR>", "1", "A")]
        [InlineData("<TR><TD>1</TD></TR>", "1", "")]
        [InlineData("<TR><TD>1</TD><TD>A</TD><TD>X</TD></TR>", "1", "A")]
        [InlineData("<TR /><TR><TD>2</TD><TD>B</TD></TR>", "2", "B")]
        public void TableRowsAreReadByPosition(string rows, string point, string tag)
        {
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            // The third header, Bad, has no Type and yields no column, so every case expects
            // exactly two columns.
            xml.LoadXml("<Field Name='Points' Type='TABLE'><TABLE><THEAD><TH Name='Point' Type='UINT16' /><TH Name='Tag' Type='STRING' Width='9' /><TH Name='Bad' /></THEAD>" + rows + "</TABLE></Field>");

            AceCfgObjectField field = new AceCfgObjectField(xml.DocumentElement);

            Assert.Equal(2, field.TableColumns.Count);
            Assert.Equal(new[] { point, tag }, field.TableColumns.Select(c => c.Values.Single()));
        }

        [Fact]
        public void ATableSavedWithoutColumnsIsSavedAgainAfterParse()
        {
            AceConfiguration configuration = Build(EvvoNiaTemplateTests.LoadDefault());
            // Clearing the columns saves Points as a table with no columns at all.
            configuration.FindNode("Chan3").FindField("Points").TableColumns.Clear();
            string path = Path.Combine(TestEnvironment.NewFolder(), "Plant.xml");
            configuration.SaveToXml(path);
            AceConfiguration reloaded = new AceConfiguration();
            reloaded.ParseFromXml(path);

            // A second save of the parsed, column-less table must succeed.
            reloaded.SaveToXml(path);

            // Parsing does not bring columns back for such a table.
            Assert.Empty(reloaded.FindNode("Chan3").FindField("Points").TableColumns);
        }
    }
}
