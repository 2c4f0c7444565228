namespace Calnonor.Domain.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Calnonor.Domain.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        ///   現在のスレッドの CurrentUICulture プロパティをすべてのリソース参照に対してオーバーライドします。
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
        ///   ローカライズされた {0}&lt;br&gt;
        ///が隠しフォルダのため存在に失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string AbortMessageHiddenFolder {
            get {
                return ResourceManager.GetString("AbortMessageHiddenFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///が存在しなかったため取得できませんでした。 に類似している文字列を検索します。
        /// </summary>
        internal static string AbortMessageNotExistsFolder {
            get {
                return ResourceManager.GetString("AbortMessageNotExistsFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた すでに名刺情報・名前一覧ができあがっています。中断処理には、時間がかかることがあります。 に類似している文字列を検索します。
        /// </summary>
        internal static string CancelMessageRunning {
            get {
                return ResourceManager.GetString("CancelMessageRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた デバイス情報一覧フォームを閉じてもよろしいですか？ に類似している文字列を検索します。
        /// </summary>
        internal static string ClosingDeviceInfoMessage {
            get {
                return ResourceManager.GetString("ClosingDeviceInfoMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた メッセージ を中断しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string ConsoleMessageForCopyCancel {
            get {
                return ResourceManager.GetString("ConsoleMessageForCopyCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた メッセージ を失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string ConsoleMessageForCopyFail {
            get {
                return ResourceManager.GetString("ConsoleMessageForCopyFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた  メッセージ  に類似している文字列を検索します。
        /// </summary>
        internal static string ConsoleMessageForCopyProcess {
            get {
                return ResourceManager.GetString("ConsoleMessageForCopyProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた  メッセージ 成功  に類似している文字列を検索します。
        /// </summary>
        internal static string ConsoleMessageForCopySuccess {
            get {
                return ResourceManager.GetString("ConsoleMessageForCopySuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた アップロードしない に類似している文字列を検索します。
        /// </summary>
        internal static string ConsoleMessageForUntarget {
            get {
                return ResourceManager.GetString("ConsoleMessageForUntarget", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた 状況フォーム に類似している文字列を検索します。
        /// </summary>
        internal static string CopyStatusFrmTitle {
            get {
                return ResourceManager.GetString("CopyStatusFrmTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた デバイス情報削除に失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string DeleteDeviceInfoErrorMessage {
            get {
                return ResourceManager.GetString("DeleteDeviceInfoErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた 使用方法：DCRD [OPTIONS]
        ///
        ///オプションが有効であることを確認して下さい。(切替は/ or - or -- ) に類似している文字列を検索します。
        /// </summary>
        internal static string DococardHelp {
            get {
                return ResourceManager.GetString("DococardHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた 使用方法：CalnonorCmd.exe [OPTIONS]
        ///
        ///オプションが有効であることを確認して下さい。(切替は/ or - or -- ) に類似している文字列を検索します。
        /// </summary>
        internal static string CalnonorHelp {
            get {
                return ResourceManager.GetString("CalnonorHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた [alphanumeric]このファイルに使用できない文字が含まれています。\\/:*?&quot;&lt;&gt;|半角英数文字で入力してください。 に類似している文字列を検索します。
        /// </summary>
        internal static string ErrorMessageAlphanumericCharacterUniversalTemplate {
            get {
                return ResourceManager.GetString("ErrorMessageAlphanumericCharacterUniversalTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた [default]入力値が不正です。入力形式は{1}です。 に類似している文字列を検索します。
        /// </summary>
        internal static string ErrorMessageDefaultTemplate {
            get {
                return ResourceManager.GetString("ErrorMessageDefaultTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた [maxLength]「{0}」は{1}以下で入力してください。 に類似している文字列を検索します。
        /// </summary>
        internal static string ErrorMessageMaxLengthTemplate {
            get {
                return ResourceManager.GetString("ErrorMessageMaxLengthTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた [numeric]「{0}」は半角の数値を入力してください。 に類似している文字列を検索します。
        /// </summary>
        internal static string ErrorMessageNumericTemplate {
            get {
                return ResourceManager.GetString("ErrorMessageNumericTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた [networkAccess]ネットワークへのアクセスに失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string ErrorMessageOfNetWorkAccess {
            get {
                return ResourceManager.GetString("ErrorMessageOfNetWorkAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた [permission]Docopyタスクスケジュールの作成には管理者権限が必要です。 に類似している文字列を検索します。
        /// </summary>
        internal static string ErrorMessagePermissionChangeTheTaskScheduler {
            get {
                return ResourceManager.GetString("ErrorMessagePermissionChangeTheTaskScheduler", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた [required]「{0}」は必ず入力してください。 に類似している文字列を検索します。
        /// </summary>
        internal static string ErrorMessageRequiredTemplate {
            get {
                return ResourceManager.GetString("ErrorMessageRequiredTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた [uncNG]「{0}」はＵＮＣでは指定できません。 に類似している文字列を検索します。
        /// </summary>
        internal static string ErrorMessageUncNGTemplate {
            get {
                return ResourceManager.GetString("ErrorMessageUncNGTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた [uncOnly]「{0}」はＵＮＣで指定してください。 に類似している文字列を検索します。
        /// </summary>
        internal static string ErrorMessageUncOnlyTemplate {
            get {
                return ResourceManager.GetString("ErrorMessageUncOnlyTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0} を中断しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string ExecCancelMessage {
            get {
                return ResourceManager.GetString("ExecCancelMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0} は正常終了しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string ExecCompletionMessage {
            get {
                return ResourceManager.GetString("ExecCompletionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0} は失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string ExecFailureMessage {
            get {
                return ResourceManager.GetString("ExecFailureMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた BODY:{0} に類似している文字列を検索します。
        /// </summary>
        internal static string HttpRequestBodyLogTemplate {
            get {
                return ResourceManager.GetString("HttpRequestBodyLogTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}
        ///ETAG:{1} に類似している文字列を検索します。
        /// </summary>
        internal static string HttpRequestBucketHeaderLogTemplate {
            get {
                return ResourceManager.GetString("HttpRequestBucketHeaderLogTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}
        ///uniqueDeviceId:{1} に類似している文字列を検索します。
        /// </summary>
        internal static string HttpRequestDeviceBodyLogTemplate {
            get {
                return ResourceManager.GetString("HttpRequestDeviceBodyLogTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}
        ///MessageType:{1} に類似している文字列を検索します。
        /// </summary>
        internal static string HttpRequestErrorLogTemplate {
            get {
                return ResourceManager.GetString("HttpRequestErrorLogTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた x-docab-content-last-modified:{0}
        ///x-docab-object-type:{1} に類似している文字列を検索します。
        /// </summary>
        internal static string HttpRequestHeaderLogTemplate {
            get {
                return ResourceManager.GetString("HttpRequestHeaderLogTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}
        ///URL:{1} に類似している文字列を検索します。
        /// </summary>
        internal static string HttpRequestUriLogTemplate {
            get {
                return ResourceManager.GetString("HttpRequestUriLogTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた FILE:{0} に類似している文字列を検索します。
        /// </summary>
        internal static string HttpResponseFileLogTemplate {
            get {
                return ResourceManager.GetString("HttpResponseFileLogTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}
        ///RequestId:{1} に類似している文字列を検索します。
        /// </summary>
        internal static string HttpResponseLogTemplate {
            get {
                return ResourceManager.GetString("HttpResponseLogTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた オフライン中にエラーが発生しました。オンラインに戻ったら、再度コマンドを実行してください。 に類似している文字列を検索します。
        /// </summary>
        internal static string OfflineErrorMessage {
            get {
                return ResourceManager.GetString("OfflineErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた 上書きしますか？ に類似している文字列を検索します。
        /// </summary>
        internal static string OverwriteDeviceInfoMessage {
            get {
                return ResourceManager.GetString("OverwriteDeviceInfoMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた 入力された不正が見つかりました。ダイアログの指摘に従って、入力を見直しをお願いします。 に類似している文字列を検索します。
        /// </summary>
        internal static string ParametersFraud {
            get {
                return ResourceManager.GetString("ParametersFraud", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた 不正な引数が検出されました。プロキシの指定の認証方式で、ユーザー認証を要求しています。追加入力が必要な時は、/u:ユーザＩＤ /w:パスワード　の追加入力をして再実行してください。urlに記述する事も可能です。 に類似している文字列を検索します。
        /// </summary>
        internal static string ParametersFraudOfInvalidParam {
            get {
                return ResourceManager.GetString("ParametersFraudOfInvalidParam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた 入力情報不足が見つかりました。 に類似している文字列を検索します。
        /// </summary>
        internal static string ParametersFraudOfRequired {
            get {
                return ResourceManager.GetString("ParametersFraudOfRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた 入力情報不足が見つかりました。 に類似している文字列を検索します。
        /// </summary>
        internal static string ParametersFraudOfRequiredBasic {
            get {
                return ResourceManager.GetString("ParametersFraudOfRequiredBasic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた 指定フォルダが存在しません。指定パスを見直しをお願いします。 に類似している文字列を検索します。
        /// </summary>
        internal static string ParametersFraudOfSpecifiedParameter {
            get {
                return ResourceManager.GetString("ParametersFraudOfSpecifiedParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた デバイス登録に失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string RegistrationDeviceInfoErrorMessage {
            get {
                return ResourceManager.GetString("RegistrationDeviceInfoErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた サインアップデバイス情報の再発行に失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string SignUpDeviceInfoErrorMessage {
            get {
                return ResourceManager.GetString("SignUpDeviceInfoErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///ファイルサイズが大きすぎるため存在に失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageContentCannotWrite {
            get {
                return ResourceManager.GetString("SkipMessageContentCannotWrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///ファイル名に使用できない文字が含まれています。使用できない文字 : \ / : * ? &quot; &lt; &gt; | に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageDisallowFileName {
            get {
                return ResourceManager.GetString("SkipMessageDisallowFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///フォルダ名に使用できない文字が含まれています。使用できない文字 : \ / : * ? &quot; &lt; &gt; | に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageDisallowFolderName {
            get {
                return ResourceManager.GetString("SkipMessageDisallowFolderName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///除外されました。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageExempt {
            get {
                return ResourceManager.GetString("SkipMessageExempt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///ファイルは除外ファイルの為アップロードは行われません。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageExemptFile {
            get {
                return ResourceManager.GetString("SkipMessageExemptFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///フォルダは除外フォルダの為アップロードは行われません。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageExemptFolder {
            get {
                return ResourceManager.GetString("SkipMessageExemptFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///ファイルはすでにサーバー上に存在するため出力されませんでした。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageExistsFile {
            get {
                return ResourceManager.GetString("SkipMessageExistsFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///フォルダはすでにサーバー上に存在するため出力されませんでした。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageExistsFolder {
            get {
                return ResourceManager.GetString("SkipMessageExistsFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///ファイルサイズが大きすぎるため存在に失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageFileSizeOver {
            get {
                return ResourceManager.GetString("SkipMessageFileSizeOver", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///隠しファイルのため存在に失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageHiddenFile {
            get {
                return ResourceManager.GetString("SkipMessageHiddenFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた 隠しフォルダのため取得に失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageHiddenFolder {
            get {
                return ResourceManager.GetString("SkipMessageHiddenFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///隠しフォルダのフォルダパスにあるため存在に失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageHiddenFolderPath {
            get {
                return ResourceManager.GetString("SkipMessageHiddenFolderPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///{1} に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageLogFormat {
            get {
                return ResourceManager.GetString("SkipMessageLogFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///ファイルは存在しない為出力されませんでした。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageNotExists {
            get {
                return ResourceManager.GetString("SkipMessageNotExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///ファイルが存在しないため取得に失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageNotExistsFile {
            get {
                return ResourceManager.GetString("SkipMessageNotExistsFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///フォルダが存在しないため取得に失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageNotExistsFolder {
            get {
                return ResourceManager.GetString("SkipMessageNotExistsFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///その他でファイルが存在しない他入力エラーの為処理は行われません。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageOtherException {
            get {
                return ResourceManager.GetString("SkipMessageOtherException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///ファイルパスが長すぎるため存在に失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessagePathTooLong {
            get {
                return ResourceManager.GetString("SkipMessagePathTooLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた {0}&lt;br&gt;
        ///権限不足によりファイルアクセスが行えないため存在に失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string SkipMessageUnauthorizedAccess {
            get {
                return ResourceManager.GetString("SkipMessageUnauthorizedAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた 状況フォーム に類似している文字列を検索します。
        /// </summary>
        internal static string StatusFrmTitle {
            get {
                return ResourceManager.GetString("StatusFrmTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた [情報]DOCAB　Upload PV を中断しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string UploadCancelMessage {
            get {
                return ResourceManager.GetString("UploadCancelMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた [情報]DOCAB　Upload PV は正常終了しました。アップロード件数 : {0} 件、アップロードデータサイズ : {1} MB、スキップ件数 : {2} 件 に類似している文字列を検索します。
        /// </summary>
        internal static string UploadCompletionMessage {
            get {
                return ResourceManager.GetString("UploadCompletionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた [情報]DOCAB　Upload PV は失敗しました。 に類似している文字列を検索します。
        /// </summary>
        internal static string UploadFailureMessage {
            get {
                return ResourceManager.GetString("UploadFailureMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた [情報]現在のファイルパス。&lt;br&gt;
        ///{0} に類似している文字列を検索します。
        /// </summary>
        internal static string UploadMessage {
            get {
                return ResourceManager.GetString("UploadMessage", resourceCulture);
            }
        }
    }
}
