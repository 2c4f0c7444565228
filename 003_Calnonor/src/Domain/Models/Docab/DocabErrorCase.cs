/*
 * Maps each error code string to a fixed DocabErrorCase that carries a severity level and a
 * handling rule. Every static instance registers itself in Values when it is built. Of resolves a
 * code through that table and falls back to OutOfDefinitionError for an empty or unknown code.
 * Instances cannot be created outside the class, so each code has exactly one shared object and
 * reference comparison works.
 */
using System.Collections.Generic;

namespace Calnonor.Domain.Models.Docab {

    /// <summary>
    /// エラーケース
    /// </summary>
    /// <remarks>Immutable</remarks>
    /// <remarks>errorCode "Other"は空文字</remarks>
    public sealed class DocabErrorCase {

        /// <summary>
        /// Handling for an item that hit this error, read through ErrorDealingType: Skip, Stop or
        /// None, chosen per code in the table below.
        /// </summary>
        public enum DocabErrorDealingEnum {
            [EnumUtility.DisplayName("スキップ")]
            Skip,
            [EnumUtility.DisplayName("停止")]
            Stop,
            [EnumUtility.DisplayName("その他(現バージョンでは発生しないなど)")]
            None
        }

        /// <summary>
        /// エラーケースのタイプ
        /// </summary>
        public enum DocabErrorLevelEnum {
            [EnumUtility.DisplayName("通常エラー")]
            UsuallyError,
            [EnumUtility.DisplayName("続行不能エラー")]
            InabilityToContinueError,
            [EnumUtility.DisplayName("一般エラー")]
            GeneralError,
            [EnumUtility.DisplayName("不明")]
            None
        }

        /// <summary>
        /// Declared before the instances on purpose. Static initializers run in text order, so the
        /// dictionary exists when each constructor below adds itself; moving it lower would make
        /// those constructors fail with a null dictionary.
        /// </summary>
        public static readonly Dictionary<string, DocabErrorCase> Values = new Dictionary<string, DocabErrorCase>();

        // キャビネット操作共通(USUALLY_ERROR)
        public static readonly DocabErrorCase EntityTooLarge = new DocabErrorCase("EntityTooLarge", DocabErrorLevelEnum.InabilityToContinueError, DocabErrorDealingEnum.Skip);
        /// <summary>
        /// The case name alone does not set the handling. Many codes pair None with None, and level
        /// and dealing vary independently, for example EntityTooLarge is InabilityToContinueError
        /// yet Skip.
        /// </summary>
        public static readonly DocabErrorCase EntityTooSmall = new DocabErrorCase("EntityTooSmall", DocabErrorLevelEnum.None, DocabErrorDealingEnum.None);
        public static readonly DocabErrorCase IncompleteBody = new DocabErrorCase("IncompleteBody", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Skip);
        public static readonly DocabErrorCase InvalidArgument = new DocabErrorCase("InvalidArgument", DocabErrorLevelEnum.InabilityToContinueError, DocabErrorDealingEnum.Skip);
        public static readonly DocabErrorCase InvalidDigest = new DocabErrorCase("InvalidDigest", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Skip);
        public static readonly DocabErrorCase InvalidURI = new DocabErrorCase("InvalidURI", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Skip);
        public static readonly DocabErrorCase KeyTooLong = new DocabErrorCase("KeyTooLong", DocabErrorLevelEnum.InabilityToContinueError, DocabErrorDealingEnum.Skip);
        public static readonly DocabErrorCase MissingSecurityHeader = new DocabErrorCase("MissingSecurityHeader", DocabErrorLevelEnum.InabilityToContinueError, DocabErrorDealingEnum.None);

