/*
 * Checks the readers for legacy ACE folders: the TDF template parser, the parser that rebuilds the
 * types a saved configuration uses, the configuration parser that reads @@-wrapped value files
 * into nodes, and the INI reader beneath them. Each test builds a fresh folder with
 * WriteLegacyFolder from the constant file texts, so tests share no state and may delete files
 * freely. Expected values are traced from those texts, so editing a constant means rechecking the
 * assertions built on it.
 */
using System.IO;
using System.Linq;
using EvvoNia;
using Xunit;

namespace ACE.Tests
{
    public class EvvoNiaLegacyTests
    {
        /// <summary>
        /// The tests expect Enabled to become the type's Enabled flag rather than a field, and the
        /// children to be named PORT and VALVE without extension; no VALVE.ODF is ever written, so
        /// VALVE remains a child name with no type behind it.
        /// </summary>
        private const string StationOdf = @"[Object]
IconFile=STATION.ICO
DownFile=STATION.DAT
MinInstance=0
MaxInstance=0
Property0000=Name
Property0001=Enabled
Property0002=Mode
Child0000=PORT.ODF
Child0001=VALVE.ODF
[Name]
DataType=STRING
MinChars=1
MaxChars=17
Value=ST
HelpText=Station name
[Enabled]
DataType=BOOL8
Value=0
[Mode]
DataType=UINT8
ListBox=1
ListVal0000=0, Off
ListVal0001=1, On
";

        /// <summary>
        /// Property9000 breaks the numbering after Property0001: LegacyTemplateParser is expected
        /// to yield only Speeds and Points, while LegacyTemplateFromConfigParser and
        /// ParseObjectFromOdf also pick up Extra.
        /// </summary>
        private const string PortOdf = @"[Object]
DownFile=PORT##.DAT
MinInstance=1
MaxInstance=4
Property0000=Speeds
Property0001=Points
Property9000=Extra
[Speeds]
DataType=UINT16LIST
ListVal0000=1, Low
ListVal0001=2, High
[Points]
DataType=TABLE
Fields=POINTS.ODF
[Extra]
DataType=UINT16
";

        /// <summary>
        /// Tag's MaxChars of 9 is what the configuration test expects back as the Tag column's
        /// StringWidth.
        /// </summary>
        private const string PointsOdf = @"[Table]
Property0000=Point
Property0001=Tag
[Point]
DataType=UINT16
MaxValue=100
[Tag]
DataType=STRING
MaxChars=9
";

        /// <summary>
        /// Port1 and Port2 share PORT.ODF and only Port1 is UFF-external; HelpText and UFF=Yes are
        /// expected back as the description and CompileToUFF.
        /// </summary>
        private const string PumpTdf = @"[Template]
Name=Pump
HelpText=Pump station
UFF=Yes
UFFName=PUMP.UFF
Object0000=Station
Object0001=Port1
Object0002=Port2
[Station]
Parent=ROOT
ODFFile=STATION.ODF
DownFile=STATION.DAT
DownFileKey=ST
[Port1]
Parent=Station
ODFFile=PORT.ODF
DownFile=PORT01.DAT
DownFileKey=ST01
UffExternal=1
[Port2]
Parent=Station
ODFFile=PORT.ODF
DownFile=PORT02.DAT
DownFileKey=ST02
";

