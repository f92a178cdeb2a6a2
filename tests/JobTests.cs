/*
 * Runs the real window through Driver.Run on the sample project, with one test per job: opening,
 * reading tags and blocks, checking nodes, saving CSV and Excel, and exporting blocks. Open picks
 * the sample file through the file dialog and then clicks each named button in order, so later
 * steps work on the data just read. A dialog with no queued reply is closed, and each dialog's
 * caption is added to Dialogs for the assertions. File checks run after Driver.Run returns, when
 * the window is already closed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ClosedXML.Excel;
using Siemens.Engineering;
using Xunit;

namespace SiemensTagOku.Tests
{
    /// <summary>One test for each job of the window, on the sample project.</summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives the Guid as 32 hex digits with no dashes, and xUnit makes a new
        /// instance for each test, so each test writes into its own folder.
        /// </summary>
        readonly string temp = Path.Combine(Path.GetTempPath(), "SiemensTagOku_Tests_" + Guid.NewGuid().ToString("N"));

        public JobTests() => Directory.CreateDirectory(temp);

        /// <summary>
        /// The recursive delete also removes every file that a save or export wrote during the
        /// test.
        /// </summary>
        public void Dispose() => Directory.Delete(temp, true);

        static void Open(Driver d, params string[] buttons)
        {
            d.Click("btnSelectProject", Driver.File(Driver.Sample));
            foreach (string button in buttons) d.Click(button);
        }

        /// <summary>
        /// Trims each node text and folds runs of whitespace into one space, so "Analog  [Tablo]
        /// 2 etiket" compares as "Analog [Tablo] 2 etiket".
        /// </summary>
        static string[] Texts(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().Select(n => Regex.Replace(n.Text.Trim(), @"\s+", " ")).ToArray();

        [Fact]
        public void Start_ShowsWindowAndClosingEndsHostAndProject()
        {
            // Captured inside the body and checked only after Run returns, when the window is
            // closed and Main has ended.
            TiaPortalHost host = null;
            Driver.Run(d =>
            {
                Assert.Equal("Tia Portal Tags Export", d.Form.Text);
                Assert.Equal(Color.FromArgb(0, 110, 127).ToArgb(), d.Form.Icon.ToBitmap().GetPixel(0, 0).ToArgb());
                Assert.Equal("Hazır", d.Field<ToolStripStatusLabel>("lblStatus").Text);
                Open(d, "btnReadTags");
                host = d.Field<TiaPortalHost>("tiaHost");
            });

            // After closing, the host's worker thread has ended and its project has been closed,
            // so Devices throws through the stub's WhileOpen check.
            Assert.False(((Thread)Driver.Get(host, "workerThread")).IsAlive);
            var project = (Project)Driver.Get(Driver.Get(host, "services"), "project");
            Assert.Throws<ObjectDisposedException>(() => project.Devices);
        }

        [Fact]
        public void SelectProject_ShowsNameAndClearsEarlierData()
        {
            Driver.Run(d =>
            {
                Open(d, "btnReadTags", "btnReadBlocks");
                d.Click("btnSelectProject", Driver.File(Driver.Sample));

                // The entry joins the caption and the first combo box text with " | "; for the
                // file dialog, that combo box holds the filter.
                Assert.Equal("TIA Portal Projesi Seçin | TIA Portal Projesi (*.ap20;*.ap19;*.ap18;*.ap17)", d.Dialogs.Last());
                Assert.Equal("Proje: Sample.ap17", d.Field<Label>("lblProjectPath").Text);
                // A second open after both reads leaves the tree empty and blockGroups null.
                Assert.Empty(d.Tree.Nodes);
                Assert.Null(d.Field<object>("blockGroups"));
                Assert.True(d.Field<Button>("btnReadTags").Enabled);
            });
        }

        [Fact]
        public void ReadTags_ListsTablesAndDbsOfEveryPlcWithAddresses()
        {
            Driver.Run(d =>
            {
                Open(d, "btnReadTags");

                // 3 tables and 3 DBs make 6 sources, and 5+2+9+2+2+1 gives 21 tags.
                Assert.Equal("6 kaynak bulundu, toplam 21 etiket", d.Field<Label>("lblSummary").Text);
                Assert.Equal(new[]
                {
                    "Varsayılan Tag Tablosu [Tablo] 5 etiket", "Analog [Tablo] 2 etiket",
                    "Veri (DB1) [DB] 9 etiket", "Ayarlar (DB2) [DB] 2 etiket", "Hucre [Tablo] 2 etiket",
                    "Hucre_Veri (DB10) [DB] 1 etiket",
                }, Texts(d.Tree.Nodes));
                // Reads the TagInfo stored in the Tag of each child node of the source at that
                // tree index.
                TagInfo[] Tags(int source) => d.Tree.Nodes[source].Nodes.Cast<TreeNode>().Select(n => (TagInfo)n.Tag).ToArray();

                Assert.Equal(new[] { "%I0.0", "%I0.1", "%Q0.0", "%MW2", "%MW10" }, Tags(0).Select(t => t.LogicalAddress));
                Assert.Equal("Yeşil buton; NO", Tags(0)[0].Comment);
                // Bools share a byte bit by bit, and a struct takes no room beside its members.
                Assert.Equal(new[] { "DB1.DBX0.0", "DB1.DBX0.1", "DB1.DBX2", "DB1.DBX4", "DB1.DBX8", "DB1.DBX12", "DB1.DBX16", "DB1.DBX16.0", "DB1.DBX18" },
                    Tags(2).Select(t => t.LogicalAddress));
                Assert.Equal(new[] { "Hazir", "Ariza", "Adet", "Mod", "Durum", "Hiz", "Motor", "Calisiyor", "Devir" }, Tags(2).Select(t => t.Name));
                Assert.Equal("Retain", Tags(2)[2].Comment);
                // DB2's tags give a type and a quoted name after the DB number, not a byte offset.
                Assert.Equal(new[] { "DB2.%DB<Int>\"Limit\"", "DB2.%DB<Time>\"Sure\"" }, Tags(3).Select(t => t.LogicalAddress));
                // Index 4 is the Hucre table, whose tags carry PLC_2 as the device.
                Assert.Equal("PLC_2", Tags(4)[0].DeviceName);
            });
        }

        [Fact]
        public void ReadTags_WarnsWithoutProjectAndReportsAFileThatDoesNotOpen()
        {
            string broken = Path.Combine(temp, "Bozuk.ap17");
            File.WriteAllText(broken, "no project");
            Driver.Run(d =>
            {
                // Before a project is chosen, the handler is called directly; with no replies
                // queued, Driver closes both warnings, which are captioned "Uyarı".
                d.Handle("BtnReadTags_Click");
                d.Click("btnReadBlocks");
                Assert.Equal(new[] { "Uyarı", "Uyarı" }, d.Dialogs);

                d.Click("btnSelectProject", Driver.File(broken));
                // OK answers the error dialog that the unreadable file raises.
                d.Click("btnReadTags", Driver.Press("OK"));
                Assert.Equal("Hata", d.Dialogs.Last());
                Assert.StartsWith("Hata: ", d.Field<Label>("lblSummary").Text);
                // After the failed open, the label goes back to its text for no project.
                Assert.Equal("Proje: henüz seçilmedi", d.Field<Label>("lblProjectPath").Text);

                // The host outlives the failed open and reads the next project.
                Open(d, "btnReadTags");
                Assert.Equal("6 kaynak bulundu, toplam 21 etiket", d.Field<Label>("lblSummary").Text);
            });
        }

        [Fact]
        public void ReadBlocks_GroupsCodeBlocksPerDeviceAndReplacesOnlyBlockNodes()
        {
            Driver.Run(d =>
            {
                // Reading blocks twice still gives 5 groups, and the six tag sources stay first,
                // which is why the check skips 6 nodes.
                Open(d, "btnReadTags", "btnReadBlocks", "btnReadBlocks");

                // The groups are OB, FB and FC for PLC_1 and OB and FC for PLC_2, and 1+2+1+1+1
                // gives 6 blocks.
                Assert.Equal("5 grup, toplam 6 blok bulundu", d.Field<Label>("lblBlockSummary").Text);
                Assert.Equal(new[]
                {
                    "OB Blokları [OB] 1 blok", "FB Blokları [FB] 2 blok", "FC Blokları [FC] 1 blok",
                    "OB Blokları [OB] 1 blok", "FC Blokları [FC] 1 blok",
                }, Texts(d.Tree.Nodes).Skip(6));
                // FB2 sits in a block folder inside another folder.
                Assert.Equal("Bant", ((BlockInfo)d.Tree.Nodes[7].Nodes[1].Tag).Name);
                // Node 7 is PLC_1's FB group, and its first child is FB1 Motor.
                var motor = (BlockInfo)d.Tree.Nodes[7].Nodes[0].Tag;
                Assert.Equal(new object[] { "PLC_1", "Motor", 1, "SCL", "Motor kontrol", "Start/Stop; arıza" },
                    new object[] { motor.DeviceName, motor.Name, motor.Number, motor.ProgrammingLanguage, motor.Title, motor.Comment });
            });
        }

        [Fact]
        public void Selection_SyncsParentsAndChildrenAndDrivesTheSaveButtons()
        {
            Driver.Run(d =>
            {
                Open(d, "btnReadTags", "btnReadBlocks");
                TreeNode table = d.Tree.Nodes[0];
                Button save = d.Field<Button>("btnSaveCsv"), xml = d.Field<Button>("btnExportBlockXml"), info = d.Field<Button>("btnExportBlockData");

                table.Checked = true;
                Assert.All(table.Nodes.Cast<TreeNode>(), n => Assert.True(n.Checked));
                // Checking a table checks its five tags, and the save button shows the count of
                // checked tags.
                Assert.Equal("Kaydet (5)", save.Text);
                // Unchecking one child clears the parent, and checking it again restores it.
                table.Nodes[0].Checked = false;
                Assert.False(table.Checked);
                table.Nodes[0].Checked = true;
                Assert.True(table.Checked);

                d.Click("btnClearAll");
                table.Nodes[0].Checked = true;
                // After the clear, one tag is checked; inverting unchecks it and checks everything
                // else: 21 - 1 = 20 tags, and the block nodes as well, which enables both block
                // buttons.
                d.Click("btnInvert");
                Assert.Equal(new[] { false, true, true, true, true }, table.Nodes.Cast<TreeNode>().Select(n => n.Checked));
                Assert.False(table.Checked);
                Assert.True(d.Tree.Nodes[1].Checked);
                Assert.Equal("Kaydet (20)", save.Text);
                Assert.True(xml.Enabled && info.Enabled);

                d.Click("btnClearAll");
                // With nothing checked, the count disappears from the text and all three buttons
                // are disabled.
                Assert.Equal("Kaydet", save.Text);
                Assert.False(save.Enabled || xml.Enabled || info.Enabled);
                d.Click("btnSelectAll");
                Assert.All(d.Tree.Nodes.Cast<TreeNode>(), n => Assert.True(n.Checked));
                // Select all checks the block nodes too, but the count stays 21, so only tags are
                // counted.
                Assert.Equal("Kaydet (21)", save.Text);

                d.Click("btnCollapseAll");
                Assert.All(d.Tree.Nodes.Cast<TreeNode>(), n => Assert.False(n.IsExpanded));
                d.Click("btnExpandAll");
                Assert.All(d.Tree.Nodes.Cast<TreeNode>(), n => Assert.True(n.IsExpanded));
            });
        }

        [Fact]
        public void SaveTags_WritesSortedCsvAndExcel()
        {
            string csv = Path.Combine(temp, "etiketler.csv"), xlsx = Path.Combine(temp, "etiketler.xlsx");
            Driver.Run(d =>
            {
                Open(d, "btnReadTags");
                // Saving with nothing checked only raises a warning.
                d.Handle("BtnSaveCsv_Click");
                Assert.Equal("Uyarı", d.Dialogs.Last());

                d.Click("btnSelectAll");
                // The path answers the save dialog, and No answers the question that follows it.
                d.Click("btnSaveCsv", Driver.File(csv), Driver.Press("No"));
                // With rbXlsx checked, the same button writes an Excel workbook instead of CSV.
                d.Field<RadioButton>("rbXlsx").Checked = true;
                d.Click("btnSaveCsv", Driver.File(xlsx), Driver.Press("No"));
                Assert.Equal("21 etiket -> etiketler.xlsx kaydedildi.", d.Field<ToolStripStatusLabel>("lblStatus").Text);
            });

            byte[] bytes = File.ReadAllBytes(csv);
            // The CSV starts with the UTF-8 byte order mark EF BB BF.
            Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, bytes.Take(3));
            string[] lines = File.ReadAllLines(csv, Encoding.UTF8);
            // One header row plus 21 tag rows.
            Assert.Equal(22, lines.Length);
            Assert.Equal("DeviceName;TableName;Category;TagName;DataType;LogicalAddress;Comment", lines[0]);
            Assert.Equal("PLC_1;Analog;TagTable;Sicaklik;Int;%IW64;Fırın sıcaklığı", lines[1]);
            // A value containing quotes is wrapped in quotes with each inner quote doubled, and
            // the empty comment leaves a trailing separator.
            Assert.Equal("PLC_1;Ayarlar (DB2);DB;Limit;Int;\"DB2.%DB<Int>\"\"Limit\"\"\";", lines[3]);
            // A comment containing the separator ";" is quoted.
            Assert.Equal("PLC_1;Varsayılan Tag Tablosu;TagTable;Start_Butonu;Bool;%I0.0;\"Yeşil buton; NO\"", lines[5]);
            Assert.StartsWith("PLC_2;Hucre;TagTable;Robot_Hazir;", lines[19]);

            using (var workbook = new XLWorkbook(xlsx))
            {
                var sheet = workbook.Worksheet("PLC Tags");
                Assert.True(sheet.Cell(1, 1).Style.Font.Bold);
                Assert.Equal("Sicaklik", sheet.Cell(2, 4).GetString());
                Assert.Equal("Robot_Hazir", sheet.Cell(20, 4).GetString());
                Assert.Equal(22, sheet.LastRowUsed().RowNumber());
            }
        }

        [Fact]
        public void ExportBlockXml_WritesOneFilePerCheckedBlock()
        {
            Driver.Run(d =>
            {
                Open(d, "btnReadBlocks", "btnSelectAll");
                // Folder walks the folder dialog's tree down to temp, and No answers the question
                // that follows.
                d.Click("btnExportBlockXml", Driver.Folder(temp), Driver.Press("No"));
                Assert.Equal("Başarılı", d.Dialogs.Last());
            });

            // Both PLCs have an OB1 named Main; each keeps its own file.
            Assert.Equal(new[] { "PLC_1_FB1_Motor.xml", "PLC_1_FB2_Bant.xml", "PLC_1_FC1_Olcekle.xml", "PLC_1_OB1_Main.xml", "PLC_2_FC5_Robot_Cagir.xml", "PLC_2_OB1_Main.xml" },
                Directory.GetFiles(temp).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void SaveBlockInfo_WritesRowsSortedByDeviceTypeAndNumber()
        {
            string xlsx = Path.Combine(temp, "bloklar.xlsx");
            Driver.Run(d =>
            {
                Open(d, "btnReadBlocks", "btnSelectAll");
                d.Field<RadioButton>("rbXlsx").Checked = true;
                d.Click("btnExportBlockData", Driver.File(xlsx), Driver.Press("No"));
            });

            using (var workbook = new XLWorkbook(xlsx))
            {
                // Skip(1) drops the header row, and each row becomes device, type and number
                // joined, then name, as in "PLC_1 FB1 Motor".
                var rows = workbook.Worksheet("PLC Blocks").RowsUsed().Skip(1)
                    .Select(r => $"{r.Cell(1).GetString()} {r.Cell(2).GetString()}{r.Cell(3).GetString()} {r.Cell(4).GetString()}");
                // Rows sort by device, then by type (FB, FC, OB), then by number; the block named
                // "Robot/Cagir" keeps its slash here, while its XML file name in the export test
                // has an underscore instead.
                Assert.Equal(new[] { "PLC_1 FB1 Motor", "PLC_1 FB2 Bant", "PLC_1 FC1 Olcekle", "PLC_1 OB1 Main", "PLC_2 FC5 Robot/Cagir", "PLC_2 OB1 Main" }, rows);
            }
        }
    }
}
