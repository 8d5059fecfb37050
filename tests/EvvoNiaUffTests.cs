/*
 * Checks how a configuration compiles to UFF output: the UFF layout and CRC, separate files for
 * UFF-external nodes, the HCP folder layout, duplicate compiled names, disabled subtrees, and the
 * byte form of fields and tables. Compiling runs in two stages: AceConfiguration.Compile with the
 * template gives an AceUff, whose own Compile writes the files and returns their paths. Text and
 * Hex build expected bytes, and the private Compile helper captures one field's output in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EvvoNia;
using Xunit;

namespace ACE.Tests
{
    public class EvvoNiaUffTests
    {
        /// <summary>
        /// Pads with NUL and truncates, giving exactly length ASCII bytes as in the fixed-width
        /// slots.
        /// </summary>
        private static byte[] Text(string text, int length)
        {
            return Encoding.ASCII.GetBytes(text.PadRight(length, '\0').Substring(0, length));
        }

        private static byte[] Hex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        /// <summary>
        /// The default configuration with one point in Chan1 and Chan3 external.
        /// </summary>
        private static AceConfiguration Build(AceTemplate template)
        {
            AceConfiguration configuration = EvvoNiaConfigurationTests.Build(template);
            AceCfgObjectField points = configuration.FindNode("Chan1").FindField("Points");
            points.TableColumns[0].Values.Add("7");
            points.TableColumns[1].Values.Add("T1");
            // Marking Chan3 external is what makes it a separate CHAN03.DAT instead of an entry in
            // the UFF.
            configuration.FindNode("Chan3").IsUffExternal = true;
            return configuration;
        }

        [Theory]
        [InlineData(false, "drct")]
        [InlineData(true, "flcn")]
        public void CompileWritesHeaderTableDataAndExternals(bool falcon, string tag)
        {
            AceTemplate template = EvvoNiaTemplateTests.LoadDefault();
            string folder = TestEnvironment.NewFolder();

            AceUff uff = Build(template).Compile(template);
            // After the file name come the header's configuration name, the HCP flag (off, so
            // output goes to Upload) and the Falcon flag choosing the tag.
            List<string> written = uff.Compile(folder, "TEST.UFF", "Plant", false, falcon);

            string upload = Path.Combine(folder, "Upload");
            Assert.Equal(Path.Combine(upload, "TEST.UFF"), uff.CompiledUffFile);
            Assert.Equal(new[] { "CHAN03.DAT", "TEST.UFF" }, written.Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(Text("CHANNEL", 17).Concat(new byte[] { 1, 0, 0, 0, 0 }), File.ReadAllBytes(Path.Combine(upload, "CHAN03.DAT")));

            byte[] uffBytes = File.ReadAllBytes(uff.CompiledUffFile);
            // Chan1 is 33 bytes: a 17-byte name, a byte 1, an Int32 table size 11 (2-byte point
            // plus 9-byte Tag), then 7 and T1. System is 40: a 33-byte SiteName, four address
            // bytes, Timeout 30 as UInt16 and a Mode byte.
            byte[] chan1 = Text("CHANNEL", 17).Concat(new byte[] { 1, 11, 0, 0, 0, 7, 0 }).Concat(Text("T1", 9)).ToArray();
            byte[] system = Text("SITE", 33).Concat(new byte[] { 192, 168, 0, 1, 30, 0, 0 }).ToArray();
            // A 128-byte header, a 20-byte directory entry per embedded file, then the data: 128 +
            // 40 + 33 + 40 = 241.
            Assert.Equal(128 + 40 + chan1.Length + system.Length, uffBytes.Length);
            // Header at fixed offsets: UInt16 2 at 0, total length at 2, name at 6, 17 characters
            // without trailing NUL at 38, text 1 at 55, UInt16 1 at 61, machine name at 63, Int32
            // 2 at 79, tag at 83, CRC at 87, zeros from 89 to 127.
            Assert.Equal(2, BitConverter.ToUInt16(uffBytes, 0));
            Assert.Equal(uffBytes.Length, BitConverter.ToInt32(uffBytes, 2));
            Assert.Equal(Text("Plant", 32), uffBytes.Skip(6).Take(32));
            Assert.Equal(17, Encoding.ASCII.GetString(uffBytes, 38, 17).TrimEnd('\0').Length);
            Assert.Equal(Text("1", 6), uffBytes.Skip(55).Take(6));
            Assert.Equal(1, BitConverter.ToUInt16(uffBytes, 61));
            Assert.Equal(Text(Environment.MachineName, 16), uffBytes.Skip(63).Take(16));
            Assert.Equal(2, BitConverter.ToInt32(uffBytes, 79));
            Assert.Equal(tag, Encoding.ASCII.GetString(uffBytes, 83, 4));
            Assert.All(uffBytes.Skip(89).Take(39), b => Assert.Equal(0, b));

            // Each entry is a 12-byte name, an Int32 length and an Int32 offset; data starts at
            // 168, the second at 168 + 33 = 201.
            Assert.Equal(Text("CHAN01.DAT", 12), uffBytes.Skip(128).Take(12));
            Assert.Equal(new[] { chan1.Length, 168 }, new[] { BitConverter.ToInt32(uffBytes, 140), BitConverter.ToInt32(uffBytes, 144) });
            Assert.Equal(Text("SYSTEM.DAT", 12), uffBytes.Skip(148).Take(12));
            Assert.Equal(new[] { system.Length, 168 + chan1.Length }, new[] { BitConverter.ToInt32(uffBytes, 160), BitConverter.ToInt32(uffBytes, 164) });
            Assert.Equal(chan1.Concat(system), uffBytes.Skip(168));

            // The CRC covers the whole file with tag and CRC bytes zeroed, so they stay out of
            // their own checksum.
            ushort crc = BitConverter.ToUInt16(uffBytes, 87);
            Array.Clear(uffBytes, 83, 6);
            Assert.Equal(new Crc16Ccitt(InitialCrcValue.Zeros).ComputeChecksum(uffBytes), crc);
        }

        [Fact]
        public void CompileForHcpWritesConfigDownloadAndUffFolders()
        {
            AceTemplate template = EvvoNiaTemplateTests.LoadDefault();
            string folder = TestEnvironment.NewFolder();
            string cfgFolder = Path.Combine(folder, "Configs", "Plant.CFG");
            // The stale file must be gone afterwards, so an HCP compile replaces the DOWNLOAD
            // contents.
            Directory.CreateDirectory(Path.Combine(cfgFolder, "DOWNLOAD"));
            File.WriteAllText(Path.Combine(cfgFolder, "DOWNLOAD", "STALE.DAT"), "old");

            AceUff uff = Build(template).Compile(template);
            List<string> written = uff.Compile(folder, "TEST.UFF", "Plant", true, false);

            // With the HCP flag, output goes under Configs/Plant.CFG: an INI naming the
            // configuration, DOWNLOAD with every node's file, and UFF with the UFF and external
            // files, which are the returned paths.
            Assert.Equal("Plant", new IniParser(Path.Combine(cfgFolder, "Plant.CFG")).GetSetting("Configuration", "Name"));
            Assert.Equal(new[] { "CHAN01.DAT", "CHAN03.DAT", "SYSTEM.DAT" }, Directory.GetFiles(Path.Combine(cfgFolder, "DOWNLOAD")).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(new[] { "CHAN03.DAT", "TEST.UFF" }, Directory.GetFiles(Path.Combine(cfgFolder, "UFF")).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(Path.Combine(cfgFolder, "UFF", "TEST.UFF"), uff.CompiledUffFile);
            Assert.All(written, p => Assert.Equal(Path.Combine(cfgFolder, "UFF"), Path.GetDirectoryName(p)));
        }

        [Fact]
        public void DuplicateCompiledNameThrows()
        {
            AceTemplate template = EvvoNiaTemplateTests.LoadDefault();
            AceConfiguration configuration = Build(template);
            // system.dat collides with SYSTEM.DAT ignoring case, and the message must name it.
            configuration.FindNode("Chan3").DownloadFilename = "system.dat";

            Exception error = Assert.Throws<Exception>(() => configuration.Compile(template));
            Assert.Contains("system.dat", error.Message);
        }

        [Fact]
        public void DisabledNodeCompilesNeitherItselfNorItsChildren()
        {
            AceTemplate template = EvvoNiaTemplateTests.LoadDefault();
            AceConfiguration configuration = Build(template);
            configuration.AddNodeToFamilyTree(template.FindNodeOfType("Channel").CreateInstance("Sub", 5, "Chan3"));
            configuration.RefreshCompiledFilenames(template);
            configuration.FindNode("Chan3").Enabled = false;

            string folder = TestEnvironment.NewFolder();
            List<string> written = configuration.Compile(template).Compile(folder, "TEST.UFF", "Plant", true, false);

            // Neither Chan3's file nor its child Sub's appears anywhere.
            Assert.Equal(new[] { "TEST.UFF" }, written.Select(Path.GetFileName));
            Assert.Equal(new[] { "CHAN01.DAT", "SYSTEM.DAT" }, Directory.GetFiles(Path.Combine(folder, "Configs", "Plant.CFG", "DOWNLOAD")).Select(Path.GetFileName).OrderBy(n => n));
        }

        /// <summary>
        /// Little-endian: 40000 (0x9C40) is 40 9C. Out-of-range values (300 for UINT8) and bad
        /// addresses give zeros, COMMENT writes nothing, and a STRING is NUL-padded or cut to the
        /// width, which a definition's MaxChars overrides (4 bytes, not 2).
        /// </summary>
        [Theory]
        [InlineData("BOOL8", -1, -1, "1", "01")]
        [InlineData("UINT8", -1, -1, "300", "00")]
        [InlineData("SINT8", -1, -1, "-1", "FF")]
        [InlineData("SINT16", -1, -1, "-2", "FEFF")]
        [InlineData("UINT16", -1, -1, "40000", "409C")]
        [InlineData("SINT32", -1, -1, "-2", "FEFFFFFF")]
        [InlineData("UINT32", -1, -1, "4000000000", "00286BEE")]
        [InlineData("IPADDRESS", -1, -1, "10.1.2.3", "0A010203")]
        [InlineData("IPADDRESS", -1, -1, "bad", "00000000")]
        [InlineData("STRING", 6, -1, "ABC", "414243000000")]
        [InlineData("STRING", 2, -1, "ABC", "4142")]
        [InlineData("STRING", 2, 4, "ABC", "41424300")]
        [InlineData("STRING", -1, -1, "ABC", "414243")]
        [InlineData("COMMENT", -1, -1, "x", "")]
        public void FieldCompilesToItsBinaryForm(string type, int width, int definitionMaxChars, string value, string expected)
        {
            AceCfgObjectField field = new AceCfgObjectField("F", type, width) { Value = value };
            AceFieldDefinition definition = definitionMaxChars < 0 ? null : new AceFieldDefinition(type) { MaxChars = definitionMaxChars };

            Assert.Equal(Hex(expected), Compile(field, definition));
        }

        /// <summary>
        /// A TABLE starts with an Int32 byte count, then each row's cells in column order; COMMENT
        /// columns add no bytes, so 1,x,2 is 3 bytes. A UINT16LIST starts with a UInt16 4, the
        /// number of values that follow.
        /// </summary>
        [Theory]
        [InlineData("TABLE", "UINT16,STRING", "7,AB;8,CD", "0C000000" + "0700" + "41420000" + "0800" + "43440000")]
        [InlineData("TABLE", "UINT16", "", "00000000")]
        [InlineData("TABLE", "UINT16,COMMENT,UINT8", "1,x,2", "03000000" + "0100" + "02")]
        [InlineData("TABLE", "COMMENT,UINT8", "x,2;y,3", "02000000" + "02" + "03")]
        [InlineData("UINT16LIST", "UINT16,UINT16", "1,2;3,4", "0400" + "0100" + "0200" + "0300" + "0400")]
        public void TableCompilesItsHeaderThenRows(string type, string columnTypes, string rows, string expected)
        {
            AceCfgObjectField table = new AceCfgObjectField("T", type, -1);
            // Every column has width 4, so each STRING cell takes four bytes.
            table.TableColumns = columnTypes.Split(',').Select(t => new AceCfgObjectField("C", t, 4)).ToList();
            foreach (string row in rows.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] cells = row.Split(',');
                for (int i = 0; i < cells.Length; i++)
                {
                    table.TableColumns[i].Values.Add(cells[i]);
                }
            }

            Assert.Equal(Hex(expected), Compile(table, new AceFieldDefinition(type)));
        }

        private static byte[] Compile(AceCfgObjectField field, AceFieldDefinition definition)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                field.Compile(writer, definition);
                // Flushing before ToArray moves buffered writer output into the stream.
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
