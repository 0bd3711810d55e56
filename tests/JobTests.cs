/*
 * Drives the program through each user-facing path: a separate mono process converting files named
 * on the command line, the options dialog, the column list edited through InputBox, the log handed
 * to an external viewer, dropped files, and stopping a long conversion. Each test prepares input
 * and settings in the folder TestBase gives it. Run then performs the steps on the live form, one
 * timer tick each. Results are checked in the xlsx files with EPPlus, in the .ini through
 * InifileUtils, and in the log text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using OfficeOpenXml;
using Xunit;

namespace csv2excel.Tests
{
    /// <summary>One test for each job of shared/JOBS.md.</summary>
    public class JobTests : TestBase
    {
        [Fact]
        public void J1_ConvertsFilesNamedOnTheCommandLine()
        {
            // The folder is built from the XDG_CONFIG_HOME set by TestBase, which the child
            // process inherits.
            string settings = Path.Combine(Dir, "config", "csv2excel", "csv2excel");
            Directory.CreateDirectory(settings);
            File.WriteAllText(Path.Combine(settings, "csv2excel.ini"),
                              "[CSV to Excel]\r\nWinFrameFlg=1\r\nColumnWideFlg=1\r\nSpaceDelFlg=1\r\nColumnList=コード\r\n", ShiftJis);
            // Row 2 holds a quoted comma and doubled quotes. Row 3 holds a line break inside
            // quotes and an amount padded with an ordinary and a full-width space.
            Write("data.csv", "顧客コード,名前,金額\r\n00123,\"山田, \"\"太郎\"\"\",1500\r\n00456,\"複数\r\n行\",\" 2.5　\"\r\n", ShiftJis);
            Directory.CreateDirectory(Path.Combine(Dir, "sub"));
            Write("sub/other.tsv", "a\tb,c\r\n1\t2\r\n", new UTF8Encoding(false));

            // The pattern is passed quoted and without a shell, so the program has to expand it
            // itself, while missing.csv should only be logged.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(ConvertForm).Assembly.Location + "\" data.csv \"sub/*.tsv\" missing.csv");
            start.UseShellExecute = false;
            start.WorkingDirectory = Dir;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // The window is expected to close by itself after the last file.
            using (Process program = Process.Start(start)) Assert.True(program.WaitForExit(60000), "the window did not close");

            using (ExcelPackage pack = new ExcelPackage(new FileInfo(Path.Combine(Dir, "data.xlsx"))))
            {
                ExcelWorksheet sheet = pack.Workbook.Worksheets["data"];
                // Column 1's header contains the ColumnList entry and keeps its leading zeros as
                // text, while the plain amount becomes the number 1500.
                Assert.Equal("00123", sheet.Cells[2, 1].Value);
                Assert.Equal("山田, \"太郎\"", sheet.Cells[2, 2].Value);
                Assert.Equal(1500.0, sheet.Cells[2, 3].Value);
                // The CRLF inside quotes comes back as a single line feed, and SpaceDelFlg trims
                // both spaces around 2.5.
                Assert.Equal("複数\n行", sheet.Cells[3, 2].Value);
                Assert.Equal(2.5, sheet.Cells[3, 3].Value);
                // WinFrameFlg=1 leaves a frozen pane in the sheet XML.
                Assert.Contains("state=\"frozen\"", sheet.WorksheetXml.OuterXml);
            }
            using (ExcelPackage pack = new ExcelPackage(new FileInfo(Path.Combine(Dir, "sub", "other.xlsx"))))
            {
                ExcelWorksheet sheet = pack.Workbook.Worksheets["other"];
                // In a .tsv only tabs split fields, so the comma stays in the text.
                Assert.Equal("b,c", sheet.Cells[1, 2].Value);
                Assert.Equal(2.0, sheet.Cells[2, 2].Value);
            }
            string log = File.ReadAllText(Path.Combine(settings, "csv2excel.log"), ShiftJis);
            Assert.Contains("[Warning]ファイルが存在しません:" + Path.Combine(Dir, "missing.csv"), log);
            Assert.Contains("CSV to Excel 終了", log);
        }

        [Fact]
        public void J2_OptionsDialogShowsAndSavesTheSettings()
        {
            // ColumnWideFlg and SpaceDelFlg are left out, so they should show unchecked and be
            // saved as 0.
            string ini = SettingsFile(".ini");
            File.WriteAllText(ini, "[CSV to Excel]\r\nWinFrameFlg=1\r\nColumnList=ID,電話\r\n", ShiftJis);
            ConvertForm form = new ConvertForm(new string[0]);
            Run(form, () =>
            {
                Assert.True(Find<CheckBox>(form, "freezeCheckBox").Checked);
                Assert.False(Find<CheckBox>(form, "widthCheckBox").Checked);
                Assert.Equal(new object[] { "ID", "電話" }, Find<ListBox>(form, "columnListBox").Items.Cast<object>());
                Find<CheckBox>(form, "widthCheckBox").Checked = true;
                Find<Button>(form, "okButton").PerformClick();
            });
            InifileUtils saved = new InifileUtils(ini);
            Assert.Equal("1", saved.getValueString("CSV to Excel", "ColumnWideFlg"));
            Assert.Equal("0", saved.getValueString("CSV to Excel", "SpaceDelFlg"));
            Assert.Equal("ID,電話", saved.getValueString("CSV to Excel", "ColumnList"));

            // The next start shows what was saved, and Cancel saves nothing.
            form = new ConvertForm(new string[0]);
            Run(form, () =>
            {
                Assert.True(Find<CheckBox>(form, "widthCheckBox").Checked);
                Find<CheckBox>(form, "freezeCheckBox").Checked = false;
                Find<Button>(form, "cancelButton").PerformClick();
            });
            // The freeze box was unchecked before Cancel, yet the stored flag is still 1.
            Assert.Equal("1", saved.getValueString("CSV to Excel", "WinFrameFlg"));
        }

        [Fact]
        public void J3_TextColumnListIsEditedThroughTheInputBox()
        {
            ConvertForm form = new ConvertForm(new string[0]);
            ListBox list = Find<ListBox>(form, "columnListBox");
            // Each step is a separate action because the add button opens a modal InputBox that
            // only a later tick can reach.
            Run(form,
                () => Find<Button>(form, "addButton").PerformClick(),
                () =>
                {
                    Form box = OpenForm(f => f is InputBox);
                    // An empty entry is refused: the message appears and the box stays open.
                    box.AcceptButton.PerformClick();
                    Assert.Equal("Required", Find<Label>(box, "messageLabel").Text);
                    Assert.True(box.Visible);
                    box.Controls.OfType<TextBox>().Single().Text = "コード";
                    box.AcceptButton.PerformClick();
                },
                () => Find<Button>(form, "addButton").PerformClick(),
                () =>
                {
                    Form box = OpenForm(f => f is InputBox);
                    box.Controls.OfType<TextBox>().Single().Text = "名前";
                    ((Button)box.CancelButton).PerformClick();
                },
                () =>
                {
                    // Only the accepted entry was added, and the cancelled one was dropped.
                    Assert.Equal(new object[] { "コード" }, list.Items.Cast<object>());
                    list.SelectedIndex = 0;
                    Find<Button>(form, "delButton").PerformClick();
                    Assert.Empty(list.Items);
                    Find<CheckBox>(form, "allstrCheckBox").Checked = true;
                    Assert.False(list.Enabled || Find<Button>(form, "addButton").Enabled || Find<Button>(form, "delButton").Enabled);
                    // Closing the form ends Run before its 60-second deadline.
                    form.Close();
                });
        }

        [Fact]
        public void J4_LogFileIsHandedWholeToNotepad()
        {
            File.WriteAllText(SettingsFile(".log"), "12/13/2026 10:00:00,CSV to Excel 終了\r\n", ShiftJis);
            // A NOTEPAD.EXE ahead of stubs/ on PATH keeps what the stand-in shows.
            string bin = Path.Combine(Dir, "bin");
            string shown = Path.Combine(Dir, "shown.txt");
            Directory.CreateDirectory(bin);
            // The script runs the repository's stubs/NOTEPAD.EXE with the same arguments and
            // captures its output in shown.txt.
            File.WriteAllText(Path.Combine(bin, "NOTEPAD.EXE"),
                              "#!/bin/sh\n\"" + Path.Combine(RepoFolder(), "stubs", "NOTEPAD.EXE") + "\" \"$@\" > \"" + shown + "\"\n");
            Process.Start("chmod", "+x \"" + Path.Combine(bin, "NOTEPAD.EXE") + "\"").WaitForExit();
            // Putting bin first on PATH makes a lookup of NOTEPAD.EXE find this script.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));

            ConvertForm form = new ConvertForm(new string[0]);
            Run(form, () => { Find<Button>(form, "LogFileOpenButton").PerformClick(); form.Close(); });
            // The viewer runs apart from the form, so the test polls 100 times at 100 ms each,
            // about 10 seconds.
            for (int i = 0; i < 100 && !(File.Exists(shown) && File.ReadAllText(shown).Contains("終了")); i++) System.Threading.Thread.Sleep(100);
            // Equality, not Contains, proves the log was passed whole, line break included.
            Assert.Equal("12/13/2026 10:00:00,CSV to Excel 終了\r\n", File.ReadAllText(shown));
        }

        [Fact]
        public void J5_DroppedFilesAreConverted()
        {
            string csv = Write("dropped.csv", "a,b\r\n1,x\r\n", new UTF8Encoding(false));
            ConvertForm form = new ConvertForm(new string[0]);
            Run(form, () =>
            {
                string title = form.Text;
                DataObject data = new DataObject(DataFormats.FileDrop, new[] { csv });
                // Raise calls the protected handler as a real drag would, and entering shows the
                // drop prompt as the window title.
                Raise(form, "OnDragEnter", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None));
                Assert.Equal("CSVファイルを画面上にドロップすると変換を開始します。", form.Text);
                Raise(form, "OnDragLeave", EventArgs.Empty);
                Assert.Equal(title, form.Text);
                // After converting the dropped file the form must close by itself, since no step
                // is left to close it.
                Raise(form, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            });
            using (ExcelPackage pack = new ExcelPackage(new FileInfo(Path.Combine(Dir, "dropped.xlsx"))))
                Assert.Equal("x", pack.Workbook.Worksheets["dropped"].Cells[2, 2].Value);
        }

        [Fact]
        public void J6_RunningConversionStopsOnEscapeOrClose()
        {
            StringBuilder text = new StringBuilder("id,name\r\n");
            // 20000 rows keep the conversion running when the first tick arrives.
            for (int i = 0; i < 20000; i++) text.Append(i).Append(",name").Append(i).Append("\r\n");
            string csv = Write("big.csv", text.ToString(), new UTF8Encoding(false));
            string warning = "[Warning]ユーザー指示により処理を中止しました";

            ConvertForm form = new ConvertForm(new[] { csv });
            // Escape asks for confirmation in a message box, found by its form type name, and Yes
            // stops the conversion before any xlsx is written.
            Run(form,
                () => Raise(form, "OnKeyDown", new KeyEventArgs(Keys.Escape)),
                () => OpenForm(f => f.GetType().Name == "MessageBoxForm").Controls.OfType<Button>().Single(b => b.Text == "Yes").PerformClick());
            Assert.False(File.Exists(Path.Combine(Dir, "big.xlsx")));
            Assert.Contains(warning, File.ReadAllText(SettingsFile(".log"), ShiftJis));

            form = new ConvertForm(new[] { csv });
            // Closing the window mid-conversion must also stop it without writing output.
            Run(form, () => form.Close());
            Assert.False(File.Exists(Path.Combine(Dir, "big.xlsx")));
            Assert.Contains(warning, File.ReadAllText(SettingsFile(".log"), ShiftJis));
        }

        /// <summary>
        /// CallerFilePath supplies this file's compile-time path, and the two GetDirectoryName
        /// calls climb from tests/JobTests.cs to the repository folder.
        /// </summary>
        static string RepoFolder([CallerFilePath] string source = "")
        {
            return Path.GetDirectoryName(Path.GetDirectoryName(source));
        }
    }
}
