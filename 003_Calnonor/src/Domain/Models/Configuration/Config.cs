/*
 * Holds the suite's settings: one process-wide instance read lazily from Config.xml beside the
 * assembly, plus runtime-only XmlIgnore values that the launching program sets afterwards from its
 * arguments. GetInstance loads under a lock so concurrent first callers share one object. If
 * XmlReadWriter returns null it throws FileNotFoundException, and the next call tries again.
 * Helper methods derive values from the raw properties: the effective host, the disallowed-name
 * check, a parsed date and executable paths resolved against the install folder.
 */
using Calnonor.Domain.Repositories.IO;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Calnonor.Domain.Models.Configuration
{
    /// <summary>
    /// システム設定。インストールフォルダの Config.xml (ルート要素 Config、設定ごとに1要素) から読み込む。
    /// プロセスに1つだけ存在し、どの種別で取得しても同じインスタンスを返す。
    /// </summary>
    [XmlRoot("Config")]
    public class Config
    {
        /// <summary>
        /// 実行中のシステム種別
        /// </summary>
        public enum SystemType
        {
            None,
            CopyTool,
            Configration,
        }

        /// <summary>設定ファイル名</summary>
        public const string ConfigFileName = "Config.xml";

        /// <summary>
        /// Guards the lazy load so two threads cannot both read the file and end up holding
        /// different instances.
        /// </summary>
        private static readonly object lockObject = new object();
        private static Config instance;

        /// <summary>
        /// Stays null until /WAIT: sets it, so WaitSecondHasValue can tell an explicit 0 from no
        /// value.
        /// </summary>
        private int? waitSecond;

        /// <summary>
        /// インスタンスを取得する。初回の読み込みは Config.xml から行う。
        /// </summary>
        /// <param name="type">実行中のシステム種別</param>
        public static Config GetInstance(SystemType type = SystemType.None)
        {
            lock (lockObject)
            {
                if (instance == null)
                {
                    // On a failed read, instance stays null, so a later call reads the file again
                    // instead of caching the failure.
                    instance = XmlReadWriter<Config>.ReadXml(Path.Combine(InstallDirectory, ConfigFileName));
                    if (instance == null)
                    {
                        throw new FileNotFoundException("設定ファイルが見つかりません。", Path.Combine(InstallDirectory, ConfigFileName));
                    }
                }
                return instance;
            }
        }

        /// <summary>インストールフォルダ(本アセンブリのフォルダ)</summary>
        public static string InstallDirectory
        {
            // Taken from the location of the assembly that defines Config, so every program
            // loading this library from the install folder resolves the same Config.xml.
            get { return Path.GetDirectoryName(typeof(Config).Assembly.Location); }
        }

        #region Config.xml

        /// <summary>APIサーバ(host[:port])</summary>
        public string RestAPI { get; set; }
        /// <summary>デバイスAPIサーバ(host[:port])</summary>
        public string AppHost { get; set; }
        public int RequestTimeout { get; set; }
        public int ReadWriteTimeout { get; set; }
        public int RetryCount { get; set; }
        public int RetryInterval { get; set; }
        public int ServerRequestInterval { get; set; }
        public int KeysMax { get; set; }
        /// <summary>プライベートキャビネット名</summary>
        public string CabinetName { get; set; }
        public int WaitForInterval { get; set; }
        public int WaitLimit { get; set; }
        public int UploadLimit { get; set; }
        public int UploadTargetDefaultCountLvl1 { get; set; }
        public int UploadTargetDefaultCountLvl2 { get; set; }
        public long OneFileMaximumCapacity { get; set; }
        /// <summary>処理対象外のフォルダ名・ファイル名</summary>
        public string[] DisallowFolderNames { get; set; }
        /// <summary>サーバが更新日時を返せなかった場合の日時</summary>
        public string ErrorContentLastModifiedDate { get; set; }
        public int LocalFileDeleteInterval { get; set; }
        public long DbAllDataLimit { get; set; }
        public int DbLimitDay { get; set; }
        public long DBTargetTopCount { get; set; }
        public string UploadSettingFileName { get; set; }
        public string ConfigSettingFileName { get; set; }
        public string TaskName { get; set; }
        public string TaskDescription { get; set; }
        public string TaskFolderName { get; set; }
        public string ErrorLogFileName { get; set; }
        public int DococardServerRequestInterval { get; set; }
        public string DococardDefaultDirectoryName { get; set; }
        public string DococardDefaultFileName { get; set; }
        public string DefaultJobFilePath { get; set; }
        public string[] SinceDateFormats { get; set; }
        public string PCSystemVersion { get; set; }
        public string UserAgentApplicationName { get; set; }
        public string AssemblySystemName { get; set; }
        public string CalnonorSettingSystemName { get; set; }
        public string CalnonorSettingSystemVersion { get; set; }

        /// <summary>
        /// These fields hold the raw names from XML. XmlSerializer stores them through the setters
        /// unchanged, and each getter combines its name with the install folder on every read.
        /// </summary>
        private string calnonorExeName;
        private string copyToolExeName;
        private string directoryWatcherExeName;
        private string dococardExeName;

        /// <summary>コピーツール(インストールフォルダ内のパス)</summary>
        public string CalnonorExeName { get { return InInstallDirectory(calnonorExeName); } set { calnonorExeName = value; } }
        /// <summary>定期アップロード(インストールフォルダ内のパス)</summary>
        public string CopyToolExeName { get { return InInstallDirectory(copyToolExeName); } set { copyToolExeName = value; } }
        /// <summary>フォルダ監視の常駐プロセス(インストールフォルダ内のパス)</summary>
        public string DirectoryWatcherExeName { get { return InInstallDirectory(directoryWatcherExeName); } set { directoryWatcherExeName = value; } }
        /// <summary>名刺情報取得ツール(インストールフォルダ内のパス)</summary>
        public string DococardExeName { get { return InInstallDirectory(dococardExeName); } set { dococardExeName = value; } }

        #endregion

        #region 実行時の設定

        /// <summary>/API: で指定されたAPIサーバ</summary>
        [XmlIgnore]
        public string Api { get; set; }
        /// <summary>/API: が指定された場合はtrue</summary>
        [XmlIgnore]
        public bool RestAPIWasChange { get; set; }
        /// <summary>
        /// XmlIgnore keeps these runtime flags out of Config.xml, so they start false on each load
        /// until the launching program sets them, as the upload tool does with UsePrivateCabinet.
        /// </summary>
        [XmlIgnore]
        public bool UseCopyTool { get; set; }
        [XmlIgnore]
        public bool UsePrivateCabinet { get; set; }
        [XmlIgnore]
        public bool UseDococard { get; set; }
        /// <summary>/DIAG: 待機画面とメッセージを表示する</summary>
        [XmlIgnore]
        public bool IsShowWaitingFrm { get; set; }
        /// <summary>/WAIT: 多重起動時に待機する秒数</summary>
        [XmlIgnore]
        public int WaitSecond { get { return waitSecond ?? 0; } set { waitSecond = value; } }
        [XmlIgnore]
        public bool WaitSecondHasValue { get { return waitSecond.HasValue; } }

        #endregion

        public TimeSpan WaitSecondConvertToTimeSpan()
        {
            // Gives zero seconds when /WAIT: was not given, because WaitSecond falls back to 0.
            return TimeSpan.FromSeconds(WaitSecond);
        }

        /// <summary>
        /// APIサーバ(host[:port])。/API: の指定があればそちらを返す。
        /// </summary>
        public string GetHost()
        {
            // When RestAPIWasChange is true the /API: value wins, even if it is empty.
            return RestAPIWasChange ? Api : RestAPI;
        }

        /// <summary>処理対象外の名前の場合はtrue</summary>
        public bool ContainsDisallowFolderNames(string name)
        {
            // A null list, as when the element is absent, counts as empty. Matching is on the
            // whole name and ignores case, so "TEMP" matches "temp" but not "temp2".
            return (DisallowFolderNames ?? new string[0]).Contains(name, StringComparer.OrdinalIgnoreCase);
        }

        public DateTime GetErrorContentLastModifiedDate()
        {
            // Invariant culture makes the parse independent of the machine's regional settings. An
            // unparseable value throws FormatException.
            return DateTime.Parse(ErrorContentLastModifiedDate, CultureInfo.InvariantCulture);
        }

        public string GetUserAgentApplicationName()
        {
            return UserAgentApplicationName;
        }

        /// <summary>設定画面のタイトル</summary>
        public string GetSystemTitle()
        {
            return string.Format("{0} {1}", CalnonorSettingSystemName, CalnonorSettingSystemVersion);
        }

        /// <summary>設定・ログを保存するフォルダ名</summary>
        public string GetAssemblySystemName()
        {
            return AssemblySystemName;
        }

        private static string InInstallDirectory(string exeName)
        {
            // Null or empty names pass through unchanged instead of becoming the bare install
            // folder. A rooted name comes back as it is, because Path.Combine drops the first part
            // when the second is rooted.
            return string.IsNullOrEmpty(exeName) ? exeName : Path.Combine(InstallDirectory, exeName);
        }
    }
}
