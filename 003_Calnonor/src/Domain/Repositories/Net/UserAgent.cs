/*
 * Builds the User-Agent string by filling one format with the application name and system version
 * from Config, the OS platform and version, the bitness with a server flag, the device ID passed
 * in with this assembly's file version, and the OS description from ExecutionEnvironmentInfo. The
 * placeholder indexes and the argument order must be changed together.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using Calnonor.Domain.Models.Configuration;

namespace Calnonor.Domain.Repositories.Net
{
    /// <summary>
    /// User-Agentを取得する
    /// User-agent = [ SN(CALNONOR03 BINARY)/ 仕様バージョン(Common.PCSystemVersion) ]
    //                [ OS/ Windows（XP/7）(Sp1/Sp2) (Platform /+ メジャーバージョン / + マイナーバージョン) (ビット数) (サーバFlag) ]
    //                [ bundleId / クライアント版数 ]
    //                [ OS/ 実行環境情報（OS名/OS版数.OSサブ版数/ビルド番号/ビット数(他OSの場合は省略））]
    /// </summary>
    public class UserAgent
    {
        /// <summary>
        /// OSWindowsServerチェック用
        /// </summary>
        [DllImport("shlwapi.dll", SetLastError = true, EntryPoint = "#437")]
        static extern bool IsOS(int os);

        /// <summary>
        /// OSWindowsServerチェック用
        /// </summary>
        const int OSANYSERVER = 29;

        /// <summary>
        /// User-Agentを取得する
        /// </summary>
        /// <returns></returns>
        public static string GetUserAgentInfo(string deviceId)
        {
            var config = Config.GetInstance(Config.SystemType.None);
            var osVer = Environment.OSVersion;

            //「Common.PCSystemVersion」　　仕様バージョン ※Config内部で管理
            var UAFormat = "{0}/{1} ({2}; {3}; {4}) {5} {6}";           //  User-Agentのフォーマット形式
            var UAApplName = config.GetUserAgentApplicationName();           //  {0} アプリケーション名称(SN(Calnonor)・SN(FormO)・SN(CopyDashNode))
            var UASysVer = config.PCSystemVersion;                          //  {1} システムバージョン(2015リプレース：2.01)・V2(2016リプレース：V2.0)。
            var UABrowserNm = "Windows";                                //  {2} ブラウザ(OSの名称「Windows」)。
            // With platform Win32NT and version 10.0, this part reads Win32NT 10.0.
            var UABrowserVer = string.Format("{0} {1}.{2}",             //  {3} ブラウザバージョン(OSのプラットフォーム メジャー.マイナーバージョン)
                osVer.Platform.ToString(),
                osVer.Version.Major.ToString(),
                osVer.Version.Minor.ToString());

            var OSBit = Environment.Is64BitOperatingSystem ? "64bit" : "32bit";                   //  {4} (OS情報と分ける為に情報を編集（OSBit + OSServer）) bit数
            var OSServer = UserAgent.IsWindowsServer() ? " Server" : string.Empty;                //  {4} (OS情報と分ける為に情報を編集（OSBit + OSServer））サーバー試用チェック
            // A 64-bit server gives 64bit Server, and a 32-bit client gives 32bit.
            var OSBitSvr = string.Format("{0}{1}",OSBit, OSServer);                               //  {4} (OS情報と分ける為に情報を編集（OSBit + OSServer））bit数 + サーバー試用チェック

            // The version is read from the file of the assembly holding this code, which may
            // differ from the started executable.
            var EXEVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;   //  {5} 実行ファイルのバージョン情報
            // The result looks like name/version (Windows; Win32NT 10.0; 64bit) SN/device-id
            // V/file-version OS/(description).
            var Version = string.Format("SN/{0} V/{1}", deviceId, EXEVersion);                      //  {5} フォーマット形式へ代入文字整形

            var executionEnvironmentInfo = new ExecutionEnvironmentInfo();                  //  実行環境情報 ※OSの情報
            // When ExecutionEnvironment returns null, it is formatted as empty text, leaving
            // OS/().
            var environment = string.Format("OS/({0})", executionEnvironmentInfo.ExecutionEnvironment()); //  {6} ()の外のOS/で区別の為、追加で編集

            //  User-Agentのフォーマットに当てはめ戻り値を返却する
            return string.Format(UAFormat, UAApplName, UASysVer, UABrowserNm, UABrowserVer, OSBitSvr, Version, environment);
        }

        /// <summary>
        /// WindowsServerかどうか確認する
        /// </summary>
        /// <returns></returns>
        public static bool IsWindowsServer()
        {
            // IsOS is imported from shlwapi.dll by ordinal 437 and, given OS_ANYSERVER (29),
            // returns true on server editions of Windows.
            return IsOS(OSANYSERVER);
        }
    }
}
