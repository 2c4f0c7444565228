/*
 * Describes the running Windows system through the WMI class Win32_OperatingSystem as its caption,
 * its version without the build number, and the build number, joined by semicolons, adding ;32 on
 * a 32-bit system. Any failure, such as a missing WMI property, returns null.
 */
using System.Management;
using System.Text;

namespace Calnonor.Domain.Repositories.Net
{
    /// <summary>
    /// 実行環境情報取得クラス
    /// </summary>
    public class ExecutionEnvironmentInfo
    {
        /// <summary>
        /// 実行環境情報取得メソッド
        /// </summary>
        /// <returns>OS情報(文字列)</returns>
        public StringBuilder ExecutionEnvironment()
        {
            var OSInfoStr = new StringBuilder();   // 取得OS情報

            try
            {
                // WMI（" Windows Management Instrumentation"）OSクラスの指定
                using var managementClass = new ManagementClass("Win32_OperatingSystem");
                using var instances = managementClass.GetInstances();
                foreach (ManagementObject o in instances)
                {
                    // ①[Caption]：OS名
                    OSInfoStr.Append(o["Caption"].ToString().TrimEnd());
                    OSInfoStr.Append(";");

                    // ②[Version]：開発者コード5桁＋バージョン番号
                    // Versionの後ろにあるBuildNumberを切り落とす
                    OSInfoStr.Append(o["Version"].ToString().Replace(o["BuildNumber"].ToString(), "").TrimEnd('.'));
                    OSInfoStr.Append(";");

                    // ③[BuildNumber]：ビルド番号
                    OSInfoStr.Append(o["BuildNumber"].ToString().TrimEnd());

                    // 32bitかつ32bit固定とならない条件
                    // 64bitかつ32bit固定とならない条件
                    if (System.Environment.Is64BitOperatingSystem)
                    {
                        // 64bitであれば遡らず終了
                        break;
                    }
                    // 32bit
                    else
                    {
                        // 32bit固定ではなか
                        OSInfoStr.Append(";32");
                    }
                    // Both branches end the loop, so only the first instance is read.
                    break;
                }
                // With Version 10.0.19045 and BuildNumber 19045, the version part becomes 10.0,
                // giving the caption followed by ;10.0;19045 on 64-bit and ;10.0;19045;32 on
                // 32-bit. With no instance, the builder comes back empty.
                return OSInfoStr;
            }
            catch
            {
                return null;
            }
        }


    }
}
