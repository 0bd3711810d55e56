/*
 * Converts comma- or tab-separated text files into .xlsx workbooks with one sheet each, and
 * otherwise works as a settings dialog for that conversion. The constructor reads options from an
 * .ini file and expands command-line arguments, including wildcards, into csvFileList. On Load, an
 * empty list shows the settings controls, and OK writes them back to the .ini. A non-empty list
 * shrinks the form to a progress bar, and each file then goes through GetEncoding, AnalyzeCsvFile
 * and CreateExcelFile in that order, because the later steps rely on the encoding, delimiter,
 * record count and column types set by the earlier ones. isCancelFlag is shared by the conversion
 * loop and the Escape and closing handlers, which only get to run while CreateExcelFile calls
 * Application.DoEvents.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace csv2excel
{
    public class ConvertForm : Form
    {
        /// <summary>
        /// Options read from the .ini: freeze the first row, auto-fit column widths, trim spaces
        /// from cells, keep the .ini in the program folder, and write every column as text.
        /// </summary>
        bool isFreezeFlag;
        bool isWidthFlag;
        bool isSpaceFlag;
        bool isFolderFlag;
        bool isAllStrFlag;
        /// <summary>
        /// Header substrings from the .ini value split on commas; a header containing any non-empty
        /// entry makes its column text, and empty entries such as the one from an empty setting are
        /// skipped wherever the array is used.
        /// </summary>
        string[] columnNames;
        string iniSectionName;
        string iniFolder;
        string iniFileName;
        string logFileName;
        /// <summary>
        /// Full paths queued for conversion; whether it is empty when Load runs decides between
        /// settings mode and batch mode.
        /// </summary>
        List<string> csvFileList = new List<string>();
        /// <summary>
        /// Format per column of the current file, "@" for text or "g" for values that may be parsed
        /// as numbers.
        /// </summary>
        string[] columnTypes;
        /// <summary>
        /// Count of logical records in the current file, where a quoted field spanning several
        /// lines counts once; it bounds the conversion loop and sets the progress maximum.
        /// </summary>
        int maxRecordCount;
        /// <summary>
        /// 1-based position of the current file in csvFileList, shown in the title.
        /// </summary>
        int fileCount;
        char delimiter;
        /// <summary>
        /// Set by a confirmed Escape or by a close attempt during conversion, and checked between
        /// progress updates and between files.
        /// </summary>
        bool isCancelFlag;
        PercentageProgressBar progressBar1 = new PercentageProgressBar();

        public ConvertForm(string[] args)
        {
            InitializeComponent();

            iniSectionName = "CSV to Excel";
            iniFolder = Application.StartupPath;
            isFolderFlag = true;
            // The .ini in the program folder is used when it exists; otherwise the per-user folder
            // is used and created, and the folder option starts unchecked.
            if (!File.Exists(iniFolder + "\\" + Application.ProductName + ".ini"))
            {
                iniFolder = GetFileSystemPath(Environment.SpecialFolder.ApplicationData);
                isFolderFlag = false;
            }
            iniFileName = iniFolder + "\\" + Application.ProductName + ".ini";
            InifileUtils ini = new InifileUtils(iniFileName);

            // Any value other than "1" turns the option off.
            isAllStrFlag = ini.getValueString(iniSectionName, "AllStrFlg") == "1";
            isFreezeFlag = ini.getValueString(iniSectionName, "WinFrameFlg") == "1";
            isWidthFlag = ini.getValueString(iniSectionName, "ColumnWideFlg") == "1";
            isSpaceFlag = ini.getValueString(iniSectionName, "SpaceDelFlg") == "1";
            string s = ini.getValueString(iniSectionName, "ColumnList");
            columnNames = s.Split(',');

            // The log sits in the same folder as the .ini.
            logFileName = iniFolder + "\\" + Application.ProductName + ".log";
            if (args.Length != 0)
            {
                // appendMode false truncates the log, so each run started with arguments begins a
                // new log.
                OutputLogMessage(iniSectionName + " 起動", false);
                foreach (string arg in args)
                {
                    OutputLogMessage("ファイルリスト取得開始");
                    // Example: "data\*.csv" lists the files in data that match *.csv; a bare
                    // "*.csv" has an empty directory part, so the current directory is searched.
                    if (arg.Contains("*") || arg.Contains("?"))
                    {
                        string folder = Path.GetDirectoryName(arg);
                        string pattern = Path.GetFileName(arg);
                        if (folder == "") folder = Directory.GetCurrentDirectory();
                        folder = Path.GetFullPath(folder);
                        if (!Directory.Exists(folder))
                        {
                            OutputLogMessage("[Warning]フォルダが存在しません:" + folder);
                            continue;
                        }
                        var fileEntries = Directory.GetFiles(folder, pattern);
                        foreach (var filename in fileEntries)
                        {
                            if (CheckCsvFile(filename) != "") csvFileList.Add(filename);
                        }
                    }
                    else
                    {
                        // A name without wildcards is resolved to a full path before it is
                        // checked.
                        string filename = Path.GetFullPath(arg);
                        if (CheckCsvFile(filename) != "") csvFileList.Add(filename);
                    }
                }
                OutputLogMessage("ファイルリスト取得終了:" + csvFileList.Count.ToString() + "ファイル");
            }
        }

        /// <summary>
        /// Builds the ApplicationData path plus company and product names and creates the folder
        /// when it is absent; the lock keeps the check and the create together against other code
        /// in this process that locks on the same type.
        /// </summary>
        static string GetFileSystemPath(Environment.SpecialFolder folder)
        {
            string path = String.Format("{0}\\{1}\\{2}",
                                       Environment.GetFolderPath(folder),
                                       Application.CompanyName,
                                       Application.ProductName);
            lock (typeof(Application))
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
            }
            return path;
        }
        /// <summary>
        /// Each call opens the log, writes one "timestamp,message" line in Shift_JIS and closes it
        /// again, so nothing stays buffered between messages.
        /// </summary>
        void OutputLogMessage(String message, bool appendMode = true)
        {
            StreamWriter sw = new StreamWriter(logFileName, appendMode, Encoding.GetEncoding("Shift_JIS"));
            sw.Write(DateTime.Now.ToString() + "," + message + "\r\n");
            sw.Close();
        }
        /// <summary>
        /// Returns the full path of an existing file, or "" for an empty name, a missing file
        /// (which is logged) or an .xls, .xlsx or .exe extension; the extension test is
        /// case-sensitive, so ".XLSX" passes.
        /// </summary>
        string CheckCsvFile(string wfile)
        {
            if (wfile == "") return "";
            string ext = Path.GetExtension(wfile);
            if (ext == ".xls" || ext == ".xlsx" || ext == ".exe") return "";
            string file = Path.GetFullPath(wfile);
            if (!File.Exists(file))
            {
                OutputLogMessage("[Warning]ファイルが存在しません:" + file);
                return "";
            }
            return file;
        }

        /// <summary>
        /// Runs as the form's Load handler and again from ConvertForm_DragDrop, with csvFileList
        /// choosing settings mode or batch mode.
        /// </summary>
        private void ConvertForm_Load(object sender, EventArgs e)
        {
            isCancelFlag = false;
            if (csvFileList.Count == 0)
            {
                progressBar1.Visible = false;
                System.Diagnostics.FileVersionInfo ver = System.Diagnostics.FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
                this.Text = iniSectionName + " ver " + ver.FileVersion + " - オプション設定";
                if (isFreezeFlag) freezeCheckBox.Checked = true;
                if (isWidthFlag) widthCheckBox.Checked = true;
                if (isSpaceFlag) spaceCheckBox.Checked = true;
                if (isFolderFlag) folderCheckBox.Checked = true;

                if (isAllStrFlag)
                {
                    allstrCheckBox.Checked = true;
                    columnListBox.Enabled = false;
                    addButton.Enabled = false;
                    delButton.Enabled = false;
                }

                // Skipping "" keeps the list empty when the ColumnList setting is empty.
                foreach (string item in columnNames)
                {
                    if (item == "")
                    {
                        continue;
                    }
                    columnListBox.Items.Add(item);
                }
            }
            else
            {
                // KeyPreview is flipped rather than set; from the designer's false it becomes
                // true, so Escape reaches ConvertForm_KeyDown whichever control has focus.
                KeyPreview = !KeyPreview;
                progressBar1.Parent = this;
                progressBar1.Location = new System.Drawing.Point(0, 0);
                // The bar fills the whole client area, and the settings controls are hidden.
                progressBar1.Size = new System.Drawing.Size(350, 26);
                progressBar1.Visible = true;
                this.ClientSize = progressBar1.Size;
                this.groupBox1.Visible = false;
                this.label1.Visible = false;
                // Mono maps a form only after its Load, and Show alone changes nothing while
                // Load runs; hiding first lets Show put the window on screen now.
                this.Hide();
                this.Show();

                fileCount = 1;
                foreach(string csvFileName in csvFileList)
                {
                    UpdateFormTitle(csvFileName, "変換中");
                    progressBar1.Value = 0;
                    this.Refresh();

                    Encoding enc = GetEncoding(csvFileName);
                    // A file that cannot be read is skipped; the batch goes on with the next one.
                    if (enc == null || !AnalyzeCsvFile(csvFileName, enc)) { fileCount = fileCount + 1; continue; }
                    // Minimum stays at the ProgressBar default, so the bar runs over records.
                    progressBar1.Maximum = maxRecordCount;
                    progressBar1.Refresh();
                    CreateExcelFile(csvFileName, enc);
                    if (isCancelFlag)
                    {
                        OutputLogMessage("[Warning]ユーザー指示により処理を中止しました");
                        break;
                    }
                    fileCount = fileCount + 1;
                }
                // Setting the flag first lets ConvertForm_FormClosing allow this Close, which
                // would otherwise be refused as a cancel request while the bar is visible.
                isCancelFlag = true;
                Close();
                OutputLogMessage(iniSectionName + " 終了");
            }
        }

        void UpdateFormTitle(string filename, string state)
        {
            // Example: the second of five files gives "(2/5) sales.csv <state> - CSV to Excel".
            this.Text = "(" + fileCount.ToString() + "/" + csvFileList.Count.ToString() + ") " + Path.GetFileName(filename) + " " + state + " - " + iniSectionName;            
        }

        /// <summary>
        /// Reads at most the first 1024 bytes, or the whole file when it is shorter, and lets
        /// FileUtils.GetEncode choose; a null result is logged and makes Load skip the file.
        /// </summary>
        Encoding GetEncoding(string csvFileName)
        {
            OutputLogMessage("CSVファイル文字コード取得開始:" + csvFileName);
            FileStream fs = new FileStream(csvFileName, FileMode.Open, FileAccess.Read);
            int size = 1024;
            if (fs.Length < size) size = (int)fs.Length;
            byte[] bytes = new byte[size];
            fs.Read(bytes, 0, size);
            fs.Close();
            Encoding enc = FileUtils.GetEncode(bytes);
            if (enc == null)
            {
                OutputLogMessage("[Warning]ファイルの文字コードが不明です");
                return null;
            }
            OutputLogMessage("CSVファイル文字コード取得終了:" + enc.ToString());
            return enc;
        }

        /// <summary>
        /// Reads the whole file once, counting records and keeping the first and the last; returns
        /// false for an empty file or when reading throws.
        /// </summary>
        bool AnalyzeCsvFile(string csvFileName, Encoding enc)
        {
            string firstRecord = "";
            string lastRecord = "";

            OutputLogMessage("CSVファイル分析開始");
            using (StreamReader sr = new StreamReader(csvFileName, enc))
            {
                try
                {
                    maxRecordCount = 0;
                    if (sr.EndOfStream)
                    {
                        OutputLogMessage("[Warning]ファイルサイズが0バイトです");
                        return false;
                    }
                    firstRecord = sr.ReadLine();
                    // A line with an odd number of double quotes ends inside a quoted field, so
                    // following lines are joined with "\n" until the count is even or the stream
                    // ends. Example: 1,"a then b",2 holds two quotes in total and forms one
                    // record.
                    while (MyExtensions.CharCount(firstRecord, '"') % 2 == 1 && !sr.EndOfStream)
                    {
                        firstRecord += "\n" + sr.ReadLine();
                    }
                    maxRecordCount = 1;
                    while (!sr.EndOfStream)
                    {
                        lastRecord = sr.ReadLine();
                        while (MyExtensions.CharCount(lastRecord, '"') % 2 == 1 && !sr.EndOfStream)
                        {
                            lastRecord += "\n" + sr.ReadLine();
                        }
                        maxRecordCount++;
                    }
                }
                catch (Exception e)
                {
                    OutputLogMessage("[Error]" + e.Message);
                    return false;
                }
            }
            // The delimiter is whichever splits the first and last records into more pieces, and a
            // tie goes to comma. Example: "a,b,c" and "1,2,3" give 3+3 comma pieces against 1+1
            // tab pieces, so comma wins. With a single record lastRecord is "", which adds 1 to each
            // side.
            if (firstRecord.Split(',').Length + lastRecord.Split(',').Length < firstRecord.Split('\t').Length + lastRecord.Split('\t').Length) delimiter = '\t';
            else delimiter = ',';

            // Headers are split on the bare delimiter without quote handling.
            String[] headers = firstRecord.Split(delimiter);
            columnTypes = new String[headers.Length];
            for (int i = 0; i < headers.Length; i++)
            {
                // Example: with columnNames {"ID"}, a header "CustomerID" gets "@" and "Name" gets
                // "g"; with the all-text option every column gets "@" and columnNames is not
                // consulted.
                if (isAllStrFlag) columnTypes[i] = "@";
                else
                {
                    columnTypes[i] = "g";
                    foreach (string item in columnNames)
                    {
                        if (item != "" && headers[i].Contains(item))
                        {
                            columnTypes[i] = "@";
                            break;
                        }
                    }
                }
            }
            OutputLogMessage("CSVファイル分析終了:総行数=" + maxRecordCount.ToString() + " 区切り文字=" + ((delimiter == '\t') ? "Tab" : "Comma"));
            return true;
        }

        private void CreateExcelFile(string csvFileName, Encoding enc)
        {
            string sheetName = Path.GetFileNameWithoutExtension(csvFileName);
            OutputLogMessage("Excelファイル作成開始");
            // The workbook goes beside the source file under the same base name, and any existing
            // .xlsx there is deleted first.
            string excelFileName = Path.GetDirectoryName(csvFileName) + "\\" + sheetName + ".xlsx";
            if (File.Exists(excelFileName)) File.Delete(excelFileName);
            FileInfo excelFile = new FileInfo(excelFileName);
            using (OfficeOpenXml.ExcelPackage pack = new OfficeOpenXml.ExcelPackage(excelFile))
            {
                // Excel allows at most 31 characters in a sheet name, so longer file names are
                // cut.
                if (sheetName.Length > 31) sheetName = sheetName.Substring(0, 31);
                OfficeOpenXml.ExcelWorksheet sheet = pack.Workbook.Worksheets.Add(sheetName);
                using (StreamReader sr = new StreamReader(csvFileName, enc))
                {
                    OutputLogMessage("CSVファイル変換中...");
                    // Each match is one field plus its trailing delimiter: a quoted field with
                    // doubled quotes inside, or a run without the delimiter. The comma form drops
                    // blanks before any field and around a quoted one. Example: a, "x,""y""" ,3
                    // gives a, then "x,""y""", then 3.
                    Regex commaPattern = new Regex("\\s*(\"(?:[^\"]|\"\")*\"|[^,]*)\\s*,");
                    Regex tabPattern = new Regex("(\"(?:[^\"]|\"\")*\"|[^\t]*)\t");
                    int currentPercentage = 0;
                    for (int line = 0; line < maxRecordCount; line++)
                    {
                        try
                        {
                            string record = sr.ReadLine();
                            while (MyExtensions.CharCount(record, '"') % 2 == 1 && !sr.EndOfStream)
                            {
                                record += "\n" + sr.ReadLine();
                            }
                            // Appending the delimiter lets the last field match, since both
                            // patterns require one after every field.
                            record += delimiter;

                            ArrayList list = new ArrayList();
                            Match m = (delimiter == ',') ? commaPattern.Match(record) : tabPattern.Match(record);
                            for (; m.Success; m = m.NextMatch())
                            {
                                string v = m.Groups[1].Value;
                                // Only a field both starting and ending with a quote is unwrapped,
                                // and its doubled quotes become single ones, so "x,""y""" becomes
                                // x,"y".
                                if (v.StartsWith("\"") && v.EndsWith("\""))
                                {
                                    v = v.Substring(1, v.Length - 2);
                                    v = v.Replace("\"\"", "\"");
                                }
                                list.Add(v);
                            }
                            list.TrimToSize();
                            // A record with more fields than the header grows the array; the new
                            // entries are null, not "@", so those columns may hold numbers.
                            if (list.Count > columnTypes.Length) Array.Resize(ref columnTypes, list.Count);
                            for (int i=0;i<list.Count;i++)
                            {
                                string s = list[i].ToString();
                                // Empty fields leave their cell unset.
                                if (s == "") continue;
                                if (isSpaceFlag)
                                {
                                    // ASCII and ideographic spaces are trimmed in any mix.
                                    s = s.Trim(' ', '　');
                                }
                                decimal n;
                                // decimal.TryParse accepts the current culture's number forms, so
                                // "00123" is stored as 123 unless its column is "@".
                                if (columnTypes[i] != "@" && decimal.TryParse(s, out n)) sheet.Cells[line + 1, i + 1].Value = n;
                                else sheet.Cells[line + 1, i + 1].Value = s;
                            }
                            // Progress is redrawn only when the whole percentage rises. Example:
                            // with 250 records, index 2 gives 3/250 = 1.2%, so 1%, and the next
                            // update waits for index 4 at 2%.
                            if (currentPercentage < (int)(((double)(line + 1) / maxRecordCount) * 100))
                            {
                                if (line + 1 < maxRecordCount)
                                {
                                    // Value is set one above the target and then back; on the last
                                    // record Maximum is raised by one first so the higher value
                                    // stays in range, then restored.
                                    progressBar1.Value = line + 2;
                                    progressBar1.Value = line + 1;
                                }
                                else
                                {
                                    progressBar1.Maximum = progressBar1.Maximum + 1;
                                    progressBar1.Value = line + 2;
                                    progressBar1.Value = line + 1;
                                    progressBar1.Maximum = progressBar1.Maximum - 1;
                                }
                                progressBar1.Refresh();
                                currentPercentage = (int)(((double)(line + 1) / maxRecordCount) * 100);
                                // DoEvents lets the Escape and closing handlers run; a cancel
                                // returns before pack.Save, so no workbook is written for this
                                // file.
                                Application.DoEvents();
                                if (isCancelFlag) return;
                            }
                        }
                        catch (Exception e)
                        {
                            // Any exception abandons the file unsaved after logging its 1-based
                            // record number; Load then goes on with the next file.
                            OutputLogMessage("[Error]" + (line + 1).ToString()+ "行目: " + e.Message);
                            return;
                        }
                    }
                }

                UpdateFormTitle(excelFileName, "書式設定中");

                OutputLogMessage("Excelファイル書式設定中...");
                // The range A:XFD spans every column of a sheet, so the font applies to all cells.
                sheet.Cells["A:XFD"].Style.Font.Name = "ＭＳ Ｐゴシック";

                // FreezePanes(2, 1) keeps row 1, the header, visible while scrolling.
                if (isFreezeFlag) sheet.View.FreezePanes(2, 1);

                if (isWidthFlag)
                {
                    // columnTypes.Length includes columns added for records wider than the header.
                    for (int i = 1; i <= columnTypes.Length; i++) sheet.Column(i).AutoFit();
                }

                UpdateFormTitle(excelFileName, "保存中");

                OutputLogMessage("Excelファイル保存中...");
                pack.Save();

                OutputLogMessage("Excelファイル作成終了:" + excelFileName);
            }
        }

        private void ConvertForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // A Yes answer only sets the flag; conversion stops at its next progress update or
                // after the current file.
                if(MessageBox.Show(this, "変換処理を中断し終了しますか？", iniSectionName, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.Yes) isCancelFlag = true;
            }
        }

        private void ConvertForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While the bar is visible and no cancel is pending, a close request is refused and
            // turned into a cancel, and Load closes the form itself once the loop stops. In
            // settings mode the bar is hidden and closing goes ahead.
            if (progressBar1.Visible && !isCancelFlag)
            {
                isCancelFlag = true;
                e.Cancel = true;
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            InputBoxResult result = InputBox.Show("文字列にしたい列名（の一部）を入力してください", iniSectionName, "",
                                                  new InputBoxValidatingHandler(inputBox_Validating));

            if (!result.OK)
            {
                return;
            }
            // inputBox_Validating already rejects blank text, and this check also covers an empty
            // result.
            if (result.Text == "")
            {
                MessageBox.Show(this, "文字列が指定されていません", iniSectionName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                columnListBox.Items.Add(result.Text);
            }
        }

        private void delButton_Click(object sender, EventArgs e)
        {
            if (columnListBox.SelectedIndex < 0) return;
            columnListBox.Items.RemoveAt(columnListBox.SelectedIndex);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            isFreezeFlag = freezeCheckBox.Checked;
            isWidthFlag = widthCheckBox.Checked;
            isSpaceFlag = spaceCheckBox.Checked;
            isFolderFlag = folderCheckBox.Checked;
            isAllStrFlag = allstrCheckBox.Checked;
            List<String> list = new List<string>();
            foreach (var item in columnListBox.Items)
                list.Add(item.ToString());
            columnNames = list.ToArray();

            // With the folder option off, the program-folder .ini is deleted so that the
            // constructor's lookup falls through to the per-user file on the next start.
            iniFileName = Application.StartupPath + "\\" + Application.ProductName + ".ini";
            if (!isFolderFlag)
            {
                if (File.Exists(iniFileName)) File.Delete(iniFileName);
                iniFileName = GetFileSystemPath(Environment.SpecialFolder.ApplicationData) + "\\" + Application.ProductName + ".ini";
            }
            InifileUtils ini = new InifileUtils(iniFileName);
            ini.setValue(iniSectionName, "WinFrameFlg", isFreezeFlag ? "1" : "0");
            ini.setValue(iniSectionName, "ColumnWideFlg", isWidthFlag ? "1" : "0");
            ini.setValue(iniSectionName, "SpaceDelFlg", isSpaceFlag ? "1" : "0");
            ini.setValue(iniSectionName, "AllStrFlg", isAllStrFlag ? "1" : "0");
            // The constructor splits this value on commas again.
            ini.setValue(iniSectionName, "ColumnList", String.Join(",", columnNames));
            Close();
        }

        private void inputBox_Validating(object sender, InputBoxValidatingArgs e)
        {
            if (e.Text.Trim().Length == 0)
            {
                e.Cancel = true;
                e.Message = "Required";
            }
        }

        private void LogFileOpenButton_Click(object sender, EventArgs e)
        {
            // The path is quoted so Notepad gets it as one argument even when it contains spaces.
            System.Diagnostics.Process.Start("NOTEPAD.EXE", "\"" + logFileName + "\"");
        }

        private void allstrCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Mirrors the disabling Load applies when the all-text option is set.
            columnListBox.Enabled = !allstrCheckBox.Checked;
            addButton.Enabled = !allstrCheckBox.Checked;
            delButton.Enabled = !allstrCheckBox.Checked;
        }

        private void ConvertForm_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
                // Tag keeps the current title so ConvertForm_DragLeave can restore it.
                this.Tag = this.Text;
                this.Text = "CSVファイルを画面上にドロップすると変換を開始します。";
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void ConvertForm_DragLeave(object sender, EventArgs e)
        {
            this.Text = (string)this.Tag;
        }

        private void ConvertForm_DragDrop(object sender, DragEventArgs e)
        {
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            // Dropped names are added without the CheckCsvFile filter, and Load is run again to
            // start batch mode.
            foreach(string filename in files) csvFileList.Add(filename);
            ConvertForm_Load(null, null);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; it also sets AllowDrop and connects the Load, FormClosing, KeyDown and
        /// drag handlers that drive both modes.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertForm));
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.spaceCheckBox = new System.Windows.Forms.CheckBox();
            this.widthCheckBox = new System.Windows.Forms.CheckBox();
            this.freezeCheckBox = new System.Windows.Forms.CheckBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.columnListBox = new System.Windows.Forms.ListBox();
            this.addButton = new System.Windows.Forms.Button();
            this.delButton = new System.Windows.Forms.Button();
            this.LogFileOpenButton = new System.Windows.Forms.Button();
            this.folderCheckBox = new System.Windows.Forms.CheckBox();
            this.allstrCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(156, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "文字列として扱う列名（の一部）";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.spaceCheckBox);
            this.groupBox1.Controls.Add(this.widthCheckBox);
            this.groupBox1.Controls.Add(this.freezeCheckBox);
            this.groupBox1.Location = new System.Drawing.Point(202, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(163, 100);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Excelの外観設定";
            // 
            // spaceCheckBox
            // 
            this.spaceCheckBox.AutoSize = true;
            this.spaceCheckBox.Location = new System.Drawing.Point(13, 70);
            this.spaceCheckBox.Name = "spaceCheckBox";
            this.spaceCheckBox.Size = new System.Drawing.Size(129, 16);
            this.spaceCheckBox.TabIndex = 7;
            this.spaceCheckBox.Text = "前後のスペースを除去";
            this.spaceCheckBox.UseVisualStyleBackColor = true;
            // 
            // widthCheckBox
            // 
            this.widthCheckBox.AutoSize = true;
            this.widthCheckBox.Location = new System.Drawing.Point(13, 46);
            this.widthCheckBox.Name = "widthCheckBox";
            this.widthCheckBox.Size = new System.Drawing.Size(105, 16);
            this.widthCheckBox.TabIndex = 6;
            this.widthCheckBox.Text = "列幅を自動調整";
            this.widthCheckBox.UseVisualStyleBackColor = true;
            // 
            // freezeCheckBox
            // 
            this.freezeCheckBox.AutoSize = true;
            this.freezeCheckBox.Location = new System.Drawing.Point(13, 22);
            this.freezeCheckBox.Name = "freezeCheckBox";
            this.freezeCheckBox.Size = new System.Drawing.Size(113, 16);
            this.freezeCheckBox.TabIndex = 5;
            this.freezeCheckBox.Text = "ウィンドウ枠の固定";
            this.freezeCheckBox.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(209, 240);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "キャンセル";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(290, 240);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // columnListBox
            // 
            this.columnListBox.FormattingEnabled = true;
            this.columnListBox.ItemHeight = 12;
            this.columnListBox.Location = new System.Drawing.Point(12, 27);
            this.columnListBox.Name = "columnListBox";
            this.columnListBox.Size = new System.Drawing.Size(141, 172);
            this.columnListBox.TabIndex = 2;
            // 
            // addButton
            // 
            this.addButton.Location = new System.Drawing.Point(17, 205);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(65, 23);
            this.addButton.TabIndex = 3;
            this.addButton.Text = "追加(&A)";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // delButton
            // 
            this.delButton.Location = new System.Drawing.Point(88, 205);
            this.delButton.Name = "delButton";
            this.delButton.Size = new System.Drawing.Size(65, 23);
            this.delButton.TabIndex = 4;
            this.delButton.Text = "削除(&D)";
            this.delButton.UseVisualStyleBackColor = true;
            this.delButton.Click += new System.EventHandler(this.delButton_Click);
            // 
            // LogFileOpenButton
            // 
            this.LogFileOpenButton.Location = new System.Drawing.Point(209, 168);
            this.LogFileOpenButton.Name = "LogFileOpenButton";
            this.LogFileOpenButton.Size = new System.Drawing.Size(156, 23);
            this.LogFileOpenButton.TabIndex = 8;
            this.LogFileOpenButton.Text = "ログファイルを開く(&L)";
            this.LogFileOpenButton.UseVisualStyleBackColor = true;
            this.LogFileOpenButton.Click += new System.EventHandler(this.LogFileOpenButton_Click);
            // 
            // folderCheckBox
            // 
            this.folderCheckBox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.folderCheckBox.Location = new System.Drawing.Point(202, 129);
            this.folderCheckBox.Name = "folderCheckBox";
            this.folderCheckBox.Size = new System.Drawing.Size(163, 33);
            this.folderCheckBox.TabIndex = 9;
            this.folderCheckBox.Text = "設定ファイルの保存先をプログラムと同じフォルダにする";
            this.folderCheckBox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.folderCheckBox.UseVisualStyleBackColor = true;
            // 
            // allstrCheckBox
            // 
            this.allstrCheckBox.AutoSize = true;
            this.allstrCheckBox.Location = new System.Drawing.Point(17, 240);
            this.allstrCheckBox.Name = "allstrCheckBox";
            this.allstrCheckBox.Size = new System.Drawing.Size(157, 16);
            this.allstrCheckBox.TabIndex = 8;
            this.allstrCheckBox.Text = "全ての列を文字列として扱う";
            this.allstrCheckBox.UseVisualStyleBackColor = true;
            this.allstrCheckBox.CheckedChanged += new System.EventHandler(this.allstrCheckBox_CheckedChanged);
            // 
            // ConvertForm
            // 
            this.AcceptButton = this.okButton;
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(377, 275);
            this.Controls.Add(this.allstrCheckBox);
            this.Controls.Add(this.folderCheckBox);
            this.Controls.Add(this.LogFileOpenButton);
            this.Controls.Add(this.delButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.columnListBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConvertForm";
            this.Text = "ConvertForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConvertForm_FormClosing);
            this.Load += new System.EventHandler(this.ConvertForm_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ConvertForm_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ConvertForm_DragEnter);
            this.DragLeave += new System.EventHandler(this.ConvertForm_DragLeave);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ConvertForm_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox spaceCheckBox;
        private System.Windows.Forms.CheckBox widthCheckBox;
        private System.Windows.Forms.CheckBox freezeCheckBox;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.ListBox columnListBox;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button delButton;
        private System.Windows.Forms.Button LogFileOpenButton;
        private System.Windows.Forms.CheckBox folderCheckBox;
        private System.Windows.Forms.CheckBox allstrCheckBox;
    }
}