        // キャビネット操作共通(INABILITY_TO_CONTINUE_ERROR)
        public static readonly DocabErrorCase AccessDenied = new DocabErrorCase("AccessDenied", DocabErrorLevelEnum.InabilityToContinueError, DocabErrorDealingEnum.Skip);
        /// <summary>
        /// In this group most codes Stop; among them only AccessDenied, ExceedResourceDiskSpace,
        /// ObjectLocked and VirusDetected Skip, and InvalidAccountToken has None.
        /// </summary>
        public static readonly DocabErrorCase AccountLockout = new DocabErrorCase("AccountLockout", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Stop);
        public static readonly DocabErrorCase ContractLocked = new DocabErrorCase("ContractLocked", DocabErrorLevelEnum.InabilityToContinueError, DocabErrorDealingEnum.Stop);
        public static readonly DocabErrorCase ExceedDiskSpace = new DocabErrorCase("ExceedDiskSpace", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Stop);
        public static readonly DocabErrorCase ExceedLimitNumber = new DocabErrorCase("ExceedLimitNumber", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Stop);
        public static readonly DocabErrorCase ExceedResourceDiskSpace = new DocabErrorCase("ExceedResourceDiskSpace", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Skip);
        public static readonly DocabErrorCase InvalidAccountToken = new DocabErrorCase("InvalidAccountToken", DocabErrorLevelEnum.None, DocabErrorDealingEnum.None);//Tokenが通らない場合
        public static readonly DocabErrorCase NotRegisteredDevice = new DocabErrorCase("NotRegisteredDevice", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Stop);
        public static readonly DocabErrorCase ObjectLocked = new DocabErrorCase("ObjectLocked", DocabErrorLevelEnum.InabilityToContinueError, DocabErrorDealingEnum.Skip);
        public static readonly DocabErrorCase OperationNotAllowedByAdministrator = new DocabErrorCase("OperationNotAllowedByAdministrator", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Stop);
        public static readonly DocabErrorCase PasswordExpired = new DocabErrorCase("PasswordExpired", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Stop);
        public static readonly DocabErrorCase RequestTimeTooSkewed = new DocabErrorCase("RequestTimeTooSkewed", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Stop);
        public static readonly DocabErrorCase ResourceUnavailable = new DocabErrorCase("ResourceUnavailable", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Stop);
        public static readonly DocabErrorCase SignatureDoesNotMatch = new DocabErrorCase("SignatureDoesNotMatch", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Stop);
        public static readonly DocabErrorCase VirusDetected = new DocabErrorCase("VirusDetected", DocabErrorLevelEnum.InabilityToContinueError, DocabErrorDealingEnum.Skip);

        // ファイル関連エラー(GENERAL_ERROR)
        public static readonly DocabErrorCase NoSuchBucket = new DocabErrorCase("NoSuchBucket", DocabErrorLevelEnum.InabilityToContinueError, DocabErrorDealingEnum.Stop);

        // データ存在確認(INABILITY_TO_CONTINUE_ERROR)
        public static readonly DocabErrorCase NoSuchKey = new DocabErrorCase("NoSuchKey", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Skip);
        public static readonly DocabErrorCase NotFound = new DocabErrorCase("NotFound", DocabErrorLevelEnum.None, DocabErrorDealingEnum.None);//NotModify
        public static readonly DocabErrorCase MethodNotAllowed = new DocabErrorCase("MethodNotAllowed", DocabErrorLevelEnum.None, DocabErrorDealingEnum.None);
        public static readonly DocabErrorCase DataDuplicate = new DocabErrorCase("DataDuplicate", DocabErrorLevelEnum.None, DocabErrorDealingEnum.None);//暗黙的なファイルの隠蔽はしない為、考慮しない

        // 通常処理(INABILITY_TO_CONTINUE_ERROR)
        public static readonly DocabErrorCase FolderNotEmpty = new DocabErrorCase("FolderNotEmpty", DocabErrorLevelEnum.InabilityToContinueError, DocabErrorDealingEnum.None);
        public static readonly DocabErrorCase ObjectAlreadyExists = new DocabErrorCase("ObjectAlreadyExists", DocabErrorLevelEnum.InabilityToContinueError, DocabErrorDealingEnum.None);//同一名がのものが存在する時に発生

        // MultipartUpload用(INABILITY_TO_CONTINUE_ERROR)
        public static readonly DocabErrorCase MissingContentLength = new DocabErrorCase("MissingContentLength", DocabErrorLevelEnum.InabilityToContinueError, DocabErrorDealingEnum.None);

        // MultipartUpload用(USUALLY_ERROR)
        public static readonly DocabErrorCase PreconditionFailed = new DocabErrorCase("PreconditionFailed", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Skip);

        // MultipartUpload用(None)
        public static readonly DocabErrorCase UnsupportedMediaType = new DocabErrorCase("UnsupportedMediaType", DocabErrorLevelEnum.None, DocabErrorDealingEnum.None);

        // 一般処理(USUALLY_ERROR)
        public static readonly DocabErrorCase InternalError = new DocabErrorCase("InternalError", DocabErrorLevelEnum.InabilityToContinueError, DocabErrorDealingEnum.Skip);
        public static readonly DocabErrorCase VirusCheckError = new DocabErrorCase("VirusCheckError", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Skip);

        // 本アプリが送信していないヘッダが設定されていた場合(None)
        public static readonly DocabErrorCase NotImplemented = new DocabErrorCase("NotImplemented", DocabErrorLevelEnum.None, DocabErrorDealingEnum.None);

        // サービスメンテナンス中にアクセスした場合(None)
        public static readonly DocabErrorCase UnderMaintenance = new DocabErrorCase("UnderMaintenance", DocabErrorLevelEnum.InabilityToContinueError, DocabErrorDealingEnum.Stop);

