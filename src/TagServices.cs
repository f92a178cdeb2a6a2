/*
 * Reads tags and code blocks from an open TIA Portal project through the Openness API and returns
 * them as plain data objects. OpenProject must run first. Each read walks the devices at the
 * project root, then recursively those in device groups, and uses the PLC software of every device
 * item. Each tag table becomes one source with its tags. Each global DB is exported to a temporary
 * XML file, and its Member elements are parsed and given computed addresses. Code blocks are
 * grouped per device and block type, and each keeps its live block so that chosen ones can later
 * be exported to XML.
 */
using Siemens.Engineering;
using Siemens.Engineering.HW;
using Siemens.Engineering.HW.Features;
using Siemens.Engineering.SW;
using Siemens.Engineering.SW.Blocks;
using Siemens.Engineering.SW.Tags;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace SiemensTagOku
{
    // ----- Veri Modelleri -----
    internal class TagSourceInfo
    {
        public string DeviceName { get; set; }
        public string SourceName { get; set; }   // TagTable adı veya "<name> (DB<number>)"
        public string Category { get; set; }     // "TagTable", "DB"
        public int TagCount => Tags?.Count ?? 0;
        /// <summary>
        /// One source per tag table or global DB. An empty list means the table has no tags, or the
        /// DB export or parse failed.
        /// </summary>
        public List<TagInfo> Tags { get; set; } = new List<TagInfo>();
    }

    /// <summary>
    /// One tag row. For DB members, TableName holds the DB source name, Comment is "Retain" or
    /// empty, and LogicalAddress is computed rather than read.
    /// </summary>
    internal class TagInfo
    {
        public string DeviceName { get; set; }
        public string TableName { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string DataType { get; set; }
        public string LogicalAddress { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>
    /// BlockRef is the live Openness object that ExportBlocksToXml exports. The other fields are
    /// values read once by CollectCodeBlocks.
    /// </summary>
    internal class BlockInfo
    {
        public string DeviceName { get; set; }
        public string Name { get; set; }
        public int Number { get; set; }
        public string BlockType { get; set; } // OB, FB, FC
        public string ProgrammingLanguage { get; set; }
        public string Title { get; set; }
        public string Comment { get; set; }
        public PlcBlock BlockRef { get; set; }
    }

    /// <summary>
    /// CollectCodeBlocks creates one group per device name and block type, and GroupName is built
    /// from the type.
    /// </summary>
    internal class BlockGroupInfo
    {
        public string DeviceName { get; set; }
        public string GroupName { get; set; } // "OB Blokları", "FB Blokları", "FC Blokları"
        public string BlockType { get; set; } // "OB", "FB", "FC"
        public int BlockCount => Blocks?.Count ?? 0;
        public List<BlockInfo> Blocks { get; set; } = new List<BlockInfo>();
    }

    // ----- TiaPortal İşlemleri -----
    internal class TagServices
    {
        private readonly TiaPortal portal;
        /// <summary>
        /// Null until OpenProject succeeds and again after CloseProject. Both Read methods
        /// dereference it, so calling one with no open project throws NullReferenceException.
        /// </summary>
        private Project project;

        public TagServices(TiaPortal portal)
        {
            this.portal = portal;
        }

        public void OpenProject(string projectPath)
        {
            // Closes any project already held, so the instance holds at most one at a time.
            CloseProject();
            // If opening throws, the exception reaches the caller, and no project is held.
            project = portal.Projects.Open(new FileInfo(projectPath));
        }

        public void CloseProject()
        {
            // Close errors are swallowed and the field is cleared anyway, so this can run
            // repeatedly or with nothing open.
            try { project?.Close(); } catch { }
            project = null;
        }

        // ----- Tag Okuma -----

        /// <summary>
        /// Tüm cihazlardaki TagTable'ları ve DB'leri okur.
        /// DB'ler için: export edilen XML'den üyeleri okur ve offset'leri hesaplar,
        /// export başarısız olursa DB boş tag listesiyle eklenir.
        /// </summary>
        public List<TagSourceInfo> ReadAllTagSources()
        {
            List<TagSourceInfo> sources = new List<TagSourceInfo>();

            // Root devices come first and grouped devices are added afterwards, and for each PLC
            // the tag tables come before the DBs.
            foreach (Device device in project.Devices)
            {
                string deviceName = device.Name;

                foreach (DeviceItem item in device.DeviceItems)
                {
                    // An exception partway through a device item is swallowed. Sources already
                    // added for that item stay in the list, and the walk goes on with the next
                    // item.
                    try
                    {
                        SoftwareContainer sc = item.GetService<SoftwareContainer>();
                        PlcSoftware plc = sc?.Software as PlcSoftware;
                        // Items with no software container, or with software that is not
                        // PlcSoftware, are skipped.
                        if (plc == null) continue;

                        ReadTagTables(plc, sources, deviceName);
                        ReadDataBlocks(plc, sources, deviceName);
                    }
                    catch { }
                }
            }

            foreach (DeviceUserGroup rootGroup in project.DeviceGroups)
            {
                CollectFromGroup(rootGroup, sources);
            }

            return sources;
        }

        /// <summary>
        /// Subgroups are handled before the group's own devices, so the devices of the deepest
        /// groups are listed first.
        /// </summary>
        private void CollectFromGroup(DeviceUserGroup group, List<TagSourceInfo> sources)
        {
            foreach (DeviceUserGroup subGroup in group.Groups)
                CollectFromGroup(subGroup, sources);

            foreach (Device device in group.Devices)
            {
                string deviceName = device.Name;

                foreach (DeviceItem item in device.DeviceItems)
                {
                    try
                    {
                        SoftwareContainer sc = item.GetService<SoftwareContainer>();
                        PlcSoftware plc = sc?.Software as PlcSoftware;
                        if (plc == null) continue;

                        ReadTagTables(plc, sources, deviceName);
                        ReadDataBlocks(plc, sources, deviceName);
                    }
                    catch { }
                }
            }
        }

        private void ReadTagTables(PlcSoftware plc, List<TagSourceInfo> sources, string deviceName)
        {
            // Reads the tables held directly by the root tag table group and adds one source per
            // table, in their order.
            foreach (PlcTagTable table in plc.TagTableGroup.TagTables)
            {
                List<TagInfo> tags = new List<TagInfo>();
                foreach (PlcTag tag in table.Tags)
                {
                    // DataType and LogicalAddress fall back to empty text if reading them throws.
                    // The comment is the first non-empty language text.
                    tags.Add(new TagInfo
                    {
                        DeviceName = deviceName,
                        TableName = table.Name,
                        Category = "TagTable",
                        Name = tag.Name,
                        DataType = SafeGet(() => tag.DataTypeName, ""),
                        LogicalAddress = SafeGet(() => tag.LogicalAddress, ""),
                        Comment = GetCommentText(tag.Comment)
                    });
                }
                sources.Add(new TagSourceInfo
                {
                    DeviceName = deviceName,
                    SourceName = table.Name,
                    Category = "TagTable",
                    Tags = tags
                });
            }
        }

        private void ReadDataBlocks(PlcSoftware plc, List<TagSourceInfo> sources, string deviceName)
        {
            // The same fixed folder is used on every call. It is created here and deleted with its
            // contents in finally, so no export files remain between devices.
            string tempFolder = Path.Combine(Path.GetTempPath(), "SiemensTagOku_Export");
            Directory.CreateDirectory(tempFolder);

            try
            {
                // Walks blocks in all subfolders but keeps only global DBs, so instance and array
                // DBs never become sources.
                foreach (PlcBlock block in GetAllBlocks(plc.BlockGroup))
                {
                    GlobalDB globalDb = block as GlobalDB;
                    if (globalDb == null) continue;

                    int dbNumber = globalDb.Number;
                    List<TagInfo> dbTags = new List<TagInfo>();

                    // DB'yi XML olarak export et ve üyelerini oku
                    try
                    {
                        // One file per DB number, for example DB7.xml. A leftover file of that
                        // name is deleted first, and File.Delete does not throw when the file is
                        // missing.
                        string xmlPath = Path.Combine(tempFolder, $"DB{dbNumber}.xml");
                        File.Delete(xmlPath);
                        globalDb.Export(new FileInfo(xmlPath), ExportOptions.None);
                        dbTags = ParseExportedDbXml(xmlPath, deviceName, globalDb.Name, dbNumber);
                    }
                    catch
                    {
                    }

                    // The DB is added whether or not the export and parse succeeded. A failure
                    // leaves dbTags as the empty list created above.
                    sources.Add(new TagSourceInfo
                    {
                        DeviceName = deviceName,
                        SourceName = $"{globalDb.Name} (DB{dbNumber})",
                        Category = "DB",
                        Tags = dbTags
                    });
                }
            }
            finally
            {
                // Deletion errors are swallowed, so they cannot replace an exception coming from
                // the loop.
                try { Directory.Delete(tempFolder, true); } catch { }
            }
        }

        /// <summary>
        /// Export edilmiş DB XML'ini okur. Offset'ler veri tipi boyutlarından hesaplanır.
        /// LogicalAddress şu formatta gösterilir:
        ///   Standard layout  → DB1.DBX&lt;offset&gt; (Bool: DB1.DBX&lt;offset&gt;.&lt;bit&gt;)
        ///   Optimized layout → DB1.%DB&lt;Int>"VarName"
        /// </summary>
        private List<TagInfo> ParseExportedDbXml(string xmlPath, string deviceName, string dbName, int dbNumber)
        {
            List<TagInfo> tags = new List<TagInfo>();
            XmlDocument doc = new XmlDocument();
            // A load error propagates to ReadDataBlocks, which then lists the DB with no tags.
            doc.Load(xmlPath);

            // local-name() matches Member elements in any namespace and at any depth. Members
            // nested in structs therefore come back flat, in document order, and each one goes
            // through the offset calculation.
            XmlNodeList members = doc.SelectNodes("//*[local-name()='Member']");
            if (members == null) return tags;

            // The path has no namespace prefix, so it finds only a MemoryLayout element outside
            // any namespace. When none is found, the layout counts as Standard.
            string memoryLayout = doc.SelectSingleNode("//MemoryLayout")?.InnerText ?? "Standard";

            // Running byte position, plus the bit of the last Bool placed, shared with
            // CalculateOffset by ref. A bit value of -1 means the previous member was not a Bool.
            int currentOffset = 0;
            int bitOffset = -1;
            foreach (XmlNode memberNode in members)
            {
                string memberName = memberNode.Attributes?["Name"]?.Value ?? "";
                string dataType   = memberNode.Attributes?["Datatype"]?.Value ?? "";
                // Comment carries only this flag: "Retain" when Remanence says so, otherwise
                // empty.
                bool   isRetain   = memberNode.Attributes?["Remanence"]?.Value == "Retain";

                // Standard example: members Bool, Bool, Int in DB5 get DB5.DBX0.0, DB5.DBX0.1 and
                // DB5.DBX2, because the Int is aligned from byte 1 up to byte 2.
                int elementOffset = CalculateOffset(ref currentOffset, ref bitOffset, dataType, memoryLayout);

                // Optimized blocks get an address built from the type and member name, and the
                // computed offset is not used.
                string logicalAddress = memoryLayout == "Optimized"
                    ? $"DB{dbNumber}.%DB<{dataType}>\"{memberName}\""
                    : $"DB{dbNumber}.DBX{elementOffset}" + (bitOffset >= 0 ? $".{bitOffset}" : "");

                tags.Add(new TagInfo
                {
                    DeviceName      = deviceName,
                    TableName       = $"{dbName} (DB{dbNumber})",
                    Category        = "DB",
                    Name            = memberName,
                    DataType        = dataType,
                    LogicalAddress  = logicalAddress,
                    Comment         = isRetain ? "Retain" : ""
                });
            }

            return tags;
        }

        /// <summary>
        /// Standard layout offset hesabı için veri tipi boyutları (byte).
        /// </summary>
        private static readonly Dictionary<string, int> TypeSizes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            {"Bool", 1}, {"Byte", 1}, {"SInt", 1}, {"USInt", 1},
            {"Word", 2}, {"Int", 2}, {"UInt", 2},
            {"DWord", 4}, {"DInt", 4}, {"UDInt", 4}, {"Real", 4}, {"Time", 4},
            {"LWord", 8}, {"LInt", 8}, {"ULInt", 8}, {"LReal", 8},
            {"String", 256}, {"Char", 1},
            {"IEC_TIMER", 16}, {"IEC_TCONTROLLER", 20}, {"IEC_SF_B", 4},
            {"IEC_HR_TIME", 4}, {"IEC_LTIME", 8},
            {"Struct", 0} // Üyeleri kendi boyutlarıyla ayrıca sayılır
        };

        /// <summary>
        /// The offset is rounded up to the alignment and then advanced by the size. Sizes of 4 and
        /// over align to 4, size 2 aligns to 2, and everything else aligns to 1. Example: currentOffset
        /// 3 with a DWord gives alignment 4, so it returns 4 and currentOffset becomes 8.
        /// A Bool takes one bit: bitOffset is the bit of the Bool just placed (-1 after any other
        /// type), and the next Bool takes the following bit of the same byte while it has room.
        /// </summary>
        private static int CalculateOffset(ref int currentOffset, ref int bitOffset, string dataType, string memoryLayout)
        {
            // For Optimized, returns 0 and leaves both counters untouched.
            if (memoryLayout == "Optimized") return 0;

            bool isBool = string.Equals(dataType, "Bool", StringComparison.OrdinalIgnoreCase);
            // Example: a Bool placed at byte 1 bit 0 leaves currentOffset at 2. The next Bool gets
            // bit 1 and returns 1. After bit 7, the next Bool falls through and starts a new byte.
            if (isBool && bitOffset >= 0 && bitOffset < 7)
            {
                bitOffset++;
                return currentOffset - 1;
            }
            // A Bool that starts a new byte gets bit 0. Any other type resets the bit to -1, so
            // its address has no bit suffix.
            bitOffset = isBool ? 0 : -1;

            int size;
            // A type name not in TypeSizes counts as 2 bytes with 2-byte alignment. Struct has
            // size 0 and alignment 1, so its members start at the current offset.
            if (!TypeSizes.TryGetValue(dataType, out size))
                size = 2; // Bilinmeyen tipler için word varsayımı

            int alignment = size >= 4 ? 4 : (size == 2 ? 2 : 1);
            if (currentOffset % alignment != 0)
                currentOffset += alignment - (currentOffset % alignment);

            int result = currentOffset;
            currentOffset += size;
            return result;
        }
        /// <summary>
        /// Returns the first item with non-empty text, in Items order. A null input, no text, or an
        /// exception while reading all give empty text.
        /// </summary>
        private static string GetCommentText(MultilingualText mlText)
        {
            if (mlText == null) return "";
            try
            {
                foreach (MultilingualTextItem item in mlText.Items)
                {
                    if (!string.IsNullOrEmpty(item.Text))
                        return item.Text;
                }
            }
            catch { }
            return "";
        }

        // ----- Blok Okuma (OB/FB/FC) -----

        public List<BlockGroupInfo> ReadAllCodeBlocks()
        {
            List<BlockGroupInfo> groups = new List<BlockGroupInfo>();

            // Same order as ReadAllTagSources: root devices first, then grouped devices, deepest
            // groups first.
            foreach (Device device in project.Devices)
            {
                CollectCodeBlocks(device, groups);
            }

            foreach (DeviceUserGroup rootGroup in project.DeviceGroups)
            {
                CollectCodeBlocksFromGroup(rootGroup, groups);
            }

            return groups;
        }

        private void CollectCodeBlocks(Device device, List<BlockGroupInfo> groups)
        {
            string deviceName = device.Name;

            foreach (DeviceItem item in device.DeviceItems)
            {
                // An exception ends the block loop for this device item. Blocks already added
                // stay, and the next item is tried.
                try
                {
                    SoftwareContainer sc = item.GetService<SoftwareContainer>();
                    PlcSoftware plc = sc?.Software as PlcSoftware;
                    if (plc == null) continue;

                    foreach (PlcBlock block in GetAllBlocks(plc.BlockGroup))
                    {
                        string blockType = GetBlockType(block);
                        if (blockType == null) continue;

                        // Linear search on device name and type, so two devices with the same name
                        // share groups. Groups appear in the order their first block is met.
                        BlockGroupInfo group = groups.FirstOrDefault(g =>
                            g.DeviceName == deviceName && g.BlockType == blockType);
                        if (group == null)
                        {
                            group = new BlockGroupInfo
                            {
                                DeviceName = deviceName,
                                GroupName = $"{blockType} Blokları",
                                BlockType = blockType
                            };
                            groups.Add(group);
                        }

                        // Number falls back to 0 if reading it throws. Title, language and comment
                        // are read through reflection and fall back to empty text.
                        group.Blocks.Add(new BlockInfo
                        {
                            DeviceName = deviceName,
                            Name = block.Name,
                            Number = SafeGet(() => block.Number, 0),
                            BlockType = blockType,
                            ProgrammingLanguage = GetProgrammingLanguage(block),
                            Title = GetBlockStringAttribute(block, "Title"),
                            Comment = GetBlockComment(block),
                            BlockRef = block
                        });
                    }
                }
                catch { }
            }
        }

        private void CollectCodeBlocksFromGroup(DeviceUserGroup group, List<BlockGroupInfo> groups)
        {
            foreach (DeviceUserGroup subGroup in group.Groups)
                CollectCodeBlocksFromGroup(subGroup, groups);

            foreach (Device device in group.Devices)
            {
                CollectCodeBlocks(device, groups);
            }
        }

        /// <summary>
        /// Data blocks, and any block that is not an OB, FB or FC, return null, and the caller
        /// skips them.
        /// </summary>
        private static string GetBlockType(PlcBlock block)
        {
            if (block is GlobalDB || block is InstanceDB || block is ArrayDB) return null;
            if (block is OB) return "OB";
            if (block is FB) return "FB";
            if (block is FC) return "FC";
            return null;
        }

        /// <summary>
        /// Looks up a public property of that name on the block's runtime type and returns its
        /// ToString. A missing property, a null value or any exception gives empty text.
        /// </summary>
        private static string GetBlockStringAttribute(PlcBlock block, string attributeName)
        {
            try
            {
                var prop = block.GetType().GetProperty(attributeName);
                if (prop != null)
                {
                    object val = prop.GetValue(block);
                    if (val != null) return val.ToString();
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Same reflection lookup for Comment. A MultilingualText value goes through
        /// GetCommentText; any other non-null value goes through ToString.
        /// </summary>
        private static string GetBlockComment(PlcBlock block)
        {
            try
            {
                var prop = block.GetType().GetProperty("Comment");
                if (prop != null)
                {
                    object val = prop.GetValue(block);
                    if (val is MultilingualText mt) return GetCommentText(mt);
                    if (val != null) return val.ToString();
                }
            }
            catch { }
            return "";
        }

        private static string GetProgrammingLanguage(PlcBlock block)
        {
            return GetBlockStringAttribute(block, "ProgrammingLanguage");
        }

        /// <summary>
        /// Seçilen blokları klasöre XML olarak toplu export eder.
        /// </summary>
        public void ExportBlocksToXml(IEnumerable<BlockInfo> blocksToExport, string folder)
        {
            foreach (BlockInfo blockInfo in blocksToExport)
            {
                // Entries without a live block reference are skipped without error.
                if (blockInfo.BlockRef == null) continue;

                // Example: FB 12 named "Motor/Ctrl" on PLC_1 becomes "PLC_1_FB12_Motor_Ctrl.xml". A
                // file left from an earlier export is replaced. An export error here stops the
                // loop, and the files written before it remain.
                string safeFileName = $"{SanitizeFileName(blockInfo.DeviceName)}_{blockInfo.BlockType}{blockInfo.Number}_{SanitizeFileName(blockInfo.Name)}.xml";
                string fullPath = Path.Combine(folder, safeFileName);
                File.Delete(fullPath);
                blockInfo.BlockRef.Export(new FileInfo(fullPath), ExportOptions.None);
            }
        }

        /// <summary>
        /// Each character that Path.GetInvalidFileNameChars reports becomes '_'. The name must not
        /// be null.
        /// </summary>
        private static string SanitizeFileName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return name;
        }

        // ----- Yardımcılar -----

        /// <summary>
        /// The group's own blocks, then those of its block folders, folder by folder and in depth.
        /// </summary>
        private static IEnumerable<PlcBlock> GetAllBlocks(PlcBlockGroup group)
        {
            // The sequence is lazy, so Openness is queried only as the caller enumerates, and
            // exceptions surface inside the caller's loop and its try blocks.
            foreach (PlcBlock block in group.Blocks)
                yield return block;
            foreach (PlcBlockUserGroup subGroup in group.Groups)
                foreach (PlcBlock block in GetAllBlocks(subGroup))
                    yield return block;
        }

        /// <summary>
        /// Any exception from the getter yields the default value. It is used where reading a
        /// property may throw.
        /// </summary>
        private T SafeGet<T>(Func<T> func, T defaultValue)
        {
            try { return func(); }
            catch { return defaultValue; }
        }

        // ----- Temizlik -----
        public void Dispose()
        {
            // Close errors are swallowed. TiaPortalHost calls this when its worker thread stops.
            try { project?.Close(); } catch { }
        }
    }
}
