/*
 * Runs the DCRD.exe card export through UploadTests.Program and checks the CSV and image files it
 * writes. It also checks DococardService's argument parsing and a job XML round trip through
 * DococardSettingService. Rows reads a CSV as Shift_JIS and drops its first line, so the counts
 * compare card rows only.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Calnonor.Domain.Service;
using Xunit;

namespace Calnonor.Tests
{
    /// <summary>
    /// 010: 名刺情報取得ツール DCRD (スタンドインの名刺 C1 (画像あり, 2025-01-10), C2 (画像なし, 2025-06-20))
    /// </summary>
    public class DococardTests
    {
        private const string Account = "/USER:user01 /PASS:pass01 /CARDTYPE:SHARE /FORMAT:SMILE_LINK_CSV";

        private static string[] Rows(string csv) => File.ReadAllLines(csv, Encoding.GetEncoding("shift_jis")).Skip(1).ToArray();

        [Fact]
        public void ExportWritesTheCsvAndImagesAndClearsTheOldOutput()
        {
            // The output folder starts with images/old.png and result.csv. After the export only
            // the new card image is left in images, which shows the old output was cleared first.
            var output = StandIn.Folder("images/old.png", "result.csv");
            // /RESULT:result names the CSV result.csv, and /IMAGE makes the export write the card
            // that has an image into images.
            UploadTests.Program("DCRD.exe", $"{Account} \"/OUTPUT:{output}\" /RESULT:result /IMAGE");
            Assert.Equal(2, Rows(Path.Combine(output, "result.csv")).Length);
            Assert.Equal(new[] { "P1_山田太郎.png" }, Directory.GetFiles(Path.Combine(output, "images")).Select(Path.GetFileName).ToArray());
            Assert.Equal("PNG1", File.ReadAllText(Path.Combine(output, "images", "P1_山田太郎.png")));

            // Without /RESULT the CSV is named cards.csv. /SINCE keeps only cards dated after its
            // timestamp, so C1 drops out and only C2's row is left.
            UploadTests.Program("DCRD.exe", $"{Account} \"/OUTPUT:{output}\" /SINCE:20250301000000");
            Assert.Equal(new[] { "\"C2\",\"P2\",\"佐藤\",\"花子\",\"2025-06-20T08:15:00Z\"" }, Rows(Path.Combine(output, "cards.csv")));
        }

        [Fact]
        public void JobFileWrittenBySettingsServiceRuns()
        {
            var output = StandIn.Folder();
            var job = Path.Combine(output, "job.xml");
            // The argument string is split on spaces, so an output path containing a space would
            // break apart. The parsed setting is written as job.xml inside the output folder
            // itself.
            new DococardSettingService().WriteXml(new DococardService().SettingArgs((Account + " /OUTPUT:" + output).Split(' ')), job);
            UploadTests.Program("DCRD.exe", $"\"/JOB:{job}\" /USER:user01 /PASS:pass01");
            Assert.Equal(2, Rows(Path.Combine(output, "cards.csv")).Length);
        }

        [Fact]
        public void ArgumentsAreCheckedWithTheirMessages()
        {
            // Parses the space-split string and returns the message of the ArgumentException that
            // parsing must throw.
            string Message(string args) => Assert.ThrowsAny<ArgumentException>(() => new DococardService().SettingArgs(args.Split(' '))).Message;
            Assert.Null(new DococardService().SettingArgs(new[] { "/?" }));
            // The cases, in order, are a missing /OUTPUT, a missing /CARDTYPE, an unknown switch
            // and an unknown card type, each with its own message.
            Assert.Contains("「出力先フォルダパス」は必ず入力してください。", Message(Account));
            Assert.Contains("「取得名刺タイプ」は必ず入力してください。", Message("/USER:u /PASS:p /FORMAT:SMILE_LINK_CSV /OUTPUT:/tmp"));
            Assert.StartsWith("不正な引数が検出されました。", Message(Account + " /OUTPUT:/tmp /BOGUS"));
            Assert.StartsWith("不正な引数が検出されました。", Message("/USER:u /PASS:p /CARDTYPE:OTHER /FORMAT:SMILE_LINK_CSV /OUTPUT:/tmp"));
        }
    }
}
