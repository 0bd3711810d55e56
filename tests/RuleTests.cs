/*
 * Checks the rules the jobs rest on, one at a time. FileUtils.GetEncode must tell the encodings
 * apart, InifileUtils must read and write values, and the form must log and skip empty or
 * unreadable files and keep numbers as text when told to.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using OfficeOpenXml;
using Xunit;

namespace csv2excel.Tests
{
    /// <summary>The rules and error paths that the jobs rest on.</summary>
    public class RuleTests : TestBase
    {
        /// <summary>
        /// Kanji and katakana give each encoding distinct bytes.
        /// </summary>
        const string Japanese = "顧客コード,名前\r\n001,山田太郎\r\n";

        [Theory]
        [InlineData("shift_jis")]
        [InlineData("euc-jp")]
        [InlineData("iso-2022-jp")]
        [InlineData("utf-8")]
        public void GetEncodeTellsJapaneseEncodingsApart(string name)
        {
            Encoding expected = Encoding.GetEncoding(name);
            byte[] bytes = expected.GetBytes(Japanese);
            // The guess counts as right when decoding the bytes gives the text back.
            Assert.Equal(Japanese, FileUtils.GetEncode(bytes).GetString(bytes));
            // A sample that ends inside a character gives the same answer.
            Assert.Equal(expected.WebName, FileUtils.GetEncode(bytes.Take(bytes.Length - 3).ToArray()).WebName);
        }

        [Fact]
        public void GetEncodeReadsAsciiEmptyAndBomSamplesAndRefusesBinary()
        {
            byte[] ascii = Encoding.ASCII.GetBytes("a,b\\c~\r\n");
            // With no byte above 0x7F and no escape sequence the sample reads as UTF-8, which
            // decodes backslash and tilde unchanged.
            Assert.Equal("a,b\\c~\r\n", FileUtils.GetEncode(ascii).GetString(ascii));
            Assert.NotNull(FileUtils.GetEncode(new byte[0]));
            // The BOM bytes are themselves valid UTF-8, so they need no special case.
            Assert.Equal("utf-8", FileUtils.GetEncode(Encoding.UTF8.GetPreamble().Concat(new byte[] { 0x61 }).ToArray()).WebName);
            // 0x03 and 0x00 are control codes, so the first pass returns null.
            Assert.Null(FileUtils.GetEncode(new byte[] { 0x50, 0x4B, 0x03, 0x04, 0x00 }));
            // 0x80 starts no UTF-8, Shift_JIS or EUC-JP character, so IsUtf8 fails, both counters
            // return -1, and the result is null.
            Assert.Null(FileUtils.GetEncode(new byte[] { 0x41, 0x80, 0xFF, 0xFE }));
        }

        [Fact]
        public void IniValuesReadBackAndMissingOnesAreEmpty()
        {
            string path = Path.Combine(Dir, "test.ini");
            InifileUtils ini = new InifileUtils(path);
            Assert.Equal("", ini.getValueString("S", "K"));
            File.WriteAllText(path, "[Other]\r\nK=other\r\n\r\n[S]\r\nA=1\r\n", Encoding.GetEncoding("Shift_JIS"));
            // [S] has no K, so FindKey sets end to index 5, just past A=1, and the new line is
            // inserted there.
            ini.setValue("S", "K", "列名,電話");
            ini.setValue("S", "A", "0");
            // A section that is missing is appended at the end of the file together with its key.
            ini.setValue("New", "K", "x");

            InifileUtils again = new InifileUtils(path);
            Assert.Equal("列名,電話", again.getValueString("S", "K"));
            Assert.Equal("0", again.getValueString("S", "A"));
            // The K in [Other] is untouched because keys match only inside the requested section.
            Assert.Equal("other", again.getValueString("Other", "K"));
            Assert.Equal("x", again.getValueString("New", "K"));
            Assert.Equal("", again.getValueString("S", "Missing"));
            Assert.Equal("", again.getValueString("Missing", "K"));
        }

        [Fact]
        public void EmptyOrUnreadableFileIsLoggedAndSkipped()
        {
            string good = Write("good.csv", "a\r\n1\r\n", Encoding.ASCII);
            string empty = Write("empty.csv", "", Encoding.ASCII);
            string binary = Path.Combine(Dir, "binary.csv");
            File.WriteAllBytes(binary, new byte[] { 0x00, 0x01, 0x02 });
            // The bad file comes first and a good one after it, so the program must skip the bad
            // file and go on.
            foreach (var bad in new[] { Tuple.Create(empty, "[Warning]ファイルサイズが0バイトです"), Tuple.Create(binary, "[Warning]ファイルの文字コードが不明です") })
            {
                ConvertForm form = new ConvertForm(new[] { bad.Item1, good });
                // The next file is converted and the window closes by itself.
                Run(form);
                Assert.Contains(bad.Item2, File.ReadAllText(SettingsFile(".log"), ShiftJis));
                Assert.True(File.Exists(Path.Combine(Dir, "good.xlsx")));
                // Deleting the output lets the second pass prove that the good file is converted
                // again.
                File.Delete(Path.Combine(Dir, "good.xlsx"));
            }
        }

        [Fact]
        public void AllColumnsAsTextKeepsNumbersAsText()
        {
            // AllStrFlg=1 should keep 007 as text instead of the number 7.
            File.WriteAllText(SettingsFile(".ini"), "[CSV to Excel]\r\nAllStrFlg=1\r\n", ShiftJis);
            string csv = Write("codes.csv", "code\r\n007\r\n", Encoding.ASCII);
            ConvertForm form = new ConvertForm(new[] { csv });
            Run(form);
            using (ExcelPackage pack = new ExcelPackage(new FileInfo(Path.Combine(Dir, "codes.xlsx"))))
                Assert.Equal("007", pack.Workbook.Worksheets["codes"].Cells[2, 1].Value);
        }
    }
}