        // 定義外(None)
        public static readonly DocabErrorCase OutOfDefinitionError = new DocabErrorCase("OutOfDefinitionError", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Stop);
        public static readonly DocabErrorCase FileOrFolderIsHidden = new DocabErrorCase("FileOrFolderIsHidden", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Stop);
        /// <summary>
        /// The only case whose level is GeneralError. Its code string is "OffLineError", and Values
        /// and Of go by that string, not by the field name.
        /// </summary>
        public static readonly DocabErrorCase OfflineError = new DocabErrorCase("OffLineError", DocabErrorLevelEnum.GeneralError, DocabErrorDealingEnum.Stop);
        public static readonly DocabErrorCase RunningOfflineError = new DocabErrorCase("RunningOfflineError", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Stop);
        public static readonly DocabErrorCase RunningCancel = new DocabErrorCase("RunningCancel", DocabErrorLevelEnum.UsuallyError, DocabErrorDealingEnum.Stop);
        public static readonly DocabErrorCase TaskServiceIsNotRunning = new DocabErrorCase("TaskServiceIsNotRunning", DocabErrorLevelEnum.None, DocabErrorDealingEnum.None);
        public static readonly DocabErrorCase ConnectFailure = new DocabErrorCase("ConnectFailure", DocabErrorLevelEnum.None, DocabErrorDealingEnum.None);
        public static readonly DocabErrorCase UnexpectedError = new DocabErrorCase("UnexpectedError", DocabErrorLevelEnum.None, DocabErrorDealingEnum.None);
        public static readonly DocabErrorCase Forbidden = new DocabErrorCase("Forbidden", DocabErrorLevelEnum.None, DocabErrorDealingEnum.None);


        /// <summary>
        /// These four cases, from here to DocabNotice, are not grouped under a heading. The first
        /// three Skip with level None; DocabNotice has level InabilityToContinueError with dealing
        /// None.
        /// </summary>
        public static readonly DocabErrorCase IgnoranceAuthority = new DocabErrorCase("IgnoranceAuthority", DocabErrorLevelEnum.None, DocabErrorDealingEnum.Skip);
        public static readonly DocabErrorCase DirectoryNotFound = new DocabErrorCase("DirectoryNotFound", DocabErrorLevelEnum.None, DocabErrorDealingEnum.Skip);
        public static readonly DocabErrorCase DLIOException = new DocabErrorCase("DLIOException", DocabErrorLevelEnum.None, DocabErrorDealingEnum.Skip);
        public static readonly DocabErrorCase DocabNotice = new DocabErrorCase("DocabNotice", DocabErrorLevelEnum.InabilityToContinueError, DocabErrorDealingEnum.None);

        /// <summary>
        /// Set once in the constructor and never changed, so an instance stays as its table entry
        /// defines it.
        /// </summary>
        private readonly string errorCode;
        private readonly DocabErrorLevelEnum errorType;
        private readonly DocabErrorDealingEnum dealingType;

        /// <summary>
        /// Private, so the table above defines the complete set of cases. Values.Add throws on a
        /// repeated code, which would make the type's static initialization fail, so each code
        /// string must be unique.
        /// </summary>
        private DocabErrorCase(string code, DocabErrorLevelEnum type, DocabErrorDealingEnum dealing) {
            this.errorCode = code;
            this.errorType = type;
            this.dealingType = dealing;
            Values.Add(code, this);
        }

        #region properties

        /// <summary>
        /// The code string, also the key in Values and the text ToString returns.
        /// </summary>
        public string ErrorCode { get { return this.errorCode; } }
        public DocabErrorLevelEnum ErrorType { get { return this.errorType; } }
        public DocabErrorDealingEnum ErrorDealingType { get { return this.dealingType; } }

        #endregion properties

        /// <summary>
        /// An empty code returns Default. An unknown code makes the dictionary indexer throw
        /// KeyNotFoundException, which is caught, so Default is returned. For example,
        /// Of("NoSuchKey") gives NoSuchKey, while Of("Foo") gives OutOfDefinitionError.
        /// </summary>
        public static DocabErrorCase Of(string code) {
            try {
                return code.IsEmpty() ? Default() : Values[code];
            } catch {
                return Default();
            }
        }

        /// <summary> Returns general error case </summary>
        public static DocabErrorCase Default() {
            // OutOfDefinitionError is UsuallyError with Stop, so an unrecognised code stops
            // processing.
            return OutOfDefinitionError;
        }

        /// <summary>
        /// Returns the code string, the same key used to register the case in Values.
        /// </summary>
        public override string ToString() {
            return this.errorCode;
        }
    }
}
