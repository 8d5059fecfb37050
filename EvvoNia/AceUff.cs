/*
 * Packs a configuration's named data blobs into one UFF library file and writes it, together with
 * any blobs marked external, to a compile folder. AddUffFile collects the blobs in a list sorted
 * by upper-case name, and Compile reads that list, so every blob must be added before Compile is
 * called. The UFF image is a 128-byte header, then a 20-byte table entry per internal blob, then
 * those blobs' bytes in the same sorted order, and a CRC-16 of the image is patched into the
 * header last. WriteFile records each path it writes, and Compile returns that list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvvoNia
{
    public class AceUff
    {
        private int configurationVersion;
        private int templateVersionNumber;
        /// <summary>
        /// Keyed by the upper-cased name, so names that differ only in case collide. Enumeration
        /// order, which sets the table and data order in the UFF, follows the sorted keys rather
        /// than the order of insertion.
        /// </summary>
        private SortedList<string, AceUffFile> files = new SortedList<string, AceUffFile>();
        private List<string> compiledFiles = new List<string>();

        public AceUff(string configurationName, int configurationVersion, int templateVersionNumber)
        {
            ConfigurationName = configurationName;
            this.configurationVersion = configurationVersion;
            this.templateVersionNumber = templateVersionNumber;
        }

        public void AddUffFile(bool isExternal, string name, byte[] data)
        {
            AceUffFile u = new AceUffFile();

            u.IsExternal = isExternal;
            u.Name = name;
            u.Data = data;
            // The check uses the upper-cased key, so "cfg.dat" and "CFG.DAT" are rejected as
            // duplicates, while the stored Name keeps its original case for file names and the
            // table.
            if(files.ContainsKey(name.ToUpper()))
            {
                throw new Exception(string.Format("UFF compile failed. The configuration has two or more objects with the same compiled name [{0}]", name));
            }
            files.Add(name.ToUpper(), u);
        }

        public string ConfigurationName { get; set; }

        public List<string> CompiledFiles
        {
            get { return compiledFiles; }
        }

        public string CompiledUffFile { get; private set; }

        /// <summary>
        /// Removes only files directly in path; subfolders and their contents stay.
        /// </summary>
        private void DeleteAllFilesInFolder(string path)
        {
            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Returns the full paths written after compiledFiles is cleared: the external blobs and
        /// the UFF itself. With compileForHCP the output goes under
        /// baseCompileFolder/Configs/configName.CFG. Otherwise it goes into
        /// baseCompileFolder/Upload, which is created if needed but not emptied, so files from
        /// earlier compiles remain.
        /// </summary>
        public List<string> Compile(string baseCompileFolder, string uffFileName, string configName, bool compileForHCP, bool falcon)
        {
            string outputPath = baseCompileFolder;

            if(compileForHCP)
            {
                outputPath = Path.Combine(baseCompileFolder, "Configs");
                if (!Directory.Exists(outputPath))
                {
                    Directory.CreateDirectory(outputPath);
                }

                outputPath = Path.Combine(outputPath, configName + ".CFG");
                if (!Directory.Exists(outputPath))
                {
                    Directory.CreateDirectory(outputPath);
                }

                //write a config.cfg file
                string configCFG = "[Configuration]" + Environment.NewLine + "Name=" + configName;
                // The text file sits inside the folder of the same name: configName "Main" gives
                // Configs/Main.CFG/Main.CFG, holding a Configuration section with Name=Main.
                File.WriteAllText(Path.Combine(outputPath, configName + ".CFG"), configCFG);

                //first blow away anything in the existing download folder
                outputPath = Path.Combine(outputPath, "DOWNLOAD");
                if (!Directory.Exists(outputPath))
                {
                    Directory.CreateDirectory(outputPath);
                }
                DeleteAllFilesInFolder(outputPath);
                    
                //write out all the files
                foreach (KeyValuePair<string, AceUffFile> item in files)
                {
                    // Both internal and external blobs are copied here as separate files, whereas
                    // the UFF folder later receives only the external ones loose.
                    AceUffFile file = item.Value;
                    if (file != null)
                    {
                        WriteFile(outputPath, file.Name, file.Data);
                    }
                }
                //assuming everything is ok now, set our default path to the folder we're doing all this work in:
                Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\VB and VBA Program Settings\\Ixteto Product Configurator\\APC", "Path", baseCompileFolder, Microsoft.Win32.RegistryValueKind.String);
            }

            // Clearing here drops the DOWNLOAD paths WriteFile just recorded, so the returned list
            // covers only the UFF or Upload folder.
            compiledFiles.Clear();
            if (compileForHCP)
            {
                outputPath = Path.Combine(baseCompileFolder, "Configs");
                if (!Directory.Exists(outputPath))
                {
                    Directory.CreateDirectory(outputPath);
                }
                outputPath = Path.Combine(outputPath, configName + ".CFG");
                if (!Directory.Exists(outputPath))
                {
                    Directory.CreateDirectory(outputPath);
                }
                outputPath = Path.Combine(outputPath, "UFF");
                if (!Directory.Exists(outputPath))
                {
                    Directory.CreateDirectory(outputPath);
                }
                // Emptied of files on each compile so the folder holds only this compile's output.
                DeleteAllFilesInFolder(outputPath);
            }
            else
            {
                outputPath = Path.Combine(baseCompileFolder, "Upload");
                if (!Directory.Exists(outputPath))
                {
                    Directory.CreateDirectory(outputPath);
                }
            }

            // Only internal blobs get a table entry, so external ones are left out of the count
            // that sizes the header.
            int fileCount = 0;
            foreach (KeyValuePair<string, AceUffFile> item in files)
            {
                AceUffFile file = item.Value;
                if (file != null)
                {
                    if (!file.IsExternal)
                    {
                        fileCount++;
                    }
                }
            }

            //build the file headers
            int headerSize = 128 + (12 + 4 + 4) * (fileCount);
            // Offsets are measured from the start of the UFF file. With two internal blobs of 100
            // and 50 bytes the header is 128 + 2 × 20 = 168 bytes, their offsets are 168 and 268,
            // and the image is 318 bytes long.
            int fileDataOffset = headerSize;

            MemoryStream tableStream = new MemoryStream();
            BinaryWriter tableWriter = new BinaryWriter(tableStream);

            using (MemoryStream dataStream = new MemoryStream())
            {
                foreach (KeyValuePair<string, AceUffFile> item in files)
                {
                    AceUffFile file = item.Value;
                    if (file != null)
                    {
                        if (file.IsExternal)
                        {
                            WriteFile(outputPath, file.Name, file.Data);
                        }
                        else
                        {
                            // Each table entry is 20 bytes: the name as 12 ASCII bytes, truncated
                            // or NUL-padded, then the data length and the absolute offset, which
                            // BinaryWriter writes as little-endian 32-bit integers.
                            tableWriter.Write(StringToByteArray(file.Name, 12));
                            tableWriter.Write(file.Data.Length);
                            tableWriter.Write(fileDataOffset);

                            dataStream.Write(file.Data, 0, file.Data.Length);
                            fileDataOffset += file.Data.Length;
                        }
                    }
                }

                MemoryStream outputStream = new MemoryStream();
                BinaryWriter outWriter = new BinaryWriter(outputStream);
                byte[] tableData = tableStream.ToArray();
                byte[] fileData = dataStream.ToArray();

                ushort fileType = 2; //FILE_TYPE_LBRY=2
                outWriter.Write(fileType);

                // Equals headerSize plus the data length, because tableData holds exactly 20 bytes
                // per counted blob.
                int totalLength = 128 + tableData.Length + fileData.Length;
                outWriter.Write(totalLength);

                outWriter.Write(StringToByteArray(ConfigurationName, 32));

                DateTime now = System.DateTime.Now;
                // In a custom format the '/' and ':' become the current culture's separators;
                // StringToByteArray fixes the field at 17 bytes either way.
                string nowDate = now.ToString("yy/MM/dd HH:mm:ss");
                outWriter.Write(StringToByteArray(nowDate, 17));

                outWriter.Write(StringToByteArray(templateVersionNumber.ToString(), 6));

                // Keeps only the low 16 bits of configurationVersion, so 65537 is written as 1.
                ushort sysVersion = (ushort)configurationVersion;

                outWriter.Write(sysVersion);

                string computerName = System.Environment.MachineName;
                // Machine names longer than 16 characters are cut to 16.
                outWriter.Write(StringToByteArray(computerName, 16));

                outWriter.Write(fileCount);

                // Pads the fixed header to 128 bytes: the fields so far take 2 + 4 + 32 + 17 + 6 +
                // 2 + 16 + 4 = 83 bytes, and these 45 zero bytes make up the rest.
                outWriter.Write(StringToByteArray(string.Empty, 45));

                outWriter.Write(tableData);
                outWriter.Write(fileData);

                // The checksum covers the whole image while bytes 83 to 88 are still zero, so
                // anything verifying it must zero those six bytes before recomputing.
                ushort crc = new Crc16Ccitt(InitialCrcValue.Zeros).ComputeChecksum(outputStream.ToArray());

                // Offset 83 is the start of the 45-byte pad. The four-byte tag and the two CRC
                // bytes overwrite its first six bytes after the checksum has been taken.
                outWriter.Seek(83, SeekOrigin.Begin);
                if (falcon)
                {
                    outWriter.Write(StringToByteArray("flcn", 4));
                }
                else
                {
                    outWriter.Write(StringToByteArray("drct", 4));
                }
                // BitConverter uses the machine's byte order, which is little-endian on typical
                // Windows hardware, whereas Crc16Ccitt.ComputeChecksumBytes puts the high byte
                // first.
                outWriter.Write(BitConverter.GetBytes(crc));

                //create the UFF
                CompiledUffFile = WriteFile(outputPath, uffFileName, outputStream.ToArray());
            }
            return compiledFiles;
        }

        /// <summary>
        /// Overwrites any existing file of that name and records its full path in compiledFiles,
        /// the list Compile returns.
        /// </summary>
        private string WriteFile(string path, string fileName, byte[] data)
        {
            string fullPath = Path.Combine(path, fileName);
            File.WriteAllBytes(fullPath, data);
            compiledFiles.Add(fullPath);
            return fullPath;
        }

        /// <summary>
        /// Returns a field of fieldLength characters: longer text is cut and shorter text is padded
        /// with NUL characters, so "ABC" with a length of 6 gives A, B, C and three zero bytes.
        /// ASCII encoding turns non-ASCII characters into '?'.
        /// </summary>
        private byte[] StringToByteArray(string original, int fieldLength)
        {
            string shortened;
            if(original.Length > fieldLength)
            {
                shortened = original.Substring(0, fieldLength);
            }
            else if(original.Length < fieldLength)
            {
                shortened = original.PadRight(fieldLength, '\0');
            }
            else
            {
                shortened = original;
            }

            return Encoding.ASCII.GetBytes(shortened);
        }
    }
}
