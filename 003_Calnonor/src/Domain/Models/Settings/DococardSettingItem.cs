/*
 * Groups the Dococard settings into basic credentials, proxy and parameter items, all created by
 * the constructor so none of them start null. It derives the output file path from the parameter
 * item and the configured default name. It builds the user agent from the device ID read from a
 * file and validates the three parts in order.
 */
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Repositories.Devices;
using Calnonor.Domain.Repositories.Net;
using System;
using System.Collections.Generic;

namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// Dococard設定モデル
    /// </summary>
    public class DococardSettingItem : SettingItemAbstract
    {
        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DococardSettingItem()
        {
            this.BasicItem = new DococardBasicSettingItem();
            this.ProxyItem = new ProxySettingItem();
            this.ParameterItem = new DococardParameterSettingItem();
        }
        #endregion

        /// <summary>
        /// Dococardパラメータ設定項目。
        /// </summary>
        public DococardParameterSettingItem ParameterItem { get; set; }

        #region Methods
        /// <summary>
        /// 出力ファイルパスを返却する。
        /// </summary>
        /// <returns>出力ファイルパス。</returns>
        public String OutputFilePath()
        {
            String filename = OutputFileName();
            // Path.Combine joins the folder and the file name as given, without resolving a
            // relative folder.
            return System.IO.Path.Combine( this.ParameterItem.OutputDirPath, filename );
        }

        /// <summary>
        /// 出力ファイル名を返却する。
        /// </summary>
        /// <returns>出力ファイル名。</returns>
        public String OutputFileName()
        {
            // An empty ResultFileName falls back to the configured default name, and the format's
            // Extension is then appended after a dot. A name of cards with extension csv gives
            // cards.csv.
            String name = this.ParameterItem.ResultFileName.IsNotEmpty()
                        ? this.ParameterItem.ResultFileName : Config.GetInstance().DococardDefaultFileName;

            return string.Format( "{0}.{1}", name, this.ParameterItem.CardFormat.Extension );
        }
        #endregion

        #region GetUserAgent
        /// <summary>
        /// UserAgentの取得。
        /// </summary>
        /// <returns>UserAgent文字列</returns>
        public override string GetUserAgent()
        {
            return UserAgent.GetUserAgentInfo( DeviceId.GetByFile() );
        }
        #endregion

        #region 入力チェック
        /// <summary>
        /// DOCAB Downloader コマンドツール利用時の検証。
        /// </summary>
        /// <returns>エラーメッセージ。エラーでなければ空</returns>
        public override string Validate4CommandTool()
        {
            // Checks basic, then proxy, then parameter settings, and the first part with a message
            // stops the rest. Parameter errors therefore surface only once the credential and
            // proxy checks pass.
            List<Func<string>> lst = new List<Func<string>>();
            // 基本設定
            lst.Add( () => BasicItem.Validate4CommandTool() );
            // プロキシ設定
            lst.Add( () => ProxyItem.Validate4CommandTool() );
            // パラメータ設定
            lst.Add( () => ParameterItem.Validate4CommandTool() );

            return Validate( lst );
        }
        #endregion
    }
}
