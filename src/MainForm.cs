/*
 * Implements a Windows Forms window where the user picks a TIA Portal project file, reads its tag
 * sources and code blocks, ticks entries in one checkbox tree and exports them. Reading goes
 * through one TiaPortalHost that is created on first use; each read first enqueues OpenProject and
 * then the read itself. Top-level tree nodes carry a source or block-group object in Tag, and
 * their children carry TagInfo or BlockInfo. GetCheckedTags and GetCheckedBlocks recover the
 * selection by testing those Tag types, so tags and blocks can share the tree. The
 * isUpdatingCheckState flag stops check changes made in code from re-entering the AfterCheck sync.
 * Each long operation is wrapped in SetBusy(true) and SetBusy(false), which also recomputes which
 * buttons are enabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;
using ClosedXML.Excel;

namespace SiemensTagOku
{
    /// <summary>
    /// The handlers share the host, the project path and the block list; the tree is the only place
    /// where the tags that were read are kept.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Created by the first GetHostAsync call and disposed in OnFormClosing; null means no host
        /// has been started yet.
        /// </summary>
        TiaPortalHost tiaHost;
        /// <summary>
        /// Set only from the open-file dialog; both read handlers refuse to run while it is null or
        /// empty, and SetBusy enables the read buttons only when it is set.
        /// </summary>
        string projectPath;
        /// <summary>
        /// Result of the last successful ReadAllCodeBlocks; null until blocks are read, and reset
        /// when a new project is chosen or a new read starts. The block export buttons stay
        /// disabled while it is null.
        /// </summary>
        List<BlockGroupInfo> blockGroups;
        /// <summary>
        /// While true, TvTags_AfterCheck returns at once, so Checked values set in code do not
        /// trigger the parent/child sync again.
        /// </summary>
        bool isUpdatingCheckState;
        private System.Windows.Forms.Button btnSelectProject;
        private System.Windows.Forms.Button btnReadTags;
        private System.Windows.Forms.Button btnSaveCsv;
        private System.Windows.Forms.Button btnSelectAll;
        private System.Windows.Forms.Button btnClearAll;
        private System.Windows.Forms.Button btnInvert;
        private System.Windows.Forms.Button btnCollapseAll;
        private System.Windows.Forms.Button btnExpandAll;
        private System.Windows.Forms.Button btnReadBlocks;
        private System.Windows.Forms.Button btnExportBlockXml;
        private System.Windows.Forms.Button btnExportBlockData;
        private System.Windows.Forms.Label lblBlockSummary;
        private System.Windows.Forms.TreeView tvTags;
        private System.Windows.Forms.Label lblProjectPath;
        private System.Windows.Forms.Label lblSummary;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.RadioButton rbCsv;
        private System.Windows.Forms.RadioButton rbXlsx;
        private System.Windows.Forms.ToolStripStatusLabel lblStatus;
        private System.Windows.Forms.Panel headerPanel;
        private System.Windows.Forms.Label titleBar;
        private System.Windows.Forms.Label subtitle;
        private System.Windows.Forms.Panel toolbar;
        private System.Windows.Forms.Panel treeContainer;
        private System.Windows.Forms.Panel footerPanel;
        private System.Windows.Forms.StatusStrip strip;
        /// <summary>
        /// Nothing shown assigns this container, so the null check in Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds the controls, then replaces the window icon with one drawn at run time.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            CreateAppIcon();
        }

        /// <summary>
        /// Draws a 32x32 teal square with a bold white "T" in Segoe UI and uses it as the form
        /// icon.
        /// </summary>
        void CreateAppIcon()
        {
            using (Bitmap bmp = new Bitmap(32, 32))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.FromArgb(0, 110, 127));
                    using (SolidBrush brush = new SolidBrush(Color.White))
                    {
                        using (Font font = new Font("Segoe UI", 18, FontStyle.Bold))
                        {
                            g.DrawString("T", font, brush, 6, 3);
                        }
                    }
                }
                // GetHicon is called inside the bitmap's using block, while the bitmap is still
                // alive; Icon.FromHandle then wraps the native handle it returns.
                this.Icon = System.Drawing.Icon.FromHandle(bmp.GetHicon());
            }
        }

        // ── Lifecycle ───────────────────────────────────────────

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Disposes the host only if a read ever started one; the null-conditional call covers
            // a form that is closed without reading.
            tiaHost?.Dispose();
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Lazily creates and starts the single host. If StartAsync throws, the half-started host
        /// is disposed and the field is reset to null, so the next click tries a fresh start; the
        /// exception is rethrown to the caller's catch block.
        /// </summary>
        async Task<TiaPortalHost> GetHostAsync()
        {
            if (tiaHost == null)
            {
                tiaHost = new TiaPortalHost();
                try
                {
                    await tiaHost.StartAsync();
                }
                catch
                {
                    tiaHost.Dispose();
                    tiaHost = null;
                    throw;
                }
            }
            return tiaHost;
        }

        // ── Proje Sec ────────────────────────────────────────────

        void BtnSelectProject_Click(object sender, EventArgs e)
        {
            // The filter offers four project extensions and a catch-all entry; CheckFileExists
            // rejects names that are not on disk.
            using (var dlg = new OpenFileDialog
            {
                Title          = "TIA Portal Projesi Seçin",
                Filter         = "TIA Portal Projesi (*.ap20;*.ap19;*.ap18;*.ap17)|*.ap20;*.ap19;*.ap18;*.ap17" +
                                 "|Tüm Dosyalar (*.*)|*.*",
                CheckFileExists = true,
            })
            {
                // Cancelling keeps the previous project, tree and block list as they were.
                if (dlg.ShowDialog() != DialogResult.OK) return;

                // A new project makes the old tree and block list stale, so both are cleared.
                // Reading tags is enabled now that a path exists, and UpdateSaveButtonState then
                // disables every export button because nothing is checked.
                projectPath         = dlg.FileName;
                lblProjectPath.Text = "Proje: " + Path.GetFileName(projectPath);
                lblSummary.Text     = "";
                lblBlockSummary.Text= "";
                tvTags.Nodes.Clear();
                blockGroups           = null;
                btnReadTags.Enabled   = true;
                UpdateSaveButtonState();
            }
        }

        // ── Taglari Oku ──────────────────────────────────────────

        async void BtnReadTags_Click(object sender, EventArgs e)
        {
            // Guard for the case where no project has been chosen yet.
            if (string.IsNullOrEmpty(projectPath))
            {
                MessageBox.Show("Önce bir proje seçin.", "Uyarı",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // SetBusy disables input first. Clearing the tree removes block nodes as well as tag
            // nodes, so blockGroups is cleared too, which keeps the block export buttons off.
            SetBusy(true);
            lblSummary.Text = "Proje açılıyor ve taglar okunuyor...";
            tvTags.Nodes.Clear();
            blockGroups = null;
            UpdateSaveButtonState();

            try
            {
                var host = await GetHostAsync();
                // Each call is awaited before the next is enqueued, so the project is open before
                // the tag read runs. OpenProject is enqueued on every read, with whatever path is
                // current.
                await host.Enqueue(svc => svc.OpenProject(projectPath));
                var sources = await host.Enqueue(svc => svc.ReadAllTagSources());

                foreach (var src in sources)
                {
                    // Any category other than exactly "DB" is shown as "Tablo".
                    var categoryTag = src.Category == "DB" ? "DB" : "Tablo";
                    // Name is left-aligned in 35 characters and the count right-aligned in 4. For
                    // example, source "Motors" with 12 tags gives "Motors" plus 29 spaces, then "
                    // [Tablo]    12 etiket". The tree uses the monospaced Consolas font, so the
                    // columns line up.
                    string parentText = $"{src.SourceName,-35}  [{categoryTag}]  {src.Tags.Count,4} etiket";

                    // Storing the source in Tag marks this node as a tag parent; the block reload
                    // removes only BlockGroupInfo parents, so these nodes survive it.
                    var parentNode = new TreeNode(parentText)
                    {
                        Tag = src
                    };

                    // Taglari adres sirasina gore sirala
                    var sortedTags = src.Tags
                        .OrderBy(t => AddressSortKey(t.LogicalAddress))
                        .ToList();

                    // Children follow AddressSortKey order, so inputs come before outputs, then
                    // memory addresses, then everything else.
                    foreach (var tag in sortedTags)
                    {
                        // Two leading spaces indent the child row; name is padded to 42 characters
                        // and data type to 15, and the address is left unpadded at the end.
                        string childText = $"  {tag.Name,-42} {tag.DataType,-15} {tag.LogicalAddress}";

                        // GetCheckedTags later collects this TagInfo from Tag when the node is
                        // checked.
                        var childNode = new TreeNode(childText)
                        {
                            Tag = tag
                        };
                        parentNode.Nodes.Add(childNode);
                    }

                    tvTags.Nodes.Add(parentNode);
                    // Each source is expanded as it is added, so all tags are visible right after
                    // reading.
                    parentNode.Expand();
                }

                // The total sums each source's TagCount property, not the number of child nodes
                // built above.
                int totalTags = sources.Sum(s => s.TagCount);
                lblSummary.Text = $"{sources.Count} kaynak bulundu, toplam {totalTags} etiket";
                UpdateSaveButtonState();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Taglar okunurken hata:\n\n" + ex.Message, "Hata",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                // On failure the project label shows the not-selected text, but projectPath is
                // kept, so SetBusy(false) still enables the read buttons for another try.
                lblSummary.Text     = "Hata: " + ex.Message;
                lblProjectPath.Text = "Proje: henüz seçilmedi";
            }
            finally
            {
                // Runs on success and failure alike: it re-enables the controls and, through
                // SetBusy(false), refreshes the export buttons.
                SetBusy(false);
            }
        }

        // ── Tumunu / Hicbirini / Tersle ──────────────────────────

        void BtnSelectAll_Click(object sender, EventArgs e)
        {
            // SetNodeChecked sets each top-level node and its children; every call raises and
            // clears the guard and refreshes the buttons.
            for (int i = 0; i < tvTags.Nodes.Count; i++)
                SetNodeChecked(tvTags.Nodes[i], true);
        }

        void BtnClearAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < tvTags.Nodes.Count; i++)
                SetNodeChecked(tvTags.Nodes[i], false);
        }

        void BtnInvert_Click(object sender, EventArgs e)
        {
            // With the guard up, flipping each child does not trigger the per-child parent sync;
            // the parents are recomputed in one pass after the guard is cleared.
            isUpdatingCheckState = true;
            foreach (TreeNode parent in tvTags.Nodes)
            {
                foreach (TreeNode child in parent.Nodes)
                    child.Checked = !child.Checked;
            }
            isUpdatingCheckState = false;
            // Update all parent check states to reflect new child states
            foreach (TreeNode parent in tvTags.Nodes)
                UpdateParentCheckState(parent);
            UpdateSaveButtonState();
        }

        void BtnCollapseAll_Click(object sender, EventArgs e)
        {
            tvTags.CollapseAll();
        }

        void BtnExpandAll_Click(object sender, EventArgs e)
        {
            tvTags.ExpandAll();
        }

        // ── Bloklari Oku ─────────────────────────────────────────

        async void BtnReadBlocks_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(projectPath))
            {
                MessageBox.Show("Önce bir proje seçin.", "Uyarı",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            SetBusy(true);
            lblBlockSummary.Text = "Bloklar okunuyor...";
            // Only the block list is cleared here; tag nodes stay in the tree, unlike the tag
            // read, which clears everything.
            blockGroups = null;

            try
            {
                var host = await GetHostAsync();
                await host.Enqueue(svc => svc.OpenProject(projectPath));
                // As with tags, the project is opened before the block read is enqueued, and each
                // step is awaited in turn.
                var groups = await host.Enqueue(svc => svc.ReadAllCodeBlocks());

                // Stored before the tree is rebuilt, so UpdateSaveButtonState sees a non-null list
                // when it runs at the end.
                blockGroups = groups;

                // Agaca ekle
                var oldBlockNodes = tvTags.Nodes.Cast<TreeNode>()
                    .Where(n => n.Tag is BlockGroupInfo)
                    .ToList();
                // Only earlier block-group nodes are removed, so tag sources read before stay in
                // the tree next to the new blocks.
                foreach (var n in oldBlockNodes)
                    tvTags.Nodes.Remove(n);

                foreach (var grp in groups)
                {
                    // Same column layout as the tag parents: group name in 35 characters, block
                    // type in brackets, then the count right-aligned in 4.
                    string parentText = $"{grp.GroupName,-35}  [{grp.BlockType}]  {grp.BlockCount,4} blok";

                    var parentNode = new TreeNode(parentText)
                    {
                        Tag = grp
                    };

                    foreach (var blk in grp.Blocks)
                    {
                        // Name is padded to 42 characters, number to 6 and language to 8; the
                        // title ends the row unpadded.
                        string childText = $"  {blk.Name,-42} {blk.Number,-6} {blk.ProgrammingLanguage,-8} {blk.Title}";

                        var childNode = new TreeNode(childText)
                        {
                            Tag = blk
                        };
                        parentNode.Nodes.Add(childNode);
                    }

                    tvTags.Nodes.Add(parentNode);
                    parentNode.Expand();
                }

                // The total sums each group's BlockCount property.
                int totalBlocks = groups.Sum(g => g.BlockCount);
                lblBlockSummary.Text = $"{groups.Count} grup, toplam {totalBlocks} blok bulundu";
                UpdateSaveButtonState();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Bloklar okunurken hata:\n\n" + ex.Message, "Hata",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                // If the read itself throws, blockGroups is still null from the reset above, so
                // the block export buttons stay disabled.
                lblBlockSummary.Text = "Hata: " + ex.Message;
            }
            finally
            {
                SetBusy(false);
            }
        }

        // ── XML Export ──────────────────────────────────────────

        async void BtnExportBlockXml_Click(object sender, EventArgs e)
        {
            // The selection is taken from the tree on the UI thread, before any dialog opens.
            var checkedBlocks = GetCheckedBlocks();
            if (checkedBlocks.Count == 0)
            {
                MessageBox.Show("Lütfen en az bir blok seçin.", "Uyarı",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            using (var dialog = new FolderBrowserDialog
            {
                Description = "Blok XML'lerinin kaydedileceği klasörü seçin"
            })
            {
                // Cancelling the folder dialog returns before SetBusy, so the controls are never
                // left disabled.
                if (dialog.ShowDialog() != DialogResult.OK) return;

                string folder = dialog.SelectedPath;

                SetBusy(true);
                SetStatus("Blok XML'leri kaydediliyor...");

                try
                {
                    // ToList gives the queued delegate its own list, separate from the one built
                    // from the tree.
                    var blocksCopy = checkedBlocks.ToList();
                    var host = await GetHostAsync();
                    // The delegate returns the number of blocks it was given, which is what the
                    // messages report; it is not a count of files found on disk.
                    int count = await host.Enqueue(svc =>
                    {
                        svc.ExportBlocksToXml(blocksCopy, folder);
                        return blocksCopy.Count;
                    });

                    SetStatus($"{count} blok XML -> {Path.GetFileName(folder)} kaydedildi.");
                    var result = MessageBox.Show(
                        $"{count} blok XML'i başarıyla kaydedildi.\n\nKlasörü açmak ister misiniz?",
                        "Başarılı",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Information);
                    if (result == DialogResult.Yes)
                        Process.Start(folder);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("XML kaydedilirken hata:\n\n" + ex.Message, "Hata",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    SetBusy(false);
                }
            }
        }

        // ── Blok Bilgi Export ───────────────────────────────────

        async void BtnExportBlockData_Click(object sender, EventArgs e)
        {
            // Only checked BlockInfo children are taken; tag nodes checked in the same tree are
            // ignored here.
            var checkedBlocks = GetCheckedBlocks();
            if (checkedBlocks.Count == 0)
            {
                MessageBox.Show("Lütfen en az bir blok seçin.", "Uyarı",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // The same CSV/Excel radio pair as the tag export picks the filter, default name and
            // extension.
            bool   isExcel    = rbXlsx.Checked;
            string filter     = isExcel ? "Excel Dosyası (*.xlsx)|*.xlsx" : "CSV Dosyası (*.csv)|*.csv";
            string defaultName = isExcel ? "PLC_Blocks.xlsx" : "PLC_Blocks.csv";

            using (var dialog = new SaveFileDialog
            {
                Title      = "Blok Bilgilerini Kaydet",
                Filter     = filter,
                FileName   = defaultName,
                DefaultExt = isExcel ? "xlsx" : "csv"
            })
            {
                if (dialog.ShowDialog() != DialogResult.OK) return;

                string filePath = dialog.FileName;

                SetBusy(true);
                SetStatus("Blok bilgileri kaydediliyor...");

                try
                {
                    // The rows are ordered by device, then block type, then number; both writers
                    // keep the order they are given.
                    var sorted = checkedBlocks
                        .OrderBy(b => b.DeviceName)
                        .ThenBy(b => b.BlockType)
                        .ThenBy(b => b.Number)
                        .ToList();

                    // The file is written on the thread pool through Task.Run. The writers are
                    // static and touch no controls, and the handler resumes on the UI thread after
                    // the await.
                    if (isExcel)
                        await Task.Run(() => WriteBlockDataExcel(filePath, sorted));
                    else
                        await Task.Run(() => WriteBlockDataCsv(filePath, sorted));

                    SetStatus($"{sorted.Count} blok -> {Path.GetFileName(filePath)} kaydedildi.");
                    var result = MessageBox.Show(
                        $"{sorted.Count} blok bilgisi başarıyla kaydedildi.\n\nDosyayı açmak ister misiniz?",
                        "Başarılı",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Information);
                    if (result == DialogResult.Yes)
                        Process.Start(filePath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Kaydedilirken hata:\n\n" + ex.Message, "Hata",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    SetBusy(false);
                }
            }
        }

        // ── TreeView afterCheck: parent <-> child sync ──────────

        void TvTags_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Returns at once when the change came from code that already raised the guard.
            if (isUpdatingCheckState) return;

            isUpdatingCheckState = true;

            // Parent checkbox changed -> sync all children
            if (e.Node.Nodes.Count > 0)
            {
                // A parent node has children, so its new state is copied to all of them; the guard
                // stops each child's own AfterCheck from recomputing the parent.
                foreach (TreeNode child in e.Node.Nodes)
                    child.Checked = e.Node.Checked;
            }
            // Child checkbox changed -> update parent (all checked / some unchecked)
            else if (e.Node.Parent != null)
            {
                // A leaf changed, so its parent is checked only when every sibling is checked.
                UpdateParentCheckState(e.Node.Parent);
            }

            isUpdatingCheckState = false;
            // Called after the guard is lowered, so the button counts reflect the final check
            // states.
            UpdateSaveButtonState();
        }

        /// <summary>
        /// For example, a parent with three children of which two are checked becomes unchecked; a
        /// node with no children is left as it is.
        /// </summary>
        void UpdateParentCheckState(TreeNode parentNode)
        {
            if (parentNode.Nodes.Count == 0) return;
            parentNode.Checked = parentNode.Nodes.Cast<TreeNode>().All(c => c.Checked);
        }

        /// <summary>
        /// Sets the node and its direct children only; the tree built here is two levels deep.
        /// </summary>
        void SetNodeChecked(TreeNode node, bool check)
        {
            isUpdatingCheckState = true;
            node.Checked = check;
            foreach (TreeNode child in node.Nodes)
                child.Checked = check;
            isUpdatingCheckState = false;
            UpdateSaveButtonState();
        }

        // ── Kaydet ───────────────────────────────────────────────

        async void BtnSaveCsv_Click(object sender, EventArgs e)
        {
            // Only checked TagInfo children count, so checked block nodes do not enable or feed
            // the tag save.
            var checkedTags = GetCheckedTags();
            if (checkedTags.Count == 0)
            {
                MessageBox.Show("Lütfen en az bir tag seçin.", "Uyarı",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Format and default file name come from the radio pair, with the default set to CSV
            // in the designer code.
            bool   isExcel    = rbXlsx.Checked;
            string filter     = isExcel ? "Excel Dosyası (*.xlsx)|*.xlsx" : "CSV Dosyası (*.csv)|*.csv";
            string defaultName = isExcel ? "PLC_Tags.xlsx" : "PLC_Tags.csv";

            using (var dialog = new SaveFileDialog
            {
                Title      = "Dosyayı Kaydet",
                Filter     = filter,
                FileName   = defaultName,
                DefaultExt = isExcel ? "xlsx" : "csv"
            })
            {
                if (dialog.ShowDialog() != DialogResult.OK) return;

                string filePath = dialog.FileName;

                SetBusy(true);
                SetStatus("Kaydediliyor...");

                try
                {
                    // The CSV writer sorts on its own, so the order of checkedTags does not matter
                    // here.
                    if (isExcel)
                        await Task.Run(() => WriteExcel(filePath, checkedTags));
                    else
                        await Task.Run(() => WriteCsv(filePath, checkedTags));

                    SetStatus($"{checkedTags.Count} etiket -> {Path.GetFileName(filePath)} kaydedildi.");
                    var result = MessageBox.Show(
                        $"{checkedTags.Count} etiket başarıyla kaydedildi.\n\nDosyayı açmak ister misiniz?",
                        "Başarılı",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Information);
                    if (result == DialogResult.Yes)
                        Process.Start(filePath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Kaydedilirken hata:\n\n" + ex.Message, "Hata",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    SetBusy(false);
                }
            }
        }

        // ── Helpers ─────────────────────────────────────────────

        List<TagInfo> GetCheckedTags()
        {
            // Walks the second level only: top-level nodes are never collected, and the Tag type
            // test separates tags from blocks in the shared tree.
            var list = new List<TagInfo>();
            foreach (TreeNode node in tvTags.Nodes)
            {
                foreach (TreeNode child in node.Nodes)
                {
                    if (child.Checked && child.Tag is TagInfo tag)
                        list.Add(tag);
                }
            }
            return list;
        }

        /// <summary>
        /// Same walk as GetCheckedTags, but keeps BlockInfo children.
        /// </summary>
        List<BlockInfo> GetCheckedBlocks()
        {
            var list = new List<BlockInfo>();
            foreach (TreeNode node in tvTags.Nodes)
            {
                foreach (TreeNode child in node.Nodes)
                {
                    if (child.Checked && child.Tag is BlockInfo block)
                        list.Add(block);
                }
            }
            return list;
        }

        /// <summary>
        /// The save button shows the checked tag count, e.g. "Kaydet (5)". Both block buttons need
        /// a non-empty block list and at least one checked block.
        /// </summary>
        void UpdateSaveButtonState()
        {
            var checkedCount = GetCheckedTags().Count;
            btnSaveCsv.Enabled = checkedCount > 0;
            btnSaveCsv.Text = checkedCount > 0 ? $"Kaydet ({checkedCount})" : "Kaydet";

            var blockCount = GetCheckedBlocks().Count;
            bool hasBlocks = blockGroups != null && blockGroups.Count > 0;
            btnExportBlockXml.Enabled  = hasBlocks && blockCount > 0;
            btnExportBlockData.Enabled = hasBlocks && blockCount > 0;
        }

        /// <summary>
        /// Builds a text key: a one-digit prefix groups I, Q, M and other addresses, then every
        /// digit run is left-padded to 10 digits so text order matches number order. For example,
        /// "%I10.0" becomes "0%I0000000010.0000000000" and sorts after "%I2.0", and "%Q4.1" gets
        /// prefix "1". A null or empty address gets "9", which sorts after all keyed addresses.
        /// </summary>
        static string AddressSortKey(string address)
        {
            if (string.IsNullOrEmpty(address)) return "9";
            string prefix;
            if (address.Contains("%I") || address.StartsWith("I")) prefix = "0";
            else if (address.Contains("%Q") || address.StartsWith("Q")) prefix = "1";
            else if (address.Contains("%M") || address.StartsWith("M")) prefix = "2";
            else prefix = "3";
            return prefix + System.Text.RegularExpressions.Regex.Replace(
                address, @"\d+", m => m.Value.PadLeft(10, '0'));
        }

        /// <summary>
        /// While busy, every input is disabled and a marquee bar is shown. When leaving busy, the
        /// read buttons also need a project path, and UpdateSaveButtonState runs last so its
        /// stricter block-button rules win.
        /// </summary>
        void SetBusy(bool busy)
        {
            btnSelectProject.Enabled = !busy;
            btnReadTags.Enabled      = !busy && !string.IsNullOrEmpty(projectPath);
            tvTags.Enabled           = !busy;
            btnSelectAll.Enabled     = !busy;
            btnClearAll.Enabled      = !busy;
            btnInvert.Enabled        = !busy;
            btnCollapseAll.Enabled   = !busy;
            btnExpandAll.Enabled     = !busy;
            btnReadBlocks.Enabled    = !busy && !string.IsNullOrEmpty(projectPath);
            btnExportBlockXml.Enabled  = !busy && blockGroups != null && GetCheckedBlocks().Count > 0;
            btnExportBlockData.Enabled = !busy && blockGroups != null && GetCheckedBlocks().Count > 0;
            rbCsv.Enabled            = !busy;
            rbXlsx.Enabled           = !busy;
            progressBar.Visible      = busy;
            this.Cursor              = busy ? Cursors.WaitCursor : Cursors.Default;
            if (!busy) UpdateSaveButtonState();
        }

        /// <summary>
        /// When called from a thread other than the UI thread, it reposts itself with BeginInvoke
        /// and returns, so the label is always set on the UI thread.
        /// </summary>
        void SetStatus(string text)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate { SetStatus(text); });
                return;
            }
            lblStatus.Text = text;
        }

        // ── Write CSV ────────────────────────────────────────────

        static void WriteCsv(string path, List<TagInfo> tags)
        {
            // The columns are separated by semicolons, and the header order matches the field
            // order of each row below.
            var sb = new StringBuilder();
            sb.AppendLine("DeviceName;TableName;Category;TagName;DataType;LogicalAddress;Comment");

            // Sorted by device, table, then address key, the same order as the Excel writer.
            foreach (var t in tags.OrderBy(t => t.DeviceName)
                                  .ThenBy(t => t.TableName)
                                  .ThenBy(t => AddressSortKey(t.LogicalAddress)))
            {
                sb.AppendLine(
                    EscapeCsv(t.DeviceName) + ";" +
                    EscapeCsv(t.TableName)  + ";" +
                    EscapeCsv(t.Category)   + ";" +
                    EscapeCsv(t.Name)       + ";" +
                    EscapeCsv(t.DataType)   + ";" +
                    EscapeCsv(t.LogicalAddress) + ";" +
                    EscapeCsv(t.Comment));
            }

            // Encoding.UTF8 writes a byte-order mark before the text.
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }

        // ── Write Excel ──────────────────────────────────────────

        static void WriteExcel(string path, List<TagInfo> tags)
        {
            // Uses the same three sort keys as the CSV writer, so both formats list rows in the
            // same order.
            var sorted = tags
                .OrderBy(t => t.DeviceName)
                .ThenBy(t => t.TableName)
                .ThenBy(t => AddressSortKey(t.LogicalAddress))
                .ToList();

            using (var wb = new XLWorkbook())
            {
                // A fresh workbook with one sheet; SaveAs writes it and the using block disposes
                // it.
                var ws = wb.Worksheets.Add("PLC Tags");

                string[] headers = { "DeviceName", "TableName", "Category", "TagName", "DataType", "LogicalAddress", "Comment" };
                for (int i = 0; i < headers.Length; i++)
                    ws.Cell(1, i + 1).Value = headers[i];

                // The header row is styled bold and white on the same teal as the form header.
                var headerRange = ws.Range(1, 1, 1, headers.Length);
                headerRange.Style.Font.Bold = true;
                headerRange.Style.Fill.BackgroundColor = XLColor.FromArgb(0, 110, 127);
                headerRange.Style.Font.FontColor = XLColor.White;

                for (int i = 0; i < sorted.Count; i++)
                {
                    var t = sorted[i];
                    // ClosedXML rows and columns are 1-based, and row 1 holds the header, so item
                    // i goes to row i + 2.
                    int row = i + 2;
                    ws.Cell(row, 1).Value = t.DeviceName;
                    ws.Cell(row, 2).Value = t.TableName;
                    ws.Cell(row, 3).Value = t.Category;
                    ws.Cell(row, 4).Value = t.Name;
                    ws.Cell(row, 5).Value = t.DataType;
                    ws.Cell(row, 6).Value = t.LogicalAddress;
                    ws.Cell(row, 7).Value = t.Comment;
                }

                // Column widths are fitted to the contents but kept between 10 and 60.
                ws.Columns().AdjustToContents(10, 60);
                wb.SaveAs(path);
            }
        }

        /// <summary>
        /// Null or empty gives an empty field. A value with a semicolon, quote or line break is
        /// wrapped in quotes with inner quotes doubled, e.g. a"b becomes "a""b". Commas are left
        /// bare because the separator is a semicolon.
        /// </summary>
        static string EscapeCsv(string value)
        {
            if (string.IsNullOrEmpty(value)) return "";
            if (value.Contains(';') || value.Contains('"') || value.Contains('\n') || value.Contains('\r'))
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            return value;
        }

        // ── Write Block Data ─────────────────────────────────────

        static void WriteBlockDataCsv(string path, List<BlockInfo> blocks)
        {
            // Rows are written in the order the caller passed, with no sorting of their own;
            // Number is appended without escaping.
            var sb = new StringBuilder();
            sb.AppendLine("DeviceName;BlockType;Number;Name;ProgrammingLanguage;Title;Comment");

            foreach (var b in blocks)
            {
                sb.AppendLine(
                    EscapeCsv(b.DeviceName) + ";" +
                    EscapeCsv(b.BlockType) + ";" +
                    b.Number + ";" +
                    EscapeCsv(b.Name) + ";" +
                    EscapeCsv(b.ProgrammingLanguage) + ";" +
                    EscapeCsv(b.Title) + ";" +
                    EscapeCsv(b.Comment));
            }

            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Same layout and styling as WriteExcel, with block columns on a "PLC Blocks" sheet, rows
        /// in the caller's order.
        /// </summary>
        static void WriteBlockDataExcel(string path, List<BlockInfo> blocks)
        {
            using (var wb = new XLWorkbook())
            {
                var ws = wb.Worksheets.Add("PLC Blocks");

                string[] headers = { "DeviceName", "BlockType", "Number", "Name", "ProgrammingLanguage", "Title", "Comment" };
                for (int i = 0; i < headers.Length; i++)
                    ws.Cell(1, i + 1).Value = headers[i];

                var headerRange = ws.Range(1, 1, 1, headers.Length);
                headerRange.Style.Font.Bold = true;
                headerRange.Style.Fill.BackgroundColor = XLColor.FromArgb(0, 110, 127);
                headerRange.Style.Font.FontColor = XLColor.White;

                for (int i = 0; i < blocks.Count; i++)
                {
                    var b = blocks[i];
                    int row = i + 2;
                    ws.Cell(row, 1).Value = b.DeviceName;
                    ws.Cell(row, 2).Value = b.BlockType;
                    ws.Cell(row, 3).Value = b.Number;
                    ws.Cell(row, 4).Value = b.Name;
                    ws.Cell(row, 5).Value = b.ProgrammingLanguage;
                    ws.Cell(row, 6).Value = b.Title;
                    ws.Cell(row, 7).Value = b.Comment;
                }

                ws.Columns().AdjustToContents(10, 60);
                wb.SaveAs(path);
            }
        }
        
        /// <summary>
        /// Disposes the components container when one exists, then lets the base Form release the
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Builds the header, toolbar, tree, footer and status strip, sets the starting enabled
        /// states and wires each event handler. The read-tag, save and block-export buttons start
        /// disabled and CSV starts selected. The tree container, docked Fill, is added to Controls
        /// first, so the docked panels claim their edges and it takes the space left over.
        /// </summary>
        private void InitializeComponent()
        {
            this.headerPanel = new System.Windows.Forms.Panel();
            this.titleBar = new System.Windows.Forms.Label();
            this.subtitle = new System.Windows.Forms.Label();
            this.toolbar = new System.Windows.Forms.Panel();
            this.btnSelectProject = new System.Windows.Forms.Button();
            this.btnReadTags = new System.Windows.Forms.Button();
            this.btnCollapseAll = new System.Windows.Forms.Button();
            this.btnExpandAll = new System.Windows.Forms.Button();
            this.btnReadBlocks = new System.Windows.Forms.Button();
            this.btnExportBlockXml = new System.Windows.Forms.Button();
            this.btnExportBlockData = new System.Windows.Forms.Button();
            this.lblBlockSummary = new System.Windows.Forms.Label();
            this.lblProjectPath = new System.Windows.Forms.Label();
            this.lblSummary = new System.Windows.Forms.Label();
            this.treeContainer = new System.Windows.Forms.Panel();
            this.tvTags = new System.Windows.Forms.TreeView();
            this.footerPanel = new System.Windows.Forms.Panel();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.btnClearAll = new System.Windows.Forms.Button();
            this.btnInvert = new System.Windows.Forms.Button();
            this.rbCsv = new System.Windows.Forms.RadioButton();
            this.rbXlsx = new System.Windows.Forms.RadioButton();
            this.btnSaveCsv = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.strip = new System.Windows.Forms.StatusStrip();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.headerPanel.SuspendLayout();
            this.toolbar.SuspendLayout();
            this.treeContainer.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.strip.SuspendLayout();
            this.SuspendLayout();
            // 
            // headerPanel
            // 
            this.headerPanel.BackColor = System.Drawing.Color.FromArgb(0, 110, 127);
            this.headerPanel.Controls.Add(this.titleBar);
            this.headerPanel.Controls.Add(this.subtitle);
            this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanel.Location = new System.Drawing.Point(0, 0);
            this.headerPanel.Name = "headerPanel";
            this.headerPanel.Size = new System.Drawing.Size(860, 64);
            this.headerPanel.TabIndex = 3;
            // 
            // titleBar
            // 
            this.titleBar.AutoSize = true;
            this.titleBar.Font = new System.Drawing.Font("Segoe UI", 18F, System.Drawing.FontStyle.Bold);
            this.titleBar.ForeColor = System.Drawing.Color.White;
            this.titleBar.Location = new System.Drawing.Point(20, 8);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new System.Drawing.Size(265, 32);
            this.titleBar.TabIndex = 0;
            this.titleBar.Text = "Tia Portal Tags Export";
            // 
            // subtitle
            // 
            this.subtitle.AutoSize = true;
            this.subtitle.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.subtitle.ForeColor = System.Drawing.Color.FromArgb(180, 230, 240);
            this.subtitle.Location = new System.Drawing.Point(22, 38);
            this.subtitle.Name = "subtitle";
            this.subtitle.Size = new System.Drawing.Size(381, 15);
            this.subtitle.TabIndex = 1;
            this.subtitle.Text = "TIA Portal Projesi → CSV / Excel Dışa Aktarma - contact@tagexport.example";
            // 
            // toolbar
            // 
            this.toolbar.BackColor = System.Drawing.Color.White;
            this.toolbar.Controls.Add(this.btnSelectProject);
            this.toolbar.Controls.Add(this.btnReadTags);
            this.toolbar.Controls.Add(this.btnCollapseAll);
            this.toolbar.Controls.Add(this.btnExpandAll);
            this.toolbar.Controls.Add(this.btnReadBlocks);
            this.toolbar.Controls.Add(this.btnExportBlockXml);
            this.toolbar.Controls.Add(this.btnExportBlockData);
            this.toolbar.Controls.Add(this.lblBlockSummary);
            this.toolbar.Controls.Add(this.lblProjectPath);
            this.toolbar.Controls.Add(this.lblSummary);
            this.toolbar.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolbar.Location = new System.Drawing.Point(0, 64);
            this.toolbar.Name = "toolbar";
            this.toolbar.Size = new System.Drawing.Size(860, 82);
            this.toolbar.TabIndex = 2;
            // 
            // btnSelectProject
            // 
            this.btnSelectProject.BackColor = System.Drawing.Color.FromArgb(0, 120, 215);
            this.btnSelectProject.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSelectProject.FlatAppearance.BorderSize = 0;
            this.btnSelectProject.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSelectProject.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.btnSelectProject.ForeColor = System.Drawing.Color.White;
            this.btnSelectProject.Location = new System.Drawing.Point(12, 10);
            this.btnSelectProject.Name = "btnSelectProject";
            this.btnSelectProject.Size = new System.Drawing.Size(95, 36);
            this.btnSelectProject.TabIndex = 0;
            this.btnSelectProject.Text = "Proje Seç";
            this.btnSelectProject.UseVisualStyleBackColor = false;
            this.btnSelectProject.Click += new System.EventHandler(this.BtnSelectProject_Click);
            // 
            // btnReadTags
            // 
            this.btnReadTags.BackColor = System.Drawing.Color.FromArgb(0, 120, 215);
            this.btnReadTags.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnReadTags.Enabled = false;
            this.btnReadTags.FlatAppearance.BorderSize = 0;
            this.btnReadTags.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnReadTags.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.btnReadTags.ForeColor = System.Drawing.Color.White;
            this.btnReadTags.Location = new System.Drawing.Point(113, 10);
            this.btnReadTags.Name = "btnReadTags";
            this.btnReadTags.Size = new System.Drawing.Size(165, 36);
            this.btnReadTags.TabIndex = 2;
            this.btnReadTags.Text = "Tag ve Adresleri Oku";
            this.btnReadTags.UseVisualStyleBackColor = false;
            this.btnReadTags.Click += new System.EventHandler(this.BtnReadTags_Click);
            // 
            // btnCollapseAll
            // 
            this.btnCollapseAll.BackColor = System.Drawing.Color.FromArgb(70, 130, 180);
            this.btnCollapseAll.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnCollapseAll.FlatAppearance.BorderSize = 0;
            this.btnCollapseAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCollapseAll.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnCollapseAll.ForeColor = System.Drawing.Color.White;
            this.btnCollapseAll.Location = new System.Drawing.Point(12, 48);
            this.btnCollapseAll.Name = "btnCollapseAll";
            this.btnCollapseAll.Size = new System.Drawing.Size(80, 28);
            this.btnCollapseAll.TabIndex = 3;
            this.btnCollapseAll.Text = "Daralt";
            this.btnCollapseAll.UseVisualStyleBackColor = false;
            this.btnCollapseAll.Click += new System.EventHandler(this.BtnCollapseAll_Click);
            // 
            // btnExpandAll
            // 
            this.btnExpandAll.BackColor = System.Drawing.Color.FromArgb(70, 130, 180);
            this.btnExpandAll.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExpandAll.FlatAppearance.BorderSize = 0;
            this.btnExpandAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExpandAll.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnExpandAll.ForeColor = System.Drawing.Color.White;
            this.btnExpandAll.Location = new System.Drawing.Point(98, 48);
            this.btnExpandAll.Name = "btnExpandAll";
            this.btnExpandAll.Size = new System.Drawing.Size(95, 28);
            this.btnExpandAll.TabIndex = 4;
            this.btnExpandAll.Text = "Genişlet";
            this.btnExpandAll.UseVisualStyleBackColor = false;
            this.btnExpandAll.Click += new System.EventHandler(this.BtnExpandAll_Click);
            // 
            // btnReadBlocks
            // 
            this.btnReadBlocks.BackColor = System.Drawing.Color.FromArgb(200, 150, 50);
            this.btnReadBlocks.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnReadBlocks.FlatAppearance.BorderSize = 0;
            this.btnReadBlocks.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnReadBlocks.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.btnReadBlocks.ForeColor = System.Drawing.Color.White;
            this.btnReadBlocks.Location = new System.Drawing.Point(205, 48);
            this.btnReadBlocks.Name = "btnReadBlocks";
            this.btnReadBlocks.Size = new System.Drawing.Size(105, 28);
            this.btnReadBlocks.TabIndex = 5;
            this.btnReadBlocks.Text = "Blokları Oku";
            this.btnReadBlocks.UseVisualStyleBackColor = false;
            this.btnReadBlocks.Click += new System.EventHandler(this.BtnReadBlocks_Click);
            // 
            // btnExportBlockXml
            // 
            this.btnExportBlockXml.BackColor = System.Drawing.Color.FromArgb(100, 150, 200);
            this.btnExportBlockXml.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExportBlockXml.FlatAppearance.BorderSize = 0;
            this.btnExportBlockXml.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExportBlockXml.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.btnExportBlockXml.ForeColor = System.Drawing.Color.White;
            this.btnExportBlockXml.Location = new System.Drawing.Point(315, 48);
            this.btnExportBlockXml.Name = "btnExportBlockXml";
            this.btnExportBlockXml.Size = new System.Drawing.Size(95, 28);
            this.btnExportBlockXml.TabIndex = 6;
            this.btnExportBlockXml.Text = "XML Kaydet";
            this.btnExportBlockXml.UseVisualStyleBackColor = false;
            this.btnExportBlockXml.Enabled = false;
            this.btnExportBlockXml.Click += new System.EventHandler(this.BtnExportBlockXml_Click);
            // 
            // btnExportBlockData
            // 
            this.btnExportBlockData.BackColor = System.Drawing.Color.FromArgb(100, 150, 200);
            this.btnExportBlockData.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExportBlockData.FlatAppearance.BorderSize = 0;
            this.btnExportBlockData.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExportBlockData.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.btnExportBlockData.ForeColor = System.Drawing.Color.White;
            this.btnExportBlockData.Location = new System.Drawing.Point(415, 48);
            this.btnExportBlockData.Name = "btnExportBlockData";
            this.btnExportBlockData.Size = new System.Drawing.Size(95, 28);
            this.btnExportBlockData.TabIndex = 7;
            this.btnExportBlockData.Text = "Bilgi Kaydet";
            this.btnExportBlockData.UseVisualStyleBackColor = false;
            this.btnExportBlockData.Enabled = false;
            this.btnExportBlockData.Click += new System.EventHandler(this.BtnExportBlockData_Click);
            // 
            // lblBlockSummary
            // 
            this.lblBlockSummary.Font = new System.Drawing.Font("Segoe UI", 8.5F);
            this.lblBlockSummary.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
            this.lblBlockSummary.Location = new System.Drawing.Point(520, 48);
            this.lblBlockSummary.Name = "lblBlockSummary";
            this.lblBlockSummary.Size = new System.Drawing.Size(320, 28);
            this.lblBlockSummary.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblProjectPath
            // 
            this.lblProjectPath.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblProjectPath.ForeColor = System.Drawing.Color.FromArgb(100, 100, 100);
            this.lblProjectPath.Location = new System.Drawing.Point(285, 10);
            this.lblProjectPath.Name = "lblProjectPath";
            this.lblProjectPath.Size = new System.Drawing.Size(555, 18);
            this.lblProjectPath.TabIndex = 8;
            this.lblProjectPath.Text = "Proje: henüz seçilmedi";
            this.lblProjectPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblSummary
            // 
            this.lblSummary.Font = new System.Drawing.Font("Segoe UI", 8.5F);
            this.lblSummary.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
            this.lblSummary.Location = new System.Drawing.Point(285, 30);
            this.lblSummary.Name = "lblSummary";
            this.lblSummary.Size = new System.Drawing.Size(555, 16);
            this.lblSummary.TabIndex = 9;
            this.lblSummary.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // treeContainer
            // 
            this.treeContainer.BackColor = System.Drawing.Color.FromArgb(241, 243, 246);
            this.treeContainer.Controls.Add(this.tvTags);
            this.treeContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeContainer.Location = new System.Drawing.Point(0, 146);
            this.treeContainer.Name = "treeContainer";
            this.treeContainer.Padding = new System.Windows.Forms.Padding(12, 6, 12, 6);
            this.treeContainer.Size = new System.Drawing.Size(860, 362);
            this.treeContainer.TabIndex = 0;
            // 
            // tvTags
            // 
            this.tvTags.BackColor = System.Drawing.Color.White;
            this.tvTags.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tvTags.CheckBoxes = true;
            this.tvTags.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvTags.Font = new System.Drawing.Font("Consolas", 10F);
            this.tvTags.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.tvTags.HideSelection = false;
            this.tvTags.Location = new System.Drawing.Point(12, 6);
            this.tvTags.Name = "tvTags";
            this.tvTags.Size = new System.Drawing.Size(836, 350);
            this.tvTags.TabIndex = 0;
            this.tvTags.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.TvTags_AfterCheck);
            // 
            // footerPanel
            // 
            this.footerPanel.BackColor = System.Drawing.Color.White;
            this.footerPanel.Controls.Add(this.btnSelectAll);
            this.footerPanel.Controls.Add(this.btnClearAll);
            this.footerPanel.Controls.Add(this.btnInvert);
            this.footerPanel.Controls.Add(this.rbCsv);
            this.footerPanel.Controls.Add(this.rbXlsx);
            this.footerPanel.Controls.Add(this.btnSaveCsv);
            this.footerPanel.Controls.Add(this.progressBar);
            this.footerPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.footerPanel.Location = new System.Drawing.Point(0, 508);
            this.footerPanel.Name = "footerPanel";
            this.footerPanel.Size = new System.Drawing.Size(860, 90);
            this.footerPanel.TabIndex = 1;
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.BackColor = System.Drawing.Color.FromArgb(50, 160, 70);
            this.btnSelectAll.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSelectAll.FlatAppearance.BorderSize = 0;
            this.btnSelectAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSelectAll.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnSelectAll.ForeColor = System.Drawing.Color.White;
            this.btnSelectAll.Location = new System.Drawing.Point(12, 10);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new System.Drawing.Size(105, 28);
            this.btnSelectAll.TabIndex = 0;
            this.btnSelectAll.Text = "Tümünü Seç";
            this.btnSelectAll.UseVisualStyleBackColor = false;
            this.btnSelectAll.Click += new System.EventHandler(this.BtnSelectAll_Click);
            // 
            // btnClearAll
            // 
            this.btnClearAll.BackColor = System.Drawing.Color.FromArgb(180, 70, 70);
            this.btnClearAll.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnClearAll.FlatAppearance.BorderSize = 0;
            this.btnClearAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClearAll.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnClearAll.ForeColor = System.Drawing.Color.White;
            this.btnClearAll.Location = new System.Drawing.Point(123, 10);
            this.btnClearAll.Name = "btnClearAll";
            this.btnClearAll.Size = new System.Drawing.Size(95, 28);
            this.btnClearAll.TabIndex = 1;
            this.btnClearAll.Text = "Temizle";
            this.btnClearAll.UseVisualStyleBackColor = false;
            this.btnClearAll.Click += new System.EventHandler(this.BtnClearAll_Click);
            // 
            // btnInvert
            // 
            this.btnInvert.BackColor = System.Drawing.Color.FromArgb(100, 100, 100);
            this.btnInvert.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnInvert.FlatAppearance.BorderSize = 0;
            this.btnInvert.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnInvert.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnInvert.ForeColor = System.Drawing.Color.White;
            this.btnInvert.Location = new System.Drawing.Point(224, 10);
            this.btnInvert.Name = "btnInvert";
            this.btnInvert.Size = new System.Drawing.Size(95, 28);
            this.btnInvert.TabIndex = 2;
            this.btnInvert.Text = "Ters Çevir";
            this.btnInvert.UseVisualStyleBackColor = false;
            this.btnInvert.Click += new System.EventHandler(this.BtnInvert_Click);
            // 
            // rbCsv
            // 
            this.rbCsv.Checked = true;
            this.rbCsv.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.rbCsv.Location = new System.Drawing.Point(500, 12);
            this.rbCsv.Name = "rbCsv";
            this.rbCsv.Size = new System.Drawing.Size(55, 24);
            this.rbCsv.TabIndex = 3;
            this.rbCsv.TabStop = true;
            this.rbCsv.Text = "CSV";
            // 
            // rbXlsx
            // 
            this.rbXlsx.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.rbXlsx.Location = new System.Drawing.Point(560, 12);
            this.rbXlsx.Name = "rbXlsx";
            this.rbXlsx.Size = new System.Drawing.Size(65, 24);
            this.rbXlsx.TabIndex = 4;
            this.rbXlsx.Text = "Excel";
            // 
            // btnSaveCsv
            // 
            this.btnSaveCsv.BackColor = System.Drawing.Color.FromArgb(0, 110, 127);
            this.btnSaveCsv.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSaveCsv.Enabled = false;
            this.btnSaveCsv.FlatAppearance.BorderSize = 0;
            this.btnSaveCsv.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSaveCsv.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.btnSaveCsv.ForeColor = System.Drawing.Color.White;
            this.btnSaveCsv.Location = new System.Drawing.Point(720, 8);
            this.btnSaveCsv.Name = "btnSaveCsv";
            this.btnSaveCsv.Size = new System.Drawing.Size(120, 36);
            this.btnSaveCsv.TabIndex = 5;
            this.btnSaveCsv.Text = "Kaydet";
            this.btnSaveCsv.UseVisualStyleBackColor = false;
            this.btnSaveCsv.Click += new System.EventHandler(this.BtnSaveCsv_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 50);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(830, 20);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 6;
            this.progressBar.Visible = false;
            // 
            // strip
            // 
            this.strip.BackColor = System.Drawing.Color.FromArgb(232, 234, 238);
            this.strip.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.strip.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
            this.strip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus});
            this.strip.Location = new System.Drawing.Point(0, 598);
            this.strip.Name = "strip";
            this.strip.Size = new System.Drawing.Size(860, 22);
            this.strip.TabIndex = 4;
            // 
            // lblStatus
            // 
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(34, 17);
            this.lblStatus.Text = "Hazır";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(241, 243, 246);
            this.ClientSize = new System.Drawing.Size(860, 620);
            this.Controls.Add(this.treeContainer);
            this.Controls.Add(this.footerPanel);
            this.Controls.Add(this.toolbar);
            this.Controls.Add(this.headerPanel);
            this.Controls.Add(this.strip);
            this.Font = new System.Drawing.Font("Segoe UI", 9.5F);
            this.MinimumSize = new System.Drawing.Size(700, 480);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Tia Portal Tags Export";
            this.headerPanel.ResumeLayout(false);
            this.headerPanel.PerformLayout();
            this.toolbar.ResumeLayout(false);
            this.treeContainer.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.strip.ResumeLayout(false);
            this.strip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