        /// <summary>
        /// A legacy ACE folder: TEMPLATS.ACE/PUMP.TDF, OBJECTS.ACE with the object files, and the
        /// saved configuration Configs/PUMP1.CFG with its TDF copy and the @@-wrapped object values.
        /// </summary>
        private static string WriteLegacyFolder()
        {
            string root = TestEnvironment.NewFolder();
            // The saved configuration is a file inside a folder of the same name,
            // Configs/PUMP1.CFG/PUMP1.CFG.
            string cfg = Path.Combine(root, "Configs", "PUMP1.CFG");
            // cfg is already rooted, so Path.Combine(root, cfg) returns cfg unchanged and the loop
            // creates it as a directory.
            foreach (string folder in new[] { "TEMPLATS.ACE", "OBJECTS.ACE", cfg })
            {
                Directory.CreateDirectory(Path.Combine(root, folder));
            }
            File.WriteAllText(Path.Combine(root, "TEMPLATS.ACE", "PUMP.TDF"), PumpTdf);
            File.WriteAllText(Path.Combine(root, "OBJECTS.ACE", "STATION.ODF"), StationOdf);
            File.WriteAllText(Path.Combine(root, "OBJECTS.ACE", "PORT.ODF"), PortOdf);
            File.WriteAllText(Path.Combine(root, "OBJECTS.ACE", "POINTS.ODF"), PointsOdf);
            // TDFFile names the @@-wrapped copy and OriginalTDFFile a lowercase name; Description
            // and Type are expected to merge as Main [X], and UFFBuild to become Version 7.
            File.WriteAllText(Path.Combine(cfg, "PUMP1.CFG"), @"[Configuration]
Name=PUMP1
Description=Main
Type=X
TDFFile=@@PUMP.TDF@@
OriginalTDFFile=pump.tdf
UFFBuild=7
FtpHostName=localhost
FtpUserName=ace
");
            File.WriteAllText(Path.Combine(cfg, "@@PUMP.TDF@@"), PumpTdf);
            // The theory expects deleting this lowercase copy, the name OriginalTDFFile gives, to
            // leave no nodes at all.
            File.WriteAllText(Path.Combine(cfg, "@@pump.tdf@@"), PumpTdf);
            // The theory expects Port1, whose Points table needs this file, to be dropped when it
            // is missing.
            File.WriteAllText(Path.Combine(cfg, "POINTS.ODF"), PointsOdf);
            // Enabled=1 is expected to set the node's Enabled flag, leaving Name as the single
            // field with StringWidth 17.
            File.WriteAllText(Path.Combine(cfg, "@@STATION.DAT@@"), @"[Object]
Property0000=Name
Property0001=Enabled
[Name]
DataType=STRING
MaxChars=17
Value=North
[Enabled]
DataType=BOOL8
Value=1
");
            // A short list row, Value0001=30, is expected to leave an empty High cell; table rows
            // split on either '|' or '\', giving columns 5,6 and A,B.
            File.WriteAllText(Path.Combine(cfg, "@@PORT01.DAT@@"), @"[Object]
Property0000=Speeds
Property0001=Points
[Speeds]
DataType=UINT16LIST
ListVal0000=1,Low
ListVal0001=2,High
Value0000=10,20
Value0001=30
[Points]
DataType=TABLE
Fields=POINTS.ODF
Value0000=5|A
Value0001=6\B
");
            // Even written in capitals, ENABLED with Value=0 is expected to disable the node and
            // leave no fields.
            File.WriteAllText(Path.Combine(cfg, "@@PORT02.DAT@@"), @"[Object]
Property0000=ENABLED
[ENABLED]
DataType=BOOL8
Value=0
");
            return root;
        }

        [Fact]
        public void LegacyTemplateParserReadsTheObjectTree()
        {
            AceTemplate template = new LegacyTemplateParser(WriteLegacyFolder()).Parse("PUMP.TDF");

            Assert.Equal(new object[] { "Pump", "Pump station", "PUMP.UFF", true }, new object[] { template.Name, template.DefaultProperties.Description, template.DefaultProperties.UffFileName, template.DefaultProperties.CompileToUFF });
            AceNodeType station = template.FindNodeOfType(template.RootNodeType);
            Assert.Equal(new[] { "PORT", "VALVE" }, station.Children);
            // Enabled is false because STATION.ODF holds Value=0.
            Assert.Equal(new object[] { "STATION", "ROOT", "STATION.ICO", "STATION.DAT", false }, new object[] { station.TypeName, station.Parent, station.IconFileName, station.CompiledFileSpec, station.Enabled });
            Assert.Equal(new[] { "Name", "Mode" }, station.Fields.Select(f => f.Name));
            Assert.Equal(new object[] { AceFieldTypes.STRING, 1, 17, "ST", "Station name" }, new object[] { station.Fields[0].DataType, station.Fields[0].MinChars, station.Fields[0].MaxChars, station.Fields[0].DefaultValue, station.Fields[0].HelpText });
            Assert.Equal("On", station.Fields[1].Options["1"]);

            AceNodeType port = template.FindNodeOfType("PORT");
            // The TDF names the parent object Station, yet Parent holds the type name STATION; the
            // instance limits come from PORT.ODF.
            Assert.Equal(new object[] { "STATION", "PORT##.DAT", 1, 4 }, new object[] { port.Parent, port.CompiledFileSpec, port.MinimumInstance, port.MaximumInstance });
            Assert.Equal(new[] { "Speeds", "Points" }, port.Fields.Select(f => f.Name));
            // For a UINT16LIST each ListVal becomes a table column whose default value is the
            // number before the comma.
            Assert.Equal(new[] { "1", "2" }, port.Fields[0].TableDefinition.Select(f => f.DefaultValue));
            Assert.Equal(new[] { "Point", "Tag" }, port.Fields[1].TableDefinition.Select(f => f.Name));
            Assert.Equal(100, port.Fields[1].TableDefinition[0].MaxValue);
            Assert.Null(template.FindNodeOfType("VALVE"));

            // The XML round trip keeps VALVE among the children though no VALVE type exists.
            string xml = Path.Combine(TestEnvironment.NewFolder(), "PUMP.xml");
            template.SaveToXml(xml);
            AceTemplate reloaded = new AceTemplate();
            reloaded.ParseFromXml(xml);
            Assert.Equal(new[] { "PORT", "VALVE" }, reloaded.FindNodeOfType(reloaded.RootNodeType).Children);
            Assert.Equal("STATION", reloaded.CreateRootChildInstance().ObjectType);
        }

        [Fact]
        public void LegacyTemplateFromConfigParserReadsTheTypesOfAConfiguration()
        {
            AceTemplate template = new LegacyTemplateFromConfigParser(WriteLegacyFolder()).Parse("PUMP1.CFG");

            // Name is pump, the OriginalTDFFile base name, not the TDF's Name=Pump; Port1 and
            // Port2 share one PORT type.
            Assert.Equal(new object[] { "pump", "STATION", "Pump station", "PUMP.UFF", true }, new object[] { template.Name, template.RootNodeType, template.DefaultProperties.Description, template.DefaultProperties.UffFileName, template.DefaultProperties.CompileToUFF });
            Assert.Equal(new[] { "PORT", "STATION" }, template.NodeList.Keys.OrderBy(k => k));
            AceNodeType station = template.FindNodeOfType("STATION");
            // Enabled is false as in STATION.ODF, not true as in the saved @@STATION.DAT@@.
            Assert.Equal(new object[] { "ROOT", false }, new object[] { station.Parent, station.Enabled });
            Assert.Equal(new[] { "PORT", "VALVE" }, station.Children);
            Assert.Equal("Off", station.FindFieldOfType("Mode").Options["0"]);
            AceNodeType port = template.FindNodeOfType("PORT");
            Assert.Equal(new object[] { "STATION", 4 }, new object[] { port.Parent, port.MaximumInstance });
            Assert.Equal(new[] { "Speeds", "Points", "Extra" }, port.Fields.Select(f => f.Name));
            Assert.Equal(new[] { "Point", "Tag" }, port.FindFieldOfType("Points").TableDefinition.Select(f => f.Name));
            Assert.Equal("STATION", template.CreateRootChildInstance().ObjectType);
        }

        [Fact]
        public void ParseObjectFromOdfReadsOneType()
        {
            LegacyTemplateFromConfigParser parser = new LegacyTemplateFromConfigParser(WriteLegacyFolder());

            AceNodeType port = parser.ParseObjectFromOdf("PORT.ODF");

            // Read on its own, a type has no parent, so Parent is empty.
            Assert.Equal(new object[] { "PORT", string.Empty, "PORT##.DAT", 1, 4 }, new object[] { port.TypeName, port.Parent, port.CompiledFileSpec, port.MinimumInstance, port.MaximumInstance });
            Assert.Equal(new[] { "Speeds", "Points", "Extra" }, port.Fields.Select(f => f.Name));
            Assert.Equal(new[] { "1", "2" }, port.FindFieldOfType("Speeds").TableDefinition.Select(f => f.DefaultValue));
            Assert.Equal(new[] { "Point", "Tag" }, port.FindFieldOfType("Points").TableDefinition.Select(f => f.Name));
        }

        [Fact]
        public void LegacyCfgParserReadsTheConfiguration()
        {
            AceConfiguration configuration = new LegacyCfgParser(WriteLegacyFolder()).Parse("PUMP1.CFG");

            AceCfgProperties p = configuration.Properties;
            // BaseTemplateName PUMP is TDFFile without the @@ wrapping and extension; UffFileName
            // and CompileToUFF come from the template.
            Assert.Equal(new object[] { "PUMP1", "Main [X]", 7, "PUMP", true, "PUMP.UFF" }, new object[] { p.Name, p.Description, p.Version, p.BaseTemplateName, p.CompileToUFF, p.UffFileName });
            Assert.Equal(new[] { "localhost", "ace" }, new[] { p.FtpCredentials.Hostname, p.FtpCredentials.UserName });

            AceCfgNode station = configuration.Nodes;
            Assert.Equal(new object[] { "Station", "STATION", "STATION.DAT", true }, new object[] { station.Name, station.ObjectType, station.DownloadFilename, station.Enabled });
            Assert.Equal(new object[] { "Name", "North", 17 }, new object[] { station.Fields.Single().Name, station.Fields[0].Value, station.Fields[0].StringWidth });
            Assert.Equal(new[] { "Port1", "Port2" }, station.Children.Select(c => c.Name));

            AceCfgNode port1 = configuration.FindNode("Port1");
            Assert.Equal(new object[] { "PORT", 1, true, true }, new object[] { port1.ObjectType, port1.Instance, port1.IsUffExternal, port1.Enabled });
            AceCfgObjectField speeds = port1.FindField("Speeds");
            Assert.Equal(new[] { "Low", "High" }, speeds.TableColumns.Select(c => c.Name));
            // Each Value line is a row and each ListVal a column: rows 10,20 and 30 give columns
            // 10,30 and 20 with an empty cell.
            Assert.Equal(new[] { "10", "30" }, speeds.TableColumns[0].Values);
            Assert.Equal(new[] { "20", "" }, speeds.TableColumns[1].Values);
            AceCfgObjectField points = port1.FindField("Points");
            Assert.Equal(new[] { "5", "6" }, points.TableColumns[0].Values);
            Assert.Equal(new[] { "A", "B" }, points.TableColumns[1].Values);
            // The width 9 is MaxChars of Tag in the configuration's POINTS.ODF.
            Assert.Equal(9, points.TableColumns[1].StringWidth);

            AceCfgNode port2 = configuration.FindNode("Port2");
            Assert.Equal(new object[] { 2, false, false }, new object[] { port2.Instance, port2.Enabled, port2.IsUffExternal });
            Assert.Empty(port2.Fields);
        }

        /// <summary>
        /// Each case deletes one file of the saved configuration: losing Port1's values or its
        /// table definition drops only Port1, and losing the TDF copy or the configuration file
        /// leaves Nodes null; Parse must not throw in any case.
        /// </summary>
        [Theory]
        [InlineData("@@PORT01.DAT@@", "Station,Port2")]
        [InlineData("POINTS.ODF", "Station,Port2")]
        [InlineData("@@pump.tdf@@", "")]
        [InlineData("PUMP1.CFG", "")]
        public void LegacyCfgParserSkipsWhatItCannotRead(string missingFile, string expectedNodes)
        {
            string root = WriteLegacyFolder();
            File.Delete(Path.Combine(root, "Configs", "PUMP1.CFG", missingFile));

            AceConfiguration configuration = new LegacyCfgParser(root).Parse("PUMP1.CFG");

            // Joins the root and its direct children by commas, or gives an empty string when no
            // tree was read.
            Assert.Equal(expectedNodes, configuration.Nodes == null ? "" : string.Join(",", new[] { configuration.Nodes.Name }.Concat(configuration.Nodes.Children.Select(c => c.Name))));
        }

        [Fact]
        public void IniParserThrowsForAMissingFile()
        {
            // Only the constructor runs in the lambda, so a missing file must be reported on
            // construction.
            Assert.Throws<FileNotFoundException>(() => new IniParser(Path.Combine(TestEnvironment.NewFolder(), "NONE.ODF")));
        }

        /// <summary>
        /// Cases: section and key match ignoring case; an absent key or section gives an empty
        /// string; a line starting with ';' is a comment; spaces around key and value are trimmed;
        /// for the repeated Property0001 the first value, Points, wins.
        /// </summary>
        [Theory]
        [InlineData("Object", "DownFile", "PORT##.DAT")]
        [InlineData("OBJECT", "downfile", "PORT##.DAT")]
        [InlineData("speeds", "LISTVAL0001", "2, High")]
        [InlineData("Object", "Missing", "")]
        [InlineData("Missing", "DownFile", "")]
        [InlineData("Object", "; Property0003", "")]
        [InlineData("Object", "Property0001", "Points")]
        [InlineData("Object", "Property0004", "Spaced")]
        public void IniParserLooksUpIgnoringCase(string section, string key, string expected)
        {
            string path = Path.Combine(TestEnvironment.NewFolder(), "PORT.ODF");
            // Inserts before Property9000 a comment line, a padded Property0004 line and a second
            // Property0001.
            File.WriteAllText(path, PortOdf.Replace("Property9000", "; Property0003=Old\r\n  Property0004 = Spaced \r\nProperty0001=Later\r\nProperty9000"));

            Assert.Equal(expected, new IniParser(path).GetSetting(section, key));
        }
    }
}
