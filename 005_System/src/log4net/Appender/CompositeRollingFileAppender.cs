/*
 * A rolling file appender that turns its file path into an absolute one, starts the base appender
 * while ignoring its startup errors, and then deletes surplus backup files. The files considered
 * sit beside the log file and match "<name>.*.log", for example "app.log.*.log" for a File of
 * "logs\app.log". They are sorted by name, and those sorting first are removed until at most the
 * configured count remain.
 */
using System.Linq;
using System.IO;
using log4net.Appender;
using log4net.Core;

namespace log4net.Appender
{
    public class CompositeRollingFileAppender : RollingFileAppender
    {
        private int maxBackupFilesCount = 30;

        /// <summary>
        /// xmlで文字列渡されたmaxBackupFilesの整数化
        /// </summary>
        public string MaxBackupFiles
        {
            get { return this.maxBackupFilesCount.ToString(); }
            set
            {
                int count;
                // Text that does not parse keeps the previous count, so "abc" leaves the default
                // 30; a negative number such as "-1" turns pruning off.
                this.maxBackupFilesCount = int.TryParse(value, out count) ? count : this.maxBackupFilesCount;
            }
        }

        /// <summary>
        /// Log4netの設定値の評価
        /// </summary>
        public override void ActivateOptions()
        {
            // Taken before File is rewritten to a full path, because only the bare name is needed
            // to build the search pattern.
            var filename = Path.GetFileName(this.File);

            if (this.SecurityContext == null)
                this.SecurityContext = SecurityContextProvider.DefaultProvider.CreateSecurityContext(this);
            using (this.SecurityContext.Impersonate(this))
            {
                // ファイルパスを絶対パスに変換
                this.File = FileAppender.ConvertToFullPath(this.File.Trim());
            }
            try
            {
                base.ActivateOptions();
            }
            catch
            {
                // フォルダがなくてエラー発生したときは無視
            }
            // Pruning runs even when base activation failed.
            MaxBackupFilesOptions(filename);
        }


        /// <summary>
        /// ログファイルの保持数を設定
        /// </summary>
        /// <param name="fileName">出力先ログファイル名。フォルダ部を含まない、ファイル名のみの形式</param>
        private void MaxBackupFilesOptions(string fileName)
        {
            try
            {
                if (this.maxBackupFilesCount < 0) return;

                var fileInfo = new FileInfo(this.File);

                // パス配下のファイル取得
                var logFiles = fileInfo.Directory.GetFiles($"{fileName}.*.log", SearchOption.TopDirectoryOnly)
                                                 .OrderBy(x => x.Name)
                                                 .ToList();

                // 削除対象ファイルが作成数を超えているか
                var deleteCount = logFiles.Count - this.maxBackupFilesCount;
                // For example, 33 files with a count of 30 give deleteCount = 3, so the three
                // first-sorted files are deleted. When deleteCount is 0 the loop runs no times.
                if (deleteCount < 0) return;

                // 古いファイルから削除する
                for (var i = 0; i < deleteCount; i++)
                {
                    logFiles[i].Delete();
                }
            }
            catch
            {
                // nooop
            }
        }
    }
}
