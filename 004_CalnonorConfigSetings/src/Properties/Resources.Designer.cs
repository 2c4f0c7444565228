namespace Calnonor.ConfigSetings.Properties {
    using System;
    
    
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは ResGen または Visual Studio のようなツールを使用して StronglyTypedResourceBuilder
    // クラスから自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直してください。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されるキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Calnonor.ConfigSetings.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   「承認」権限がないユーザが持つ資料は操作対象外であることを項目ごとに知らせるエラーメッセージ にローカライズされた文字列を検索します。
        /// </summary>
        internal static string AuthorityMissingIsUnselectableErrorMessage {
            get {
                return ResourceManager.GetString("AuthorityMissingIsUnselectableErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Cドライブは選択できません。」 にローカライズされた文字列を検索します。
        /// </summary>
        internal static string CdriveIsUnselectableErrorMessage {
            get {
                return ResourceManager.GetString("CdriveIsUnselectableErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「コピーを実行しますか？」 にローカライズされた文字列を検索します。
        /// </summary>
        internal static string CopyConfirmMessage {
            get {
                return ResourceManager.GetString("CopyConfirmMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   該当のフォルダ名称はDorvolix上で利用できない名称です。指定のフォルダ名称はご利用になれません。が入力された場合、 にローカライズされた文字列を検索します。
        /// </summary>
        internal static string DisallowFolderNameErrorMessage {
            get {
                return ResourceManager.GetString("DisallowFolderNameErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   半角英数字記号で入力してください にローカライズされた文字列を検索します。
        /// </summary>
        internal static string ErrorMessageAlphanumericCharacterTemplate {
            get {
                return ResourceManager.GetString("ErrorMessageAlphanumericCharacterTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   入力エラーです。 にローカライズされた文字列を検索します。
        /// </summary>
        internal static string ErrorMessageDefaultTemplate {
            get {
                return ResourceManager.GetString("ErrorMessageDefaultTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   IDとパスワードを入力してください にローカライズされた文字列を検索します。
        /// </summary>
        internal static string ErrorMessageIDPassCombiTemplate {
            get {
                return ResourceManager.GetString("ErrorMessageIDPassCombiTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0} にはパスワードが入力されていないようです にローカライズされた文字列を検索します。
        /// </summary>
        internal static string ErrorMessageIDPassTemplate {
            get {
                return ResourceManager.GetString("ErrorMessageIDPassTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   半角数字で入力してください にローカライズされた文字列を検索します。
        /// </summary>
        internal static string ErrorMessageNumericOnlyTemplate {
            get {
                return ResourceManager.GetString("ErrorMessageNumericOnlyTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Setting.xmlを読み込めませんでした。 にローカライズされた文字列を検索します。
        /// </summary>
        internal static string ErrorMessageReadXml {
            get {
                return ResourceManager.GetString("ErrorMessageReadXml", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フォルダを選択してください にローカライズされた文字列を検索します。
        /// </summary>
        internal static string ErrorMessageSelectedFolderRequiredTemplate {
            get {
                return ResourceManager.GetString("ErrorMessageSelectedFolderRequiredTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「アップロード対象から除外する」ように、管理者から設定された資料は操作対象外であることを項目ごとに知らせるエラーメッセージ にローカライズされた文字列を検索します。
        /// </summary>
        internal static string ExcludedFromUploadErrorMessage {
            get {
                return ResourceManager.GetString("ExcludedFromUploadErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   入力内容にエラーがあります にローカライズされた文字列を検索します。
        /// </summary>
        internal static string GenericValidationErrorMessage {
            get {
                return ResourceManager.GetString("GenericValidationErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   隠しフォルダ上のフォルダは選択できません にローカライズされた文字列を検索します。
        /// </summary>
        internal static string HiddenFolderIsUnselectableErrorMessage {
            get {
                return ResourceManager.GetString("HiddenFolderIsUnselectableErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   多重起動時に表示する警告メッセージ にローカライズされた文字列を検索します。
        /// </summary>
        internal static string PrevProcessErrorMessage {
            get {
                return ResourceManager.GetString("PrevProcessErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0} にはパスワードが入力されていないようです にローカライズされた文字列を検索します。
        /// </summary>
        internal static string String {
            get {
                return ResourceManager.GetString("String", resourceCulture);
            }
        }
    }
}
