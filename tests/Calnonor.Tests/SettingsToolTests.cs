/*
 * Exercises the services and validators that the settings screens call, without showing any
 * dialog. Covered are a job saved as XML and reopened, the argument line rebuilt from it, the
 * cabinet tree listing, the notice check, and the validators for patterns, paths, accounts and
 * cabinet folders. Calls that need an account use StandIn.Account and the cabinet server.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Service;
using Calnonor.Validation;
using Xunit;

namespace Calnonor.Tests
{
    /// <summary>
    /// 004: 設定画面 (MainFrm, TreeViewFrm) が呼ぶサービスと検証 (ダイアログを出さない部分)
    /// </summary>
    public class SettingsToolTests
    {
        [Fact]
        public void SavedJobFileOpensWithTheSameSettingsAndRunsAsTheCopyToolArguments()
        {
            var path = Path.Combine(StandIn.Folder(), "CopySetting.xml");
            var job = new CopyToolService().SettingArgs(new[] { "/tmp", "DOCAB:cab/dir", "*.txt", "/USER:user01", "/PASS:pass01", "/MIR", "/XF", "a.log", "/FFT" });
            new ConfigSettingService().WriteXml(job, path);
            // The password itself must not appear in the saved job file.
            Assert.DoesNotContain("pass01", File.ReadAllText(path));

            var opened = new ConfigSettingService().ReadXml(path);
            var arguments = new StringBuilder();
            new ConfigSettingService().CreateArgument(opened, ref arguments);
            // CreateArgument quotes each value, adds /DIAG, and passes the account as /CRED
            // carrying the derived secret key instead of /PASS. /MIR and /XF stay unquoted, and
            // every item ends with a space.
            Assert.Equal("\"/tmp\" \"DOCAB:cab/dir\" \"*.txt\" \"/DIAG\" \"/USER:user01\" \"/CRED:QAP73bEHGkBOCUSM/R2eUC2qMScqppJDhNeGvuu5\" /MIR /XF \"a.log\" \"/FFT\" ", arguments.ToString());
            arguments.Clear();
            // Passing true as the third argument leaves /CRED out of the line.
            new ConfigSettingService().CreateArgument(opened, ref arguments, true);
            Assert.DoesNotContain("/CRED:", arguments.ToString());
        }

        [Fact]
        public void CabinetTreeListsCabinetsAndExpandsFolders()
        {
            var service = new ConfigSettingService(StandIn.Account());
            var bucket = service.GetBucketData();
            // A null prefix lists the top level of the bucket, where cab/ appears as a common
            // prefix.
            var top = service.GetOnlyHierarchyDocabListResult(bucket, null);
            Assert.Contains("cab/", top.ListCommonPrefixResult.CommonPrefixList.Values.Cast<CommonPrefix>().Select(p => p.Key));

            var name = Guid.NewGuid().ToString("N");
            // Creates a new, uniquely named folder under cab from an empty local folder. The
            // listing one level down must then show it with a trailing slash.
            Assert.True(Calnonor.Domain.Repositories.Net.DocabOperator.GetInstance().PutDirectoryObject(StandIn.Account(), bucket.BucketData.Name, "cab/" + name, StandIn.Folder()).IsSuccess);
            var below = service.GetOnlyHierarchyDocabListResult(bucket, "cab/");
            Assert.Contains("cab/" + name + "/", below.ListCommonPrefixResult.CommonPrefixList.Values.Cast<CommonPrefix>().Select(p => p.Key));
        }

        [Fact]
        public void NoNoticeMeansNoUpdate()
        {
            // With no notices on the server, the call still succeeds and returns an empty list.
            var result = new ConfigSettingService(StandIn.Account()).GetNoticeResult();
            Assert.True(result.IsSuccess);
            Assert.Empty(result.NoticeDatas);
        }

        [Fact]
        public void ValidatorsRefuseBadPatternsAccountsAndMissingCabinetFolders()
        {
            var message = string.Empty;
            // *.txt is accepted as a file pattern, but a pattern containing a slash is not. An
            // excluded name may include a backslash-separated subfolder, but not a wildcard. An
            // empty string from PathValidator means the path is valid.
            Assert.True(FileOptionValidator.Validate("*.txt", ref message));
            Assert.False(FileOptionValidator.Validate("a/b", ref message));
            Assert.StartsWith("不正な引数が検出されました。", message);
            Assert.True(ExcludeFileOptionValidator.Validate("sub\\a.txt", ref message));
            Assert.False(ExcludeFileOptionValidator.Validate("sub\\*.txt", ref message));
            Assert.Equal(string.Empty, PathValidator.Validate("result.csv", "出力ファイル", PathValidator.ValidateType.FilePath));
            Assert.NotEqual(RuleSetNames.ConfigSettings, RuleSetNames.DococardSettings);

            var wrong = StandIn.Account();
            wrong.BasicItem.Password = "wrong";
            DocabGetBucketResult bucket = null;
            // The wrong password fails the account check, yet the bucket result is still filled
            // in, with SignatureDoesNotMatch as its error case.
            Assert.False(AccountValidator.Validate(wrong, string.Empty, ref message, ref bucket));
            Assert.Equal(DocabErrorCase.SignatureDoesNotMatch, bucket.ErrorData.ErrorCase);

            // bucket is passed by ref and filled by each call, so it is cleared before the next
            // check.
            bucket = null;
            Assert.Equal("指定されたどこキャビフォルダが存在しませんでした。", ExistsDocabiFolderValiator.Validate(StandIn.Account(), "cab/" + Guid.NewGuid().ToString("N"), ref bucket));
            // An empty string means the folder exists, and cab is accepted without a trailing
            // slash.
            Assert.Equal(string.Empty, ExistsDocabiFolderValiator.Validate(StandIn.Account(), "cab", ref bucket));
        }
    }
}
