/*
 * Helpers shared by the test classes: fixed credentials and an account setting built from them, a
 * listing of the cabinet keys below a prefix, and temporary local folders built from lists of
 * names. The static constructor runs before the first use of any member. It sets the working
 * directory and places the database file in the temp folder.
 */
using System;
using System.IO;
using System.Linq;
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Repositories.Net;

namespace Calnonor.Tests
{
    /// <summary>
    /// スタンドインサーバ (tests/run が起動する、user01/pass01 のキャビネット cab) を使うテストの補助
    /// </summary>
    public static class StandIn
    {
        public const string User = "user01";
        public const string Password = "pass01";

        static StandIn()
        {
            // コピーツールはローカルパスの両端の "/" を取り除くため、ルートから相対で解決させる (README 参照)。
            // SqliteService が複写するテンプレートDBは、テストでは出力フォルダから %TEMP% に置く
            Directory.SetCurrentDirectory("/");
            // Overwrites any copy left by an earlier run. If calnonor.db is missing next to the
            // test assembly, the first use of StandIn throws.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "calnonor.db"), Path.Combine(Path.GetTempPath(), "calnonor.db"), true);
        }

        public static ConfigSettingItem Account()
        {
            var setting = new ConfigSettingItem();
            setting.BasicItem.UserId = User;
            setting.BasicItem.Password = Password;
            return setting;
        }

        /// <summary>キャビネット上の prefix 以下のキー</summary>
        public static string[] Keys(string prefix)
        {
            // Lists every key in the bucket named by User and keeps those strictly below prefix,
            // made relative to it. Sorting them in ordinal order lets tests compare fixed arrays
            // whatever order the listing returns.
            var list = DocabOperator.GetInstance().GetBucketListAllData(Account(), User);
            return list.ListBucketResult.ContentsDataList.Values.Cast<ContentsData>().Select(c => c.Key)
                .Where(k => k.StartsWith(prefix) && k != prefix).Select(k => k.Substring(prefix.Length)).OrderBy(k => k, StringComparer.Ordinal).ToArray();
        }

        /// <summary>ファイルを持つ一時フォルダ (名前 → 内容)</summary>
        public static string Folder(params string[] files)
        {
            var root = Path.Combine(Path.GetTempPath(), "calnonor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            foreach (var file in files)
            {
                var path = Path.Combine(root, file);
                // Names ending in / become empty folders. Every other name becomes a file whose
                // content is its own name, with its parent folders created first, so
                // sub/deep/d.txt holds the text sub/deep/d.txt.
                if (file.EndsWith("/")) { Directory.CreateDirectory(path); continue; }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, file);
            }
            // Returns the unique root folder, which callers pass as the local path argument.
            return root;
        }
    }
}
