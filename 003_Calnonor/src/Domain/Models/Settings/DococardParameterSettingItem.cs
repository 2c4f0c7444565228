/*
 * Holds the business-card download parameters: output folder and result file name, card type and
 * format, a since-date filter, and cleanup flags. Enum-like values are kept as objects for code
 * and mirrored by byte Id properties, which are what XML stores; the object properties and both
 * since-date properties are excluded from XML. SinceString parses user text into Since.
 * Validate4CommandTool checks the fields in a fixed order and reports only the first failure.
 */
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Dococard;
using Calnonor.Validation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// Dococard設定:パラメータ関連を格納したモデル
    /// </summary>
    public class DococardParameterSettingItem : SettingsBase
    {
        #region 定数

        public static readonly string SinceFormat = "yyyyMMddHHmmss";

        #endregion

        #region XmlIgnore用変数
        /// <summary>
        /// Raw text last given to SinceString, kept even when it fails to parse so validation can
        /// inspect it.
        /// </summary>
        private string sincestring = string.Empty;
        #endregion

        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DococardParameterSettingItem()
        {
            this.IsOutputImage = true;
            this.OutputDirPath = string.Empty;
            this.ResultFileName = string.Empty;
            this.CardType = CardTypeItems.Default();
            this.CardFormat = CardFormatItems.Default();
            this.IsClear = true;
            this.IsTrash = false;
            // No date filter by default, and SinceString stays empty.
            this.Since = null;
            this.CheckType = CheckType.Checked;
        }
        #endregion

        /// <summary>
        /// 取得名刺データタイプ。
        /// </summary>
        [XmlIgnore]
        public CardTypeItems CardType { get; set; }

        /// <summary>
        /// シリアライズで利用する名刺データタイプ。
        /// </summary>
        public byte CardTypeId
        {
            get { return this.CardType.Id; }
            // Reading the Id and mapping it back through Of lets XML round-trip the card type as a
            // single byte.
            set { this.CardType = CardTypeItems.Of( value ); }
        }

        /// <summary>
        /// 取得名刺データフォマット形式。
        /// </summary>
        [XmlIgnore]
        public CardFormatItems CardFormat { get; set; }

        /// <summary>
        /// シリアライズで利用する名刺データフォーマット形式。
        /// </summary>
        public byte CardFormatId
        {
            // The format Id is cast to byte to match the serialized shape of the other Id
            // properties.
            get { return (byte)this.CardFormat.Id; }
            set { this.CardFormat = CardFormatItems.Of( value ); }
        }

        /// <summary>
        /// 日時指定。
        /// </summary>
        [XmlIgnore]
        public DateTime? Since { get; set; }

        /// <summary>
        /// 日時指定(yyyyMMddHHmmss形式)。
        /// </summary>
        [XmlIgnore]
        public string SinceString
        {
            get { return this.sincestring; }
            set
            {
                this.sincestring = value;

                DateTime sinceValue;
                DateTimeStyles sinceStyle = DateTimeStyles.None;
                // Cleared first so that text which fails to parse never leaves an older date in
                // place.
                this.Since = null;
                // Accepts the value only if it matches one of the configured formats exactly. The
                // null provider means the current culture's date symbols apply.
                if ( DateTime.TryParseExact( value, Config.GetInstance().SinceDateFormats, null, sinceStyle, out sinceValue ) )
                {
                    this.Since = sinceValue;
                }
            }
        }

        /// <summary>
        /// 名刺画像の取得。
        /// </summary>
        public bool IsOutputImage { get; set; }

        /// <summary>
        /// Path.GetFullPath resolves a relative OutputDirPath against the current working
        /// directory, so the result depends on where the process runs. An empty or null path makes
        /// it throw.
        /// </summary>
        [XmlIgnore]
        /// <summary>
        /// 出力先フォルダパス。
        /// </summary>
        public string OutputDirFullPath
        {
            get { return Path.GetFullPath( this.OutputDirPath ); }
        }

        /// <summary>
        /// 出力先フォルダパス。
        /// </summary>
        public string OutputDirPath { get; set; }

        /// <summary>
        /// 結果ファイル名。
        /// </summary>
        public string ResultFileName { get; set; }

        /// <summary>
        /// 処理実行後の一時フォルダ「option」の削除有無
        /// </summary>
        public bool IsClear { get; set; }

        /// <summary>
        /// 処理実行後のゴミ箱削除有無
        /// </summary>
        public bool IsTrash { get; set; }

        /// <summary>
        /// 発見時の利用ボックス検索タイプ。
        /// </summary>
        [XmlIgnore]
        public CheckType CheckType { get; set; }

        /// <summary>
        /// シリアライズで利用する検索タイプ。
        /// </summary>
        public byte CheckTypeId
        {
            get { return this.CheckType.Id; }
            set { this.CheckType = CheckType.Of( value ); }
        }

        /// <summary>
        /// DOCAB Downloader コマンドツール利用時の検証。
        /// </summary>
        /// <returns>エラーメッセージ。エラーでなければ空</returns>
        public override string Validate4CommandTool()
        {
            // Each check is wrapped in a lambda so it runs only when all earlier checks passed.
            // For example, an empty OutputDirPath returns the required message and
            // OutputBizCardDirectoryValidator is never called.
            List<Func<string>> lst = new List<Func<string>>();
            // 出力先フォルダパス。
            lst.Add( () => RequiredValiator.Validate( this.OutputDirPath, "出力先フォルダパス" ) );
            // Runs only if the required check on the same path returned an empty message.
            lst.Add( () => OutputBizCardDirectoryValidator.Validate( this.OutputDirPath, "出力先フォルダパス" ) );
            // 結果ファイル名。
            lst.Add( () => PathValidator.Validate( this.ResultFileName, "出力ファイル名", PathValidator.ValidateType.FileName, false) );
            // 取得名刺タイプ
            lst.Add( () => RequiredValiator.Validate( this.CardType, "取得名刺タイプ" ) );
            // フォーマット形式
            lst.Add( () => RequiredValiator.Validate( this.CardFormat, "フォーマット形式" ) );
            // 日時指定
            lst.Add( () => DatetimeConversionValidator.Validate( this.SinceString, "日時指定" ) );

            // 最大バイト数チェック
            lst.Add( () => MaxByteCountValidator.Validate( this.ResultFileName, 32, "結果ファイル名" ) );
            // ファイル名チェック
            lst.Add( () => FileNameValidator.Validate( this.ResultFileName, "結果ファイル名" ) );
            // Returns the first non-empty message, or empty when every check passes. The 32 given
            // to MaxByteCountValidator is the byte limit for ResultFileName.
            return Validate( lst );
        }
    }
}
