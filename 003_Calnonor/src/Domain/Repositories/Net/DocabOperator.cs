/*
 * Works with a docab storage service over HTTPS through HttpWebRequest. It signs each request,
 * lists bucket contents page by page, probes objects with HEAD, uploads files and folders,
 * downloads and deletes objects, and reads bucket and notice data. Callers share one instance from
 * GetInstance, and Clear drops it so the next instance starts with no cached proxy. Each request
 * method calls AccessInitialize, builds a DocabAuthorizationItem and passes it to GetWebreq, which
 * signs it, builds the URL and applies proxy and timeouts. Errors raised while sending or reading
 * are caught inside each request method and returned as DocabErrorData. Several public methods
 * repeat a private attempt only on connection-type error cases.
 */
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Repositories.Authorization;
using Calnonor.Domain.Service;
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace Calnonor.Domain.Repositories.Net
{
    /// <summary>
    /// docabAPIのオペレータクラス
    /// </summary>
    public class DocabOperator
    {
        #region Field
        /// <summary>
        /// プロトコル
        /// </summary>
        private const string Protocol = "https";

        /// <summary>
        /// 最大取得件数キー
        /// </summary>
        private const string MaxKeysKey = "max-keys";

        /// <summary>
        /// オブジェクトIDキー
        /// </summary>
        private const string MarkerKey = "marker";

        /// <summary>
        /// 検索文字列のキー
        /// </summary>
        private const string PrefixKey = "prefix";

        /// <summary>
        /// オブジェクト種別のキー
        /// </summary>
        private const string ObjectTypeKey = "x-docab-object-type";

        /// <summary>
        /// オブジェクト種別の値(キャビネット)
        /// </summary>
        private const string ObjectTypeCabinetValue = "CABINET";

        /// <summary>
        /// オブジェクト種別の値(フォルダ)
        /// </summary>
        private const string ObjectTypeFolderValue = "FOLDER";

        /// <summary>
        /// ロギングクラス
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 処理の種類のenum
        /// </summary>
        public enum ObjectTypeEnum
        {
            /// <summary>
            /// CABINET and FOLDER make GetBucketListDataWrapped send the x-docab-object-type header
            /// with the matching constant value, and that header also becomes part of the signed
            /// header string.
            /// </summary>
            CABINET,

            FOLDER,

            /// <summary>
            /// NONE adds no object-type header, so the listing request carries no extra docab
            /// header and NormalizeDocabHeader is an empty string.
            /// </summary>
            NONE
        }

        /// <summary>
        /// このクラスのインスタンス
        /// </summary>
        private static DocabOperator docabOperator = null;

        /// <summary>
        /// プロキシ
        /// </summary>
        private IWebProxy proxy = null;
        #endregion

        #region Constuctor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private DocabOperator(bool allowInvalidServerCertificate = false)
        {
            // GetInstance passes true, so on every request AccessInitialize installs the
            // process-wide certificate callback.
            AllowInvalidServerCertificate = allowInvalidServerCertificate;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// SSL証明書の検証コールバックを設定する場合はtrue、システムの既定に従う場合はfalseを設定
        /// </summary>
        public bool AllowInvalidServerCertificate { get; private set; }
        #endregion

        #region Method
        /// <summary>
        /// インスタンスを取得する。
        /// </summary>
        public static DocabOperator GetInstance()
        {
            //DocabOperatorがすでにインスタンスを持っていればそのままインスタンスを返す
            if (docabOperator == null)
            {
                // The instance is created on first use. Its cached proxy lives as long as the
                // instance, so once a proxy has been built, later changes to the proxy settings
                // are not picked up until Clear is called.
                docabOperator = new DocabOperator(true);
            }

            return docabOperator;
        }
        
        /// <summary>
        /// キャッシュ情報をクリア
        /// </summary>
        public static void Clear()
        {
            if (docabOperator != null)
            {
                // Clear only drops the static reference. A caller that still holds the old
                // instance keeps using it and its cached proxy, while the next GetInstance builds
                // a fresh one.
                docabOperator = null;
            }
        }

        /// <summary>
        /// バケットの情報を取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <returns>バケットの情報</returns>
        public DocabGetBucketResult GetBucketData(SettingItemAbstract setting)
        {
            DocabGetBucketResult result = null;
            // The counter runs from 0 through RetryCount inclusive, so RetryCount 2 allows up to
            // three attempts. result always holds the latest attempt, and that attempt is what the
            // caller gets when all of them fail.
            for (int counter = 0; counter <= Config.GetInstance(Config.SystemType.None).RetryCount; counter++)
            {
                result = GetBucketDataWrapped(setting);

                // The loop stops on success or on any error other than ConnectFailure and
                // UnexpectedError. SetDocabException assigns those two codes to a WebException
                // that has no HTTP response, such as a refused connection or a timeout.
                if (result.IsSuccess || (DocabErrorCase.ConnectFailure != result.ErrorData.ErrorCase && DocabErrorCase.UnexpectedError != result.ErrorData.ErrorCase))
                {
                    break;
                }

                // The wait also follows the final failed attempt. With RetryCount 2 and a server
                // that never answers, the caller gets the error only after three RetryInterval
                // waits.
                System.Threading.Thread.Sleep(Config.GetInstance(Config.SystemType.None).RetryInterval);
            }

            return result;
        }

        /// <summary>
        /// バケットの情報を取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <returns>バケットの情報</returns>
        private DocabGetBucketResult GetBucketDataWrapped(SettingItemAbstract setting)
        {
            DocabGetBucketResult result = null;

            // 接続情報の取得
            AccessInitialize();
            // The docab query is part of the resource string itself, so it is both signed as
            // NormalizeResource and sent in the URL. No further query parameters are passed to
            // CreateURL.
            var resource = "/?docab";
            // No body hash, content type or extra docab header goes into the signature. GetWebreq
            // also sends HeaderDate as the Date header, so the signed time and the sent time are
            // the same value.
            DocabAuthorizationItem auth = new DocabAuthorizationItem()
            {
                HttpMethod = "GET",
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = string.Empty,
                HeaderDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now),
                NormalizeDocabHeader = string.Empty,
                NormalizeResource = resource,
            };

            try
            {
                // GetWebreq can throw UriFormatException for a malformed host or proxy address,
                // and WebException for a missing proxy port. Both are handled by the catch blocks
                // below.
                HttpWebRequest webreq = GetWebreq(setting, auth, resource, null);
                // Unlike the listing and notice calls, this request logs its header together with
                // the user id from the setting.
                Logger.Info(OutputLogsService.OutputHttpBucketRequestHeaderLogs(webreq, setting.BasicItem.UserId));

                XmlDocument responseBodyXml = new XmlDocument();
                // メッセージの送信
                using (HttpWebResponse webrequesEesult = webreq.GetResponse() as HttpWebResponse)
                {
                    using (Stream responseBodyStream = webrequesEesult.GetResponseStream())
                    {
                        // 成功した場合は200が帰ってくるので必ずresponseBodyStreamにはBODYが入っている。
                        Logger.Debug($"SecurityProtocol:{ServicePointManager.SecurityProtocol}");
                        // Load parses the whole body as XML. A success body that is not XML throws
                        // XmlException, and the general catch turns it into the network-access
                        // error.
                        responseBodyXml.Load(responseBodyStream);
                        responseBodyStream.Close();
                        Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(webrequesEesult));
                    }
                }
                string name = string.Empty;
                string createDate = string.Empty;
                // GetElementsByTagName searches the whole document, so a Buckets element is found
                // at any depth. Only the first match is used.
                XmlNodeList NodeList = responseBodyXml.GetElementsByTagName("Buckets");

                if (NodeList == null || NodeList.Count <=0)
                {
                    // A body without Buckets returns an error result directly instead of throwing,
                    // with empty request id and code.
                    return new DocabGetBucketResult(new DocabErrorData("情報の取得でエラーが発生しました。", string.Empty, string.Empty, string.Empty));
                }
                
                // Only direct children named Bucket of the first Buckets element are read. Each
                // match overwrites name and createDate, so with several Bucket elements the last
                // values found win.
                foreach (XmlNode childNode in NodeList[0])
                {
                    if (childNode.Name.Equals("Bucket"))
                    {
                        foreach (XmlNode node in childNode.ChildNodes)
                        {
                            switch (node.Name)
                            {
                                case "Name":
                                    name = node.InnerText;
                                    break;
                                case "CreationDate":
                                    createDate = node.InnerText;
                                    break;
                            }
                        }
                    }
                }

                // Both values are required, and whitespace-only text counts as missing. For
                // example, a Bucket with Name but no CreationDate yields the error result, not
                // partial BucketData.
                if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(createDate))
                {
                    result = new DocabGetBucketResult(new DocabErrorData("情報の取得でエラーが発生しました。", string.Empty, string.Empty, string.Empty));
                }
                else
                {
                    result = new DocabGetBucketResult(new BucketData(name, createDate));
                }

            }
            catch (WebException ex)
            {
                // SetDocabException reads the error response when there is one, and it decides the
                // error code that GetBucketData's retry check looks at.
                result = new DocabGetBucketResult(SetDocabException(ex));
                Logger.Error($"接続中にエラーが発生しました。WebExceptionStatus:{ex.Status}");
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (UriFormatException ex)
            {
                // Both the WebProxy constructor and WebRequest.Create raise UriFormatException for
                // a malformed address. This proxy-settings message therefore also appears for a
                // bad host value.
                result = new DocabGetBucketResult(new DocabErrorData("プロキシの設定値が正しくありません。", string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (Exception ex)
            {
                // Anything else, including XmlException from a malformed body, becomes the generic
                // network-access message from the resources.
                result = new DocabGetBucketResult(new DocabErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }

            return result;

        }

        /// <summary>
        /// 通知の情報を取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <returns>通知の情報</returns>
        public DocabGetNoticeResult GetNoticeData(SettingItemAbstract setting)
        {
            DocabGetNoticeResult result = null;
            // Same retry rule as GetBucketData: up to RetryCount + 1 attempts, repeated only on
            // ConnectFailure or UnexpectedError.
            for (int counter = 0; counter <= Config.GetInstance(Config.SystemType.None).RetryCount; counter++)
            {
                result = GetNoticeDataWrapped(setting);

                if (result.IsSuccess || (DocabErrorCase.ConnectFailure != result.ErrorData.ErrorCase && DocabErrorCase.UnexpectedError != result.ErrorData.ErrorCase))
                {
                    break;
                }

                System.Threading.Thread.Sleep(Config.GetInstance(Config.SystemType.None).RetryInterval);
            }

            return result;
        }

        /// <summary>
        /// 通知の情報を取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <returns>通知の情報</returns>
        private DocabGetNoticeResult GetNoticeDataWrapped(SettingItemAbstract setting)
        {
            DocabGetNoticeResult result = null;

            // 接続情報の取得
            AccessInitialize();
            // As with the bucket call, the docabNotice query is carried inside the signed
            // resource.
            var resource = "/?docabNotice";
            DocabAuthorizationItem auth = new DocabAuthorizationItem()
            {
                HttpMethod = "GET",
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = string.Empty,
                HeaderDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now),
                NormalizeDocabHeader = string.Empty,
                NormalizeResource = resource,
            };

            try
            {
                // No request header log is written here. GetWebreq still logs the method and URL.
                HttpWebRequest webreq = GetWebreq(setting, auth, resource, null);

                XmlDocument responseBodyXml = new XmlDocument();
                // メッセージの送信
                using (HttpWebResponse webrequesEesult = webreq.GetResponse() as HttpWebResponse)
                {
                    using (Stream responseBodyStream = webrequesEesult.GetResponseStream())
                    {
                        // 成功した場合は200が帰ってくるので必ずresponseBodyStreamにはBODYが入っている。
                        Logger.Debug($"SecurityProtocol:{ServicePointManager.SecurityProtocol}");
                        responseBodyXml.Load(responseBodyStream);
                        responseBodyStream.Close();
                        Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(webrequesEesult));
                    }
                }

                // Xmlをパースし、通知リストを作成する。
                XmlNodeList xmlNodeList = responseBodyXml.GetElementsByTagName("DocabNoticeResult");
                // A body without any DocabNoticeResult element is an error. A DocabNoticeResult
                // that has no Notice children is a success with an empty list.
                if (xmlNodeList == null || xmlNodeList.Count <= 0)
                {
                    return new DocabGetNoticeResult(new DocabErrorData("情報の取得でエラーが発生しました。", string.Empty, string.Empty, string.Empty));
                }

                List<DocabNoticeData> noticeDatas = null;
                noticeDatas = new List<DocabNoticeData>();

                // Only direct children named Notice of the first DocabNoticeResult become entries,
                // and they are added in document order.
                foreach (XmlNode childNode in xmlNodeList[0])
                {
                    if (childNode.Name.Equals("Notice"))
                    {
                        DocabNoticeData noticeData = new DocabNoticeData();
                        
                        foreach (XmlNode node in childNode.ChildNodes)
                        {
                            // Child elements other than type, text and file are ignored. A missing
                            // one leaves that property unassigned on the new DocabNoticeData.
                            switch (node.Name)
                            {
                                case "type":
                                    noticeData.Type = node.InnerText;
                                    break;
                                case "text":
                                    noticeData.Text = node.InnerText;
                                    break;
                                case "file":
                                    noticeData.File = node.InnerText;
                                    break;
                            }
                        }

                        // A Notice is added even when none of its three fields was found.
                        noticeDatas.Add(noticeData);
                    }
                }

                result = new DocabGetNoticeResult(noticeDatas);
            }
            catch (WebException ex)
            {
                result = new DocabGetNoticeResult(SetDocabException(ex));
                // Only the structured error log is written here. The WebExceptionStatus line that
                // the other calls log is not.
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (UriFormatException ex)
            {
                result = new DocabGetNoticeResult(new DocabErrorData("プロキシの設定値が正しくありません。", string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (Exception ex)
            {
                result = new DocabGetNoticeResult(new DocabErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }

            return result;
        }

        /// <summary>
        /// バケットに存在する内容を格納したListを取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <returns>前方一致検索結果</returns>
        public DocabGetBucketListResult GetBucketListTargetDatas(SettingItemAbstract setting, string bucketName, string key)
        {
            // KeysMax from the configuration becomes the page size. For example, KeysMax 1000
            // gives max-keys=1000 on the first request and on every continuation.
            string maxKeysQuery = $"{MaxKeysKey}={Config.GetInstance(Config.SystemType.None).KeysMax.ToString()}";
            // The key is encoded segment by segment before it goes into the prefix query. A null
            // or blank key becomes an empty string, which sends prefix= with no value.
            key = EncodeUrl(key);
            string prefixQuery = $"{PrefixKey}={key}";

            // The first page is requested with no marker and no object-type header, through the
            // retrying GetBucketListData.
            DocabGetBucketListResult resultData = GetBucketListData(setting, bucketName, ObjectTypeEnum.NONE, maxKeysQuery, prefixQuery);

            // 全てのリストが取得できた場合、処理を返却する。
            if (!resultData.IsSuccess || !resultData.ListBucketResult.IsTrancate)
            {
                // The result is returned as is when the first call failed or the listing was not
                // truncated. Thanks to the short-circuit, IsTrancate is read only on a successful
                // result.
                return resultData;
            }

            // すべてのリストが取得できなかった場合、取得できていないすべてのリストを追加する。
            DocabGetBucketListResult tmpResultData;
            // Each round resumes after the entry at position Count - 1 of the list gathered so
            // far. For example, with max-keys=1000 and 2,500 matching keys, the first page is
            // followed by two more requests, and the loop stops when the third page reports no
            // truncation.
            do
            {
                // 最終オブジェクトのキーを指定し、再度リクエストを行う。
                ContentsData objData = resultData.ListBucketResult.ContentsDataList[resultData.ListBucketResult.ContentsDataList.Count - 1] as ContentsData;

                // The stored Key is unencoded, so it goes through the same segment-wise encoding
                // as the prefix before it becomes the marker.
                string workKey = EncodeUrl(objData.Key);

                string markerQuery = $"{MarkerKey}={workKey}";
                // The prefix is repeated on each continuation, so the later pages stay within the
                // same search.
                tmpResultData = GetBucketListData(setting, bucketName, ObjectTypeEnum.NONE, maxKeysQuery, prefixQuery, markerQuery);

                // ServerRequestInterval is waited after every page request, whether it succeeded
                // or failed, before the next step.
                System.Threading.Thread.Sleep(Config.GetInstance(Config.SystemType.None).ServerRequestInterval);

                // 処理が失敗した場合に処理を返却する（キャビネット）
                if (!tmpResultData.IsSuccess)
                {
                    // A failed page discards everything gathered so far. The returned result
                    // carries only that page's error.
                    resultData = new DocabGetBucketListResult(tmpResultData.ErrorData);
                    break;
                }

                foreach (ContentsData contentsData in tmpResultData.ListBucketResult.ContentsDataList.Values)
                {
                    // Entries of the new page are added to the first page's list under their Key.
                    resultData.ListBucketResult.ContentsDataList.Add(contentsData.Key, contentsData);
                }
            }
            while (tmpResultData.ListBucketResult.IsTrancate);

            return resultData;
        }

        /// <summary>
        /// バケットに存在する内容を格納したListを取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <returns>フォルダ配下に存在するファイル一覧</returns>
        public DocabGetBucketListResult GetBucketListAllData(SettingItemAbstract setting, string bucketName)
        {
            string maxKeysQuery = $"{MaxKeysKey}={Config.GetInstance(Config.SystemType.None).KeysMax.ToString()}";

            // Same paging as GetBucketListTargetDatas, but with no prefix, so it walks every key
            // in the bucket.
            DocabGetBucketListResult resultData = GetBucketListData(setting, bucketName, ObjectTypeEnum.NONE, maxKeysQuery);

            // 全てのリストが取得できた場合、一覧を返却する。
            if (!resultData.IsSuccess || !resultData.ListBucketResult.IsTrancate)
            {
                return resultData;
            }

            // すべてのリストが取得できなかった場合、取得できていないすべてのリストを追加する。
            DocabGetBucketListResult tmpResultData;
            do
            {
                // 最終オブジェクトのキーを指定し、再度リクエストを行う。
                int cnt = resultData.ListBucketResult.ContentsDataList.Count - 1;
                ContentsData objData = resultData.ListBucketResult.ContentsDataList[cnt].As<ContentsData>();

                string key = EncodeUrl(objData.Key);

                string markerQuery = $"{MarkerKey}={key}";
                // The marker is the only parameter besides max-keys, so each continuation resumes
                // over the whole bucket.
                tmpResultData = GetBucketListData(setting, bucketName, ObjectTypeEnum.NONE, maxKeysQuery, markerQuery);

                System.Threading.Thread.Sleep(Config.GetInstance(Config.SystemType.None).ServerRequestInterval);

                // 処理が失敗した場合に処理を返却する（キャビネット）
                if (!tmpResultData.IsSuccess)
                {
                    // As in the prefixed listing, a failed page replaces the gathered list with
                    // that page's error.
                    resultData = new DocabGetBucketListResult(tmpResultData.ErrorData);
                    break;
                }

                foreach (ContentsData contentsData in tmpResultData.ListBucketResult.ContentsDataList.Values)
                {
                    resultData.ListBucketResult.ContentsDataList.Add(contentsData.Key, contentsData);
                }
            }
            while (tmpResultData.ListBucketResult.IsTrancate);

            return resultData;
        }

        /// <summary>
        /// docabに存在する内容を格納したListを取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="key">取得対象のキー</param>
        /// <returns>displayName, DisplayNameの情報</returns>
        public DocabGetBucketListResult GetDocabListData(SettingItemAbstract setting, string bucketName, string key)
        {
            // Two separate fully paged listings are made with the same prefix: cabinets first,
            // then folders, each through GetDocabTargetData.
            DocabGetBucketListResult cabinetDatas = GetDocabTargetData(setting, bucketName, key, ObjectTypeEnum.CABINET);
            if (!cabinetDatas.IsSuccess)
            {
                // A cabinet failure returns before the folder listing is requested.
                return new DocabGetBucketListResult(cabinetDatas.ErrorData);
            }

            // 処理が失敗した場合に処理を返却する（フォルダ）
            DocabGetBucketListResult folderDatas = GetDocabTargetData(setting, bucketName, key, ObjectTypeEnum.FOLDER);
            if (!folderDatas.IsSuccess)
            {
                // A folder failure also discards the cabinet list that was already fetched.
                return new DocabGetBucketListResult(folderDatas.ErrorData);
            }

            // キャビネットのリストにフォルダのリストを追加する。
            DocabGetBucketListResult resultData = new DocabGetBucketListResult(cabinetDatas.ListBucketResult);

            foreach (ContentsData contentsData in folderDatas.ListBucketResult.ContentsDataList.Values)
            {
                // Folder entries are added to the cabinet list under their keys, so one list holds
                // both kinds.
                resultData.ListBucketResult.ContentsDataList.Add(contentsData.Key, contentsData);
            }

            return resultData;
        }

        /// <summary>
        /// バケットに存在する内容を格納したListを取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <returns>オブジェクトのキー一覧</returns>
        public DocabGetBucketListResult GetDocabTargetFolderData(ListBucketResult list, SettingItemAbstract setting, string bucketName, string key)
        {
            string maxKeysQuery = $"{MaxKeysKey}={Config.GetInstance(Config.SystemType.None).KeysMax.ToString()}";

            // The prefix is encoded the same way as in the other listings, so a null or blank key
            // gives an empty prefix.
            key = EncodeUrl(key);
            string prefixQuery = $"{PrefixKey}={key}";

            // The caller's list is wrapped directly, and the page fetched below is added to it
            // through ListBucketResult.Add.
            DocabGetBucketListResult resultData = new DocabGetBucketListResult(list);

            // 検索リストから最後のフォルダを取得
            var folderList = new List<ContentsData>();
            // Collects the entries for which IsCabinet() is false, in enumeration order. The last
            // of them becomes the resume point.
            foreach (ContentsData contentsData in resultData.ListBucketResult.ContentsDataList.Values)
            {
                if (contentsData.IsCabinet())
                {
                    continue;
                }

                folderList.Add(contentsData);
            }

            // Precondition: list must hold at least one entry whose IsCabinet() is false. With
            // none, Count - 1 is -1, and this method does not catch the
            // ArgumentOutOfRangeException that the indexer throws.
            ContentsData tmpData = folderList[folderList.Count - 1];

            string workKey = EncodeUrl(tmpData.Key);

            string markerQuery = $"{MarkerKey}={workKey}";

            // Exactly one FOLDER-typed request is made, with the same prefix, resuming after that
            // entry. The method does not follow further truncated pages, so it adds at most one
            // page of max-keys entries.
            var tmpResultData = GetBucketListData(setting, bucketName, ObjectTypeEnum.FOLDER, maxKeysQuery, prefixQuery, markerQuery);

            System.Threading.Thread.Sleep(Config.GetInstance(Config.SystemType.None).ServerRequestInterval);

            // 処理が失敗した場合に処理を返却する
            if (!tmpResultData.IsSuccess)
            {
                // On failure the caller's list is not returned; only the error is.
                return new DocabGetBucketListResult(tmpResultData.ErrorData);
            }

            resultData.ListBucketResult.Add(tmpResultData.ListBucketResult);

            return resultData;
        }

        /// <summary>
        /// バケットに存在する内容を格納したListを取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="key">取得対象のキー</param>
        /// <returns>キーの情報</returns>
        public DocabGetCommonPrefixListResult GetCommonPrefixListData(SettingItemAbstract setting, string bucketName, string key)
        {
            int maxKeys = Config.GetInstance(Config.SystemType.None).KeysMax;
            // The page size comes from KeysMax, as in the other listings.
            string maxKeysQuery = $"{MaxKeysKey}={maxKeys.ToString()}";

            key = EncodeUrl(key);
            string prefixQuery = $"{PrefixKey}={key}";

            // delimiter=/ is sent on the first page and on every continuation of this listing.
            string delimiterQuery = "delimiter=/";
            DocabGetCommonPrefixListResult resultData = null;

            // keyが空文字の場合は一番上の階層を検索するため、prefixの指定を行わない。
            if (string.IsNullOrEmpty(key))
            {
                // The check runs on the encoded key, so null, empty and whitespace-only keys all
                // list the top level, because EncodeUrl returns an empty string for each of them.
                resultData = GetCommonPrefixListData(setting, bucketName, maxKeysQuery, delimiterQuery);
            }
            else
            {
                // These calls pass four or more strings after bucketName, so they bind to the
                // params overload below rather than to this method. A call with one extra string
                // would resolve to this three-string method instead.
                resultData = GetCommonPrefixListData(setting, bucketName, maxKeysQuery, delimiterQuery, prefixQuery);
            }
                        

            // 全てのリストが取得できた場合、処理を返却する。
            if (!resultData.IsSuccess || !resultData.ListCommonPrefixResult.IsTrancate)
            {
                // A failed first call, or a listing that was not truncated, is returned without
                // any further request.
                return resultData;
            }

            // すべてのリストが取得できなかった場合、取得できていないすべてのリストを追加する。
            DocabGetCommonPrefixListResult tmpResultData;
            do
            {
                // 最終オブジェクトのキーを指定し、再度リクエストを行う。
                CommonPrefix objData = resultData.ListCommonPrefixResult.CommonPrefixList[resultData.ListCommonPrefixResult.CommonPrefixList.Count - 1] as CommonPrefix;

                string workKey = EncodeUrl(objData.Key);

                string markerQuery = $"{MarkerKey}={workKey}";
                tmpResultData = null;
                
                // The prefix is repeated on continuations only when it was used on the first page.
                // The marker always comes last.
                if (string.IsNullOrEmpty(key))
                {
                    tmpResultData = GetCommonPrefixListData(setting, bucketName, maxKeysQuery, delimiterQuery, markerQuery);
                }
                else
                {
                    tmpResultData = GetCommonPrefixListData(setting, bucketName, maxKeysQuery, delimiterQuery, prefixQuery, markerQuery);
                }

                // The configured interval follows every continuation request, whatever its
                // outcome.
                System.Threading.Thread.Sleep(Config.GetInstance(Config.SystemType.None).ServerRequestInterval);

                // 処理が失敗した場合に処理を返却する（キャビネット）
                if (!tmpResultData.IsSuccess)
                {
                    // A failed continuation replaces all gathered prefixes with that request's
                    // error.
                    resultData = new DocabGetCommonPrefixListResult(tmpResultData.ErrorData);
                    break;
                }

                foreach (CommonPrefix commonPrefixData in tmpResultData.ListCommonPrefixResult.CommonPrefixList.Values)
                {
                    // New prefixes are added under their Key to the list from the first page.
                    resultData.ListCommonPrefixResult.CommonPrefixList.Add(commonPrefixData.Key, commonPrefixData);
                }
            }
            while (tmpResultData.ListCommonPrefixResult.IsTrancate);

            return resultData;
        }

        /// <summary>
        /// バケットに存在する内容を格納したListを取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="param">クエリ文字列</param>
        /// <returns>バケットに存在する内容を格納したList</returns>
        public DocabGetBucketListResult GetBucketListData(SettingItemAbstract setting, string bucketName, ObjectTypeEnum objectType, params string[] param)
        {
            DocabGetBucketListResult result = null;
            // Same retry rule as GetBucketData. The same query strings and object type are sent
            // unchanged on every attempt.
            for (int counter = 0; counter <= Config.GetInstance(Config.SystemType.None).RetryCount; counter++)
            {
                result = GetBucketListDataWrapped(
                    setting,
                    bucketName,
                    objectType,
                    param);

                if (result.IsSuccess || (DocabErrorCase.ConnectFailure != result.ErrorData.ErrorCase && DocabErrorCase.UnexpectedError != result.ErrorData.ErrorCase))
                {
                    break;
                }
                
                System.Threading.Thread.Sleep(Config.GetInstance(Config.SystemType.None).RetryInterval);
            }

            return result;
        }

        /// <summary>
        /// バケットに存在する内容を格納したListを取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="param">クエリ文字列</param>
        /// <returns>バケットに存在する内容を格納したList</returns>
        private DocabGetBucketListResult GetBucketListDataWrapped(SettingItemAbstract setting, string bucketName, ObjectTypeEnum objectType, params string[] param)
        {
            DocabGetBucketListResult result = null;

            // 接続情報の取得
            AccessInitialize();
            // Listing requests sign and address the bucket root with a trailing slash. The query
            // strings go only into the URL, not into NormalizeResource.
            string resource = $"/{bucketName}/";

            var headerDic = new Dictionary<string, string>();
            // The object-type header is added only for CABINET and FOLDER; NONE leaves the
            // dictionary empty.
            switch (objectType)
            {
                case ObjectTypeEnum.CABINET:
                    headerDic.Add(ObjectTypeKey, ObjectTypeCabinetValue);
                    break;

                case ObjectTypeEnum.FOLDER:
                    headerDic.Add(ObjectTypeKey, ObjectTypeFolderValue);
                    break;
            }

            // The same headerDic is turned into the signed header string here and sent as real
            // headers by GetWebreq, so what is signed and what is sent come from one source.
            DocabAuthorizationItem auth = new DocabAuthorizationItem()
            {
                HttpMethod = "GET",
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = string.Empty,
                HeaderDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now),
                NormalizeDocabHeader = GetNormalizeDocabHeaderString(headerDic),
                NormalizeResource = resource,
            };

            try
            {
                HttpWebRequest webreq = GetWebreq(setting, auth, resource, param, headerDic);

                
                XmlDocument responseBodyXml = new XmlDocument();
                ListBucketResult tmpResult;
                
                // メッセージの送信
                using (HttpWebResponse webrequesEesult = webreq.GetResponse() as HttpWebResponse)
                {
                    using (Stream responseBodyStream = webrequesEesult.GetResponseStream())
                    {
                        // 成功した場合は200が帰ってくるので必ずresponseBodyStreamにはBODYが入っている。
                        Logger.Debug($"SecurityProtocol:{ServicePointManager.SecurityProtocol}");
                        responseBodyXml.Load(responseBodyStream);
                        responseBodyStream.Close();
                        Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(webrequesEesult));

                    }
                }

                // ListBucketResult parses the XML itself. Its IsSuccess decides between wrapping
                // it and returning the fixed read-error result.
                tmpResult = new ListBucketResult(responseBodyXml);
                // ListBucketResultを作成する。
                if (tmpResult.IsSuccess)
                {
                    result = new DocabGetBucketListResult(tmpResult);
                }
                else
                {
                    result = new DocabGetBucketListResult(new DocabErrorData("情報の取得でエラーが発生しました。", string.Empty, string.Empty, string.Empty));
                }
                
            }
            catch (WebException ex)
            {
                // The returned error code comes from SetDocabException, and GetBucketListData's
                // retry check reads it.
                result = new DocabGetBucketListResult(SetDocabException(ex));
                Logger.Error($"接続中にエラーが発生しました。WebExceptionStatus:{ex.Status}");
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (UriFormatException ex)
            {
                result = new DocabGetBucketListResult(new DocabErrorData("プロキシの設定値が正しくありません。", string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (Exception ex)
            {
                result = new DocabGetBucketListResult(new DocabErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }

            return result;
        }

        /// <summary>
        /// バケットに存在する内容を格納したListを取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="param">クエリ文字列</param>
        /// <returns>オブジェクトのキー一覧</returns>
        public DocabGetCommonPrefixListResult GetCommonPrefixListData(SettingItemAbstract setting, string bucketName, params string[] param)
        {
            // This overload has no retry loop, so each call, including each page of the paged
            // listing, is a single attempt.
            DocabGetCommonPrefixListResult result = null;

            // 接続情報の取得
            AccessInitialize();
            string resource = $"/{bucketName}/";

            // Prefix listings send no object-type header, so NormalizeDocabHeader is empty.
            DocabAuthorizationItem auth = new DocabAuthorizationItem()
            {
                HttpMethod = "GET",
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = string.Empty,
                HeaderDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now),
                NormalizeDocabHeader = string.Empty,
                NormalizeResource = resource,
            };

            try
            {
                HttpWebRequest webreq = GetWebreq(setting, auth, resource, param);

                XmlDocument responseBodyXml = new XmlDocument();

                // メッセージの送信
                using (HttpWebResponse webrequesEesult = webreq.GetResponse() as HttpWebResponse)
                {
                    using (Stream responseBodyStream = webrequesEesult.GetResponseStream())
                    {
                        // 成功した場合は200が帰ってくるので必ずresponseBodyStreamにはBODYが入っている。
                        Logger.Debug($"SecurityProtocol:{ServicePointManager.SecurityProtocol}");
                        responseBodyXml.Load(responseBodyStream);
                        responseBodyStream.Close();
                        Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(webrequesEesult));
                    }
                }

                ListCommonPrefixResult tmpResult = null;

                // ListCommonPrefixResult parses the body, and its IsSuccess selects between the
                // parsed list and the fixed read-error result.
                tmpResult = new ListCommonPrefixResult(responseBodyXml);

                // ListBucketResultを作成する。
                if (tmpResult.IsSuccess)
                {
                    result = new DocabGetCommonPrefixListResult(tmpResult);
                }
                else
                {
                    result = new DocabGetCommonPrefixListResult(new DocabErrorData("情報の取得でエラーが発生しました。", string.Empty, string.Empty, string.Empty));
                }

            }
            catch (WebException ex)
            {
                result = new DocabGetCommonPrefixListResult(SetDocabException(ex));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (UriFormatException ex)
            {
                result = new DocabGetCommonPrefixListResult(new DocabErrorData("プロキシの設定値が正しくありません。", string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (Exception ex)
            {
                result = new DocabGetCommonPrefixListResult(new DocabErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }

            return result;
        }

        /// <summary>
        /// 指定したパスのフォルダをバケットにアップロードする。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="keyName">キー名</param>
        /// <param name="dirpath">アップロード対象のフォルダのパス</param>
        /// <returns>アップロードの結果</returns>
        public DocabCopyActionResult PutDirectoryObject(SettingItemAbstract setting, string bucketName, string keyName, string dirpath)
        {
            DocabCopyActionResult result = null;
            AccessInitialize();
            // The key is encoded per segment and then given a trailing slash. For example, keyName
            // a/b in bucket bkt gives the resource /bkt/a/b/.
            string key = EncodeUrl(keyName);

            string resource = $"/{bucketName}/{key}/";
            // These lines run before the try block, so an exception they raise reaches the caller
            // instead of becoming an error result.
            var dirinfo = new DirectoryInfo(dirpath);
            var dirLastModified = TimeZoneInfo.ConvertTimeToUtc(dirinfo.LastWriteTime);

            var headerDic = new Dictionary<string, string>();
            // The time is converted to UTC first because the r format writes the DateTime value
            // with a GMT suffix and does not convert it.
            headerDic.Add(UploadService.ContentLastModifiedKey, dirLastModified.ToString("r"));
            // Both headers are signed through NormalizeDocabHeader and sent by GetWebreq. The
            // object-type value marks this PUT as a folder.
            headerDic.Add(UploadService.ObjectTypeKey, UploadService.ObjectTypeFolderKey);

            DocabAuthorizationItem auth = new DocabAuthorizationItem()
            {
                HttpMethod = "PUT",
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = string.Empty,
                HeaderDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now),
                NormalizeDocabHeader = GetNormalizeDocabHeaderString(headerDic),
                NormalizeResource = resource,
            };

            try
            {
                HttpWebRequest webreq = GetWebreq(setting, auth, resource, null, headerDic);
                // ContentLength 0 sends the PUT with an empty body, and the request stream is
                // never opened.
                webreq.ContentLength = 0;
                Logger.Info(OutputLogsService.OutputHttpRequestHeaderLogs(webreq, resource));
                Logger.Info(OutputLogsService.OutputHttpRequestBodyLogs(dirinfo.FullName));

                // This is a single attempt with no retry wrapper. The response is only logged and
                // its body is not read.
                using (HttpWebResponse webrequesEesult = webreq.GetResponse() as HttpWebResponse)
                {
                    Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(webrequesEesult));
                    Logger.Debug($"SecurityProtocol:{ServicePointManager.SecurityProtocol}");
                }

                result = new DocabCopyActionResult(true);
            }
            catch (WebException ex)
            {
                result = new DocabCopyActionResult(SetDocabException(ex));
                Logger.Error($"接続中にエラーが発生しました。WebExceptionStatus:{ex.Status}");
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (UriFormatException ex)
            {
                result = new DocabCopyActionResult(new DocabErrorData("プロキシの設定値が正しくありません。", string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (Exception ex)
            {
                result = new DocabCopyActionResult(new DocabErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }

            return result;
        }

        /// <summary>
        /// 指定したパスのファイルをバケットにアップロードする。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="keyName">キー名</param>
        /// <param name="localFilePath">アップロード対象のフォルダのパス</param>
        /// <param name="isCanceled">キャンセルフラグ</param>
        /// <returns>アップロードの結果</returns>
        public DocabCopyActionResult PutFileObject(SettingItemAbstract setting, string bucketName, string keyName, string localFilePath, Func<bool> isCanceled)
        {
            DocabCopyActionResult result = null;
            AccessInitialize();
            string key = EncodeUrl(keyName);

            // Unlike PutDirectoryObject, no trailing slash is added, so the object is stored under
            // the plain key.
            string resource = $"/{bucketName}/{key}";
            // The file's last write time is read before the try block, so an exception here
            // reaches the caller.
            var fileinfo = new FileInfo(localFilePath);
            var fileLastWriteTime = TimeZoneInfo.ConvertTimeToUtc(fileinfo.LastWriteTime);
            
            var headerDic = new Dictionary<string, string>();
            headerDic.Add(UploadService.ContentLastModifiedKey, fileLastWriteTime.ToString("r"));
            // The object-type header marks this PUT as a file. Like the modified time, it is both
            // signed and sent.
            headerDic.Add(UploadService.ObjectTypeKey, UploadService.ObjectTypeFileKey);

            DocabAuthorizationItem auth = new DocabAuthorizationItem()
            {
                HttpMethod = "PUT",
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = string.Empty,
                HeaderDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now),
                NormalizeDocabHeader = GetNormalizeDocabHeaderString(headerDic),
                NormalizeResource = resource,
            };

            try
            {
                HttpWebRequest webreq = GetWebreq(setting, auth, resource, null, headerDic);
                Logger.Info(OutputLogsService.OutputHttpRequestHeaderLogs(webreq, resource));
                Logger.Info(OutputLogsService.OutputHttpRequestBodyLogs(localFilePath));

                // 4,194,304 bytes is 4 MiB per read. For example, a 10 MiB file is sent in three
                // writes of 4, 4 and 2 MiB.
                int bufferLength = 4194304;
                using (FileStream fileStream = new FileStream(localFilePath, FileMode.Open, FileAccess.Read))
                {
                    // ContentLength has to be known before GetRequestStream because write
                    // buffering is turned off, so the body is streamed to the connection rather
                    // than held in memory first.
                    webreq.ContentLength = fileStream.Length;
                    webreq.AllowWriteStreamBuffering = false;       // リクエスト時のストリーム送信用バッファを無効
                    webreq.PreAuthenticate = true;                  // 事前認証を有効
                    byte[] buffer = new byte[bufferLength];
                    int readSize = 0;
                    using (Stream bodyStream = webreq.GetRequestStream())
                    {
                        Logger.Debug($"SecurityProtocol:{ServicePointManager.SecurityProtocol}");
                        // Read returns 0 only at the end of the file. Cancellation is polled after
                        // each read and before that chunk is written, so it takes effect at the
                        // next chunk boundary.
                        while ((readSize = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            // キャンセルかどうか
                            if (isCanceled())
                            {
                                result = new DocabCopyActionResult(false);
                                Logger.Debug("アップロード処理中に処理がキャンセルされました。");
                                result.IsCancel = true;
                                result.IsCancel = true;
                                // Returning here disposes the request stream with fewer bytes than
                                // ContentLength. The WebException that this raises replaces the
                                // return and is caught by the filtered catch below, because
                                // IsCancel is already set, and the method then returns this cancel
                                // result at its end.
                                return result;
                            }

                            bodyStream.Write(buffer, 0, readSize);
                        }
                    }

                    fileStream.Close();
                }

                // The response is requested only after the whole body has been written. A server
                // error status surfaces here as a WebException.
                using (HttpWebResponse webrequesEesult = webreq.GetResponse() as HttpWebResponse)
                {
                    Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(webrequesEesult));
                }

                // result stays null until this point or until a cancel, so a WebException raised
                // earlier skips the filtered catch and goes to the normal conversion.
                result = new DocabCopyActionResult(true);
            }
            catch (WebException) when (result != null && result.IsCancel)
            {
                // キャンセルで書き込み途中の送信ストリームを閉じると例外になるが、結果はキャンセルのまま返す
            }
            catch (WebException ex)
            {
                result = new DocabCopyActionResult(SetDocabException(ex));
                Logger.Error($"接続中にエラーが発生しました。WebExceptionStatus:{ex.Status}");
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (UriFormatException ex)
            {
                result = new DocabCopyActionResult(new DocabErrorData("プロキシの設定値が正しくありません。", string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (Exception ex)
            {
                result = new DocabCopyActionResult(new DocabErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }

            return result;
        }
        
        /// <summary>
        /// 指定したパスのオブジェクトのヘッダを取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="targets">対象オブジェクトのキー</param>
        /// <returns>取得結果</returns>
        public DocabGetBucketListResult HeadObjects(SettingItemAbstract setting, string bucketName, HashSet<string> targets)
        {
            List<DocabHeadObjectHeadderResult> resultList = new List<DocabHeadObjectHeadderResult>();
            // Collects the objects found, keyed by their full key. It becomes the result when
            // every target is checked without an error.
            ListBucketResult responses = new ListBucketResult();

            foreach (var target in targets)
            {
                // Each target becomes a bucket key under the configured UploadPath through
                // TargetObjectData.GetObjectKey, with the file probed first.
                string keyName = TargetObjectData.GetObjectKey(setting.BasicItem.UploadPath, target, "");

                // ファイルが存在しているかどうかの確認
                var result = HeadObject(setting, bucketName, keyName);
                // Each HEAD, including any retries inside HeadObject, is followed by the
                // configured interval. A target that is neither a file nor a folder therefore
                // costs two HEAD requests and two waits.
                System.Threading.Thread.Sleep(Config.GetInstance(Config.SystemType.None).ServerRequestInterval);

                // IsSuccess with IsAddObject false means the object exists. IsSuccess with
                // IsAddObject true is the 404 case from HeadObjectWrapped, which falls through to
                // the folder check below.
                if (result.IsSuccess)
                {
                    if (!result.HeadObjectHeadder.IsAddObject)
                    {
                        resultList.Add(result);
                        // 結果格納用の一覧に追加
                        var contentsData = new ContentsData();
                        // A date that cannot be parsed becomes DateTime.MinValue and a size that
                        // cannot be parsed becomes 0, so one odd header value does not abort the
                        // check.
                        contentsData.ContentLastModifiedDate = DateTime.TryParse(result.HeadObjectHeadder.ContentLastModified, out DateTime dateTime) ? dateTime : DateTime.MinValue;
                        contentsData.Key = result.HeadObjectHeadder.KeyName;
                        contentsData.Size = long.TryParse(result.HeadObjectHeadder.Size, out long size) ? size : 0;
                        contentsData.ObjectType = UploadService.ObjectTypeFileKey;
                        responses.ContentsDataList.Add(contentsData.Key, contentsData);
                        // A found file skips the folder probe for this target.
                        continue;
                    }
                }
                else
                {
                    // 404以外は異常なので終了する。
                    var fullOperationResult = GetBucketListAllData(setting, bucketName);
                    // Any HEAD failure other than 404 stops the per-target checks and lists the
                    // whole bucket instead. If that listing fails too, the HEAD error is returned,
                    // not the listing error.
                    if (!fullOperationResult.IsSuccess)
                    {
                        return new DocabGetBucketListResult(result.ErrorData);
                    }

                    return fullOperationResult;
                }

                // ファイルが存在していない場合、フォルダの確認を行う
                keyName = $"{keyName}/";
                // Folders are written with a trailing slash by PutDirectoryObject, so the same key
                // plus / is probed next.
                result = HeadObject(setting, bucketName, keyName);
                System.Threading.Thread.Sleep(Config.GetInstance(Config.SystemType.None).ServerRequestInterval);

                if (result.IsSuccess)
                {
                    if (!result.HeadObjectHeadder.IsAddObject)
                    {
                        resultList.Add(result);
                        // 結果格納用の一覧に追加
                        var contentsData = new ContentsData();
                        contentsData.ContentLastModifiedDate = DateTime.TryParse(result.HeadObjectHeadder.ContentLastModified, out DateTime dateTime) ? dateTime : DateTime.MinValue;
                        contentsData.Key = result.HeadObjectHeadder.KeyName;
                        contentsData.Size = long.TryParse(result.HeadObjectHeadder.Size, out long size) ? size : 0;
                        contentsData.ObjectType = UploadService.ObjectTypeFolderKey;
                        // A folder found here is typed with the folder constant. If this HEAD also
                        // reports 404, the target is left out of the result.
                        responses.ContentsDataList.Add(contentsData.Key, contentsData);
                    }
                }
                else
                {
                    // 404以外は異常なので終了する。
                    var fullOperationResult = GetBucketListAllData(setting, bucketName);
                    // As with the file probe, a failure here falls back to the full bucket listing
                    // and reports the HEAD error if that listing also fails.
                    if (!fullOperationResult.IsSuccess)
                    {
                        return new DocabGetBucketListResult(result.ErrorData);
                    }

                    return fullOperationResult;
                }
            }

            // The result holds only the targets found as files or folders; absent targets leave no
            // entry.
            return new DocabGetBucketListResult(responses);
        }

        /// <summary>
        /// 指定したパスのオブジェクトのヘッダを取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="key">対象オブジェクトのキー</param>
        /// <returns>取得結果</returns>
        public DocabExistTargetObjectsResult ExistObjects(SettingItemAbstract setting, string bucketName, string key)
        {
            // The key is used as given, and no slash is added here, unlike the folder probe in
            // HeadObjects.
            var resultData = HeadObject(setting, bucketName, key);

            // キー抽出の結果作成
            DocabExistTargetObjectsResult exResultData;
            if (resultData.IsSuccess)
            {
                exResultData = new DocabExistTargetObjectsResult();
            }
            else
            {
                exResultData = new DocabExistTargetObjectsResult(resultData.ErrorData);
            }

            // This is true only for a successful HEAD of an existing object. A 404 gives a success
            // result with false, and an error gives an error result with false.
            exResultData.ExistsDocabFolder = resultData.IsSuccess && !resultData.HeadObjectHeadder.IsAddObject;

            return exResultData;
        }

        /// <summary>
        /// 指定したパスのオブジェクトのヘッダを取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="keyName">キー名</param>
        /// <returns>取得結果</returns>
        public DocabHeadObjectHeadderResult HeadObject(SettingItemAbstract setting, string bucketName, string keyName)
        {
            DocabHeadObjectHeadderResult result = null;
            // Same retry rule as GetBucketData. A 404 comes back from HeadObjectWrapped as a
            // success result, so it never triggers a retry.
            for (int counter = 0; counter <= Config.GetInstance(Config.SystemType.None).RetryCount; counter++)
            {
                result = HeadObjectWrapped(setting, bucketName, keyName);

                if (result.IsSuccess || (DocabErrorCase.ConnectFailure != result.ErrorData.ErrorCase && DocabErrorCase.UnexpectedError != result.ErrorData.ErrorCase))
                {
                    break;
                }

                System.Threading.Thread.Sleep(Config.GetInstance(Config.SystemType.None).RetryInterval);
            }

            return result;
        }

        /// <summary>
        /// 指定したパスのオブジェクトのヘッダを取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="keyName">キー名</param>
        /// <returns>取得結果</returns>
        private DocabHeadObjectHeadderResult HeadObjectWrapped(SettingItemAbstract setting, string bucketName, string keyName)
        {
            DocabHeadObjectHeadderResult result = null;

            // 接続情報の取得
            AccessInitialize();
            string key = EncodeUrl(keyName);

            // The resource is signed and requested with the encoded key, while KeyName below keeps
            // the unencoded form.
            string resource = $"/{bucketName}/{key}";
            DocabAuthorizationItem auth = new DocabAuthorizationItem()
            {
                HttpMethod = "HEAD",
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = string.Empty,
                HeaderDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now),
                NormalizeDocabHeader = string.Empty,
                NormalizeResource = resource,
            };

            try
            {
                // This raises the process-wide default connection limit to 10 before every HEAD.
                // The limit applies to service points created afterwards, for all HttpWebRequest
                // traffic in the process.
                ServicePointManager.DefaultConnectionLimit = 10;
                // The request is built and sent in one expression. Only the response headers are
                // used, and its body is not read.
                using (HttpWebResponse webrequesEesult = GetWebreq(setting, auth, resource, null).GetResponse() as HttpWebResponse)
                {
                    Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(webrequesEesult));
                    Logger.Debug($"SecurityProtocol:{ServicePointManager.SecurityProtocol}");
                    var headObjectHeadder = new HeadObjectHeadder();
                    // AllKeys lists header names as received, and LINQ Contains compares them
                    // exactly, case included. Each value is therefore taken only when the name
                    // matches the spelling written here; otherwise the field is an empty string.
                    var Keys = webrequesEesult.Headers.AllKeys;
                    headObjectHeadder.LockStatus = Keys.Contains("x-docab-lock-status") ? webrequesEesult.Headers["x-docab-lock-status"] : string.Empty;
                    headObjectHeadder.LockOwnerId = Keys.Contains("x-docab-lock-owner-id") ? webrequesEesult.Headers["x-docab-lock-owner-id"] : string.Empty;
                    headObjectHeadder.LockOwnerName = Keys.Contains("x-docab-lock-woner-name") ? webrequesEesult.Headers["x-docab-lock-woner-name"] : string.Empty;
                    headObjectHeadder.ContentLastModified = Keys.Contains("x-docab-content-last-modified") ? webrequesEesult.Headers["x-docab-content-last-modified"] : string.Empty;
                    // Content-Length of the HEAD reply is kept as a string; HeadObjects parses it
                    // into the size.
                    headObjectHeadder.Size = Keys.Contains("Content-Length") ? webrequesEesult.Headers["Content-Length"] : string.Empty;
                    // KeyName is the unencoded key passed in, and HeadObjects uses it as the list
                    // key.
                    headObjectHeadder.KeyName = keyName;
                    result = new DocabHeadObjectHeadderResult(headObjectHeadder);
                }

            }
            catch (WebException ex)
            {
                try
                {
                    var webResponse = ex.Response as HttpWebResponse;
                    if (webResponse != null)
                    {
                        // A 404 is the expected answer for an absent object. It becomes a success
                        // result with IsAddObject true, so callers can tell absence from failure.
                        if (ex.Status == WebExceptionStatus.ProtocolError && webResponse.StatusCode == HttpStatusCode.NotFound)
                        {
                            Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(webResponse));

                            return new DocabHeadObjectHeadderResult(new HeadObjectHeadder() { IsAddObject = true });
                        }
                    }
                }
                catch
                {
                    // 処理なし
                }

                // Any other status, or a failure while inspecting the response, falls through to
                // here. A HEAD error response has no body, so SetDocabException's XML load fails
                // and its fallback branch picks the code, with Forbidden for a 403.
                result = new DocabHeadObjectHeadderResult(SetDocabException(ex));
                Logger.Error($"接続中にエラーが発生しました。WebExceptionStatus:{ex.Status}");
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (UriFormatException ex)
            {
                result = new DocabHeadObjectHeadderResult(new DocabErrorData("プロキシの設定値が正しくありません。", string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (Exception ex)
            {
                result = new DocabHeadObjectHeadderResult(new DocabErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }

            return result;
        }

        /// <summary>
        /// 指定したパスのオブジェクトをダウンロードする。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="keyName">キー名</param>
        /// <param name="destPath">保存先</param>
        /// <returns>ダウンロードの結果</returns>
        public DocabCopyActionResult GetObject(SettingItemAbstract setting, string bucketName, string keyName, string destPath)
        {
            DocabCopyActionResult result = null;

            // 接続情報の取得
            AccessInitialize();
            string key = EncodeUrl(keyName);

            string resource = $"/{bucketName}/{key}";
            DocabAuthorizationItem auth = new DocabAuthorizationItem()
            {
                HttpMethod = "GET",
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = string.Empty,
                HeaderDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now),
                NormalizeDocabHeader = string.Empty,
                NormalizeResource = resource,
            };

            try
            {
                // This is a single attempt with no retry wrapper.
                HttpWebRequest webreq = GetWebreq(setting, auth, resource, null);

                // The download is copied in 4 MiB chunks, the same size as the upload buffer.
                int bufferLength = 4194304;

                using (HttpWebResponse webrequesEesult = webreq.GetResponse() as HttpWebResponse)
                {
                    using (Stream bodyStream = webrequesEesult.GetResponseStream())
                    {
                        // FileMode.Create overwrites an existing file at destPath. The file is
                        // opened only after GetResponse returned without an error.
                        using (FileStream fileStream = new FileStream(destPath, FileMode.Create, FileAccess.Write))
                        {
                            Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(webrequesEesult));
                            Logger.Debug($"SecurityProtocol:{ServicePointManager.SecurityProtocol}");
                            byte[] buffer = new byte[bufferLength];
                            // The copy runs until Read returns 0, which marks the end of the
                            // response body.
                            while (true)
                            {
                                int readSize = bodyStream.Read(buffer, 0, buffer.Length);
                                if (readSize == 0)
                                {
                                    break;
                                }

                                fileStream.Write(buffer, 0, readSize);
                            }
                        }
                    }
                }
                Logger.Info(OutputLogsService.OutputHttpResponseFileLogs(destPath));
                result = new DocabCopyActionResult(true);

            }
            catch (WebException ex)
            {
                result = new DocabCopyActionResult(SetDocabException(ex));
                Logger.Error($"接続中にエラーが発生しました。WebExceptionStatus:{ex.Status}");
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
                // On every failure path the file at destPath is removed if it exists, so no partly
                // written download remains.
                TryDeleteFile(destPath);
            }
            catch (UriFormatException ex)
            {
                result = new DocabCopyActionResult(new DocabErrorData("プロキシの設定値が正しくありません。", string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
                TryDeleteFile(destPath);
            }
            catch (IOException ex)
            {
                // File-system errors keep their own message and get their own code, DLIOException,
                // instead of the network message.
                result = new DocabCopyActionResult(new DocabErrorData(ex.Message, string.Empty, "DLIOException", string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
                TryDeleteFile(destPath);
            }
            catch (UnauthorizedAccessException ex)
            {
                // Access-denied errors on the destination get the IgnoranceAuthority code with the
                // exception's message.
                result = new DocabCopyActionResult(new DocabErrorData(ex.Message, string.Empty, "IgnoranceAuthority", string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
                TryDeleteFile(destPath);
            }
            catch (Exception ex)
            {
                result = new DocabCopyActionResult(new DocabErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
                TryDeleteFile(destPath);
            }

            return result;
        }

        /// <summary>
        /// 指定したパスのオブジェクトを削除する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="keyName">キー名</param>
        /// <returns>削除の結果</returns>
        public DocabCopyActionResult DeleteObject(SettingItemAbstract setting, string bucketName, string keyName)
        {
            DocabCopyActionResult result = null;

            // 接続情報の取得
            AccessInitialize();
            string key = EncodeUrl(keyName);

            string resource = $"/{bucketName}/{key}";
            DocabAuthorizationItem auth = new DocabAuthorizationItem()
            {
                HttpMethod = "DELETE",
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = string.Empty,
                HeaderDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now),
                NormalizeDocabHeader = string.Empty,
                NormalizeResource = resource,
            };

            try
            {
                // This is one DELETE attempt with no retry. Success means GetResponse returned
                // without a WebException; the response body is not read.
                using (HttpWebResponse webrequesEesult = GetWebreq(setting, auth, resource, null).GetResponse() as HttpWebResponse)
                {
                    Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(webrequesEesult));
                    Logger.Debug($"SecurityProtocol:{ServicePointManager.SecurityProtocol}");
                }

                result = new DocabCopyActionResult(true);

            }
            catch (WebException ex)
            {
                result = new DocabCopyActionResult(SetDocabException(ex));
                Logger.Error($"接続中にエラーが発生しました。WebExceptionStatus:{ex.Status}");
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (UriFormatException ex)
            {
                result = new DocabCopyActionResult(new DocabErrorData("プロキシの設定値が正しくありません。", string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (Exception ex)
            {
                result = new DocabCopyActionResult(new DocabErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }

            return result;
        }

        /// <summary>
        /// ダウンロード
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="url">URL</param>
        /// <param name="downloadDestination">ダウンロード先</param>
        /// <returns>ダウンロード結果</returns>
        public DocabCopyActionResult GetDocabUpdater(SettingItemAbstract setting, string url, string downloadDestination)
        {
            DocabCopyActionResult result = null;
            // Same retry rule as GetBucketData, applied to the unsigned download below.
            for (int counter = 0; counter <= Config.GetInstance(Config.SystemType.None).RetryCount; counter++)
            {
                result = GetDocabUpdaterWrapped(setting, url, downloadDestination);

                if (result.IsSuccess || (DocabErrorCase.ConnectFailure != result.ErrorData.ErrorCase && DocabErrorCase.UnexpectedError != result.ErrorData.ErrorCase))
                {
                    break;
                }

                System.Threading.Thread.Sleep(Config.GetInstance(Config.SystemType.None).RetryInterval);
            }

            return result;
        }

        /// <summary>
        /// ダウンロード
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="url">URL</param>
        /// <param name="downloadDestination">ダウンロード先</param>
        /// <returns>ダウンロード結果</returns>
        private DocabCopyActionResult GetDocabUpdaterWrapped(SettingItemAbstract setting, string url, string downloadDestination)
        {
            DocabCopyActionResult result = null;

            // 接続情報の取得
            AccessInitialize();

            try
            {
                // The URL is used as given, with no signature, no Authorization header and no Date
                // header. The proxy, timeouts, user agent and TLS setting are the same as for
                // signed calls.
                HttpWebRequest webreq = GetWebreqWithoutAuthorization(setting, url, "GET");

                int bufferLength = 4194304;

                using (HttpWebResponse webrequesEesult = webreq.GetResponse() as HttpWebResponse)
                {
                    using (Stream bodyStream = webrequesEesult.GetResponseStream())
                    {
                        // FileMode.Create overwrites any file already at downloadDestination once
                        // the response has arrived.
                        using (FileStream fileStream = new FileStream(downloadDestination, FileMode.Create, FileAccess.Write))
                        {
                            Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(webrequesEesult));
                            Logger.Debug($"SecurityProtocol:{ServicePointManager.SecurityProtocol}");
                            byte[] buffer = new byte[bufferLength];
                            while (true)
                            {
                                int readSize = bodyStream.Read(buffer, 0, buffer.Length);
                                if (readSize == 0)
                                {
                                    break;
                                }

                                fileStream.Write(buffer, 0, readSize);
                            }
                        }
                    }
                }

                Logger.Info(OutputLogsService.OutputHttpResponseFileLogs(downloadDestination));
                result = new DocabCopyActionResult(true);
            }
            catch (WebException ex)
            {
                result = new DocabCopyActionResult(SetDocabException(ex));
                Logger.Error($"接続中にエラーが発生しました。WebExceptionStatus:{ex.Status}");
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (UriFormatException ex)
            {
                result = new DocabCopyActionResult(new DocabErrorData("プロキシの設定値が正しくありません。", string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }
            catch (Exception ex)
            {
                result = new DocabCopyActionResult(new DocabErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, string.Empty, string.Empty, string.Empty));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }

            return result;
        }

        #region Privateメソッド

        #region その他のメソッド
        /// <summary>
        /// 削除する
        /// </summary>
        /// <param name="path">パス</param>
        private void TryDeleteFile(string path)
        {
            try
            {
                // Errors such as a locked file are logged and swallowed, so cleanup does not
                // replace the error result that the caller is about to return.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception ee)
            {
                Logger.Error(ee.Message, ee);
            }
        }

        /// <summary>
        /// 証明書を検証する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="certificate">証明書</param>
        /// <param name="chain">認証チェーン</param>
        /// <param name="sslPolicyErrors">ポリシーエラー</param>
        /// <returns>証明書エラーがない場合true</returns>
        private bool RemoteCertificateValidationCallback(object sender, X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// 指定したURLエンコードする。
        /// </summary>
        /// <param name="targetUrl">エンコード対象のURL</param>
        /// <returns>エンコードしたURL</returns>
        private string EncodeUrl(string targetUrl)
        {
            // Null, empty and whitespace-only input all give an empty string. Callers use it as an
            // empty prefix or key.
            if (string.IsNullOrWhiteSpace(targetUrl))
            {
                return string.Empty;
            }
            else
            {
                StringBuilder sb = new StringBuilder();

                // Splitting on / and escaping each segment keeps the slashes as separators while
                // DocabURLEncode.EscapeUriString handles each segment's characters. For example,
                // a/b/ splits into a, b and an empty segment and rejoins as a/b/, so a trailing
                // slash survives.
                var tmp = targetUrl.Split('/');
                for (int i = 0; i < tmp.Length; i++)
                {
                    sb.Append(DocabURLEncode.EscapeUriString(tmp[i]));
                    // A separator is written between segments only, so n segments produce n - 1
                    // slashes.
                    if (i != tmp.Length - 1)
                    {
                        sb.Append('/');
                    }
                }

                return sb.ToSafeString();
            }
        }
        #endregion

        #region 例外クラスのコンバート
        /// <summary>
        /// DocabExceptionに変換する
        /// </summary>
        /// <param name="ex">WebException</param>
        /// <returns>変換した例外</returns>
        private DocabErrorData SetDocabException(WebException ex)
        {
            HttpWebResponse errorresponse = ex.Response as HttpWebResponse;
            // Without an HTTP response there is no body to read. This covers a refused connection,
            // a timeout, a name lookup failure, or a WebException thrown in code such as the
            // proxy-port check.
            if (errorresponse == null)
            {
                Logger.Error(ex.Message, ex);
                // ConnectFailure gets its own code, and every other status without a response
                // becomes UnexpectedError. These are the two cases the retry wrappers repeat on.
                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {
                    return new DocabErrorData(ex.Message, string.Empty, DocabErrorCase.ConnectFailure.ErrorCode, string.Empty);
                }
                else
                {
                    return new DocabErrorData(ex.Message, string.Empty, DocabErrorCase.UnexpectedError.ErrorCode, string.Empty);
                }
            }

            try
            {
                // A 407 from the proxy is reported with a fixed proxy-authentication message and
                // no code, so it is not retried as a connection failure.
                if (ex.Status == WebExceptionStatus.ProtocolError && errorresponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                {
                    Logger.Error(ex.Message, ex);
                    return new DocabErrorData("プロキシ認証に失敗しました。", string.Empty, string.Empty, string.Empty);
                }
                else
                {
                    // サーバーからのレスポンスを取得
                    Stream streamresponse = errorresponse.GetResponseStream();

                    // xml読み込み
                    XmlDocument xDoc = new XmlDocument();
                    // The error body is parsed as XML. Message, RequestId and Code are each taken
                    // from their first occurrence anywhere in the document.
                    xDoc.Load(streamresponse);
                    streamresponse.Close();

                    string message = string.Empty;
                    string requestID = string.Empty;
                    string code = string.Empty;

                    var messageNodeList = xDoc.GetElementsByTagName("Message");
                    // A missing Message falls back to the generic resource text, while a missing
                    // RequestId or Code stays an empty string.
                    message = messageNodeList != null && messageNodeList.Count > 0 ? messageNodeList[0].InnerText : Properties.Resources.ErrorMessageOfNetWorkAccess;

                    var requestIdNodeList = xDoc.GetElementsByTagName("RequestId");
                    if (requestIdNodeList != null && requestIdNodeList.Count > 0)
                    {
                        requestID = requestIdNodeList[0].InnerText;
                    }
                    
                    var codeNodeList = xDoc.GetElementsByTagName("Code");
                    if (codeNodeList != null && codeNodeList.Count > 0)
                    {
                        code = codeNodeList[0].InnerText;
                    }

                    DocabErrorData data = new DocabErrorData(message, requestID, code, string.Empty);

                    return data;
                }
            }
            catch (Exception ex2)
            {
                // Reaching here means the body could not be read or parsed. A 403 keeps the
                // exception message with the Forbidden code, and anything else gets the generic
                // text without a code.
                Logger.Error(ex2.Message, ex2);
                if (errorresponse.StatusCode == HttpStatusCode.Forbidden)
                {
                    return new DocabErrorData(ex.Message, string.Empty, DocabErrorCase.Forbidden.ErrorCode, string.Empty);
                } 
                else
                {
                    return new DocabErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, string.Empty, string.Empty, string.Empty);
                }
            }
        }
        #endregion

        #region 通信メソッド
        /// <summary>
        /// 仮にNサービスとした場合、Nサービスにアップロードを行うサーバーにアクセス可能に設定する。
        /// </summary>
        private void AccessInitialize()
        {
            // SSL証明書の検証コールバックを設定
            if (AllowInvalidServerCertificate)
            {
                // The callback is assigned on ServicePointManager, so it applies to the
                // certificate checks of HttpWebRequest connections across the process, not only to
                // this class's requests.
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(OnRemoteCertificateValidationCallback);
            }
        }

        /// <summary>
        /// パラメータを元にURLを作成する。
        /// </summary>
        /// <param name="resource">リソース文字列</param>
        /// <param name="param">クエリ文字列</param>
        /// <returns>リクエストURL</returns>
        private string CreateURL(string resource, params string[] param)
        {
            Config config = Config.GetInstance(Config.SystemType.None);
            string uri = $"{Protocol}://{config.GetHost()}{resource}";

            bool isFirst = true;
            // The first parameter is joined with ? and each later one with &. Parameters are
            // appended as given, so callers encode their values first.
            param.ForEach(x =>
            {
                uri += isFirst ? "?" : "&";
                isFirst = false;
                uri += x;
            });

            return uri;
        }

        /// <summary>
        /// SSL証明書を検証するメソッド
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="certificate">certificate</param>
        /// <param name="chain">chain</param>
        /// <param name="sslPolicyErrors">sslPolicyErrors</param>
        /// <returns>証明書エラーがない場合true</returns>
        private bool OnRemoteCertificateValidationCallback(object sender, X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the server certificate only when the platform reported no policy errors. A
            // missing certificate, a name mismatch or a chain error rejects the connection.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// プロキシの設定を行う
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <returns>プロキシの設定情報</returns>
        private IWebProxy ProxySetting(SettingItemAbstract setting)
        {
            // A proxy built once is reused for every later request of this instance, whatever
            // later settings say. Only a null proxy is worked out again on the next call.
            if (proxy != null)
            {
                // プロキシの情報が設定されていれば、再利用する。
                return proxy;
            }

            // With neither flag set the method returns null, and GetWebreq leaves the request's
            // default proxy in place.
            if (setting.ProxyItem.UseSettingProxy || setting.ProxyItem.UseProxyAuthorization)
            {
                if (setting.ProxyItem.UseSettingProxy)
                {
                    // プロキシ経由
                    if (!setting.ProxyItem.ProxyPort.HasValue)
                    {
                        // Thrown inside each caller's try, this WebException has no response and a
                        // status other than ConnectFailure, so SetDocabException gives it the
                        // UnexpectedError code.
                        throw new WebException("プロキシポートの設定値が不正です。");
                    }

                    // WebProxy builds an http URI from the address and port. A malformed address
                    // surfaces as UriFormatException in the calling request method.
                    proxy = new WebProxy(setting.ProxyItem.ProxyAddress, setting.ProxyItem.ProxyPort.Value);
                }

                if (setting.ProxyItem.UseProxyAuthorization)
                {
                    if (proxy == null)
                    {
                        // Authentication without an explicit proxy puts the credentials on the
                        // system proxy.
                        proxy = WebRequest.GetSystemWebProxy();
                    }

                    // The credentials are stored on the cached proxy object, so they also persist
                    // until Clear.
                    proxy.Credentials = new NetworkCredential(setting.ProxyItem.ProxyAccountId, setting.ProxyItem.ProxyPassword);
                }
            }

            return proxy;
        }

        /// <summary>
        /// 正規化したDocabヘッダ文字列を取得する。
        /// </summary>
        /// <param name="dic">ディクショナリ</param>
        /// <returns>すべてを繋げた文字列</returns>
        private string GetNormalizeDocabHeaderString(Dictionary<string, string> dic)
        {
            // SortedDictionary orders the entries by key with the default string comparer, so the
            // signed text does not depend on the order in which headerDic was filled.
            var sDics = new SortedDictionary<string, string>(dic);

            StringBuilder result = new StringBuilder();

            sDics.ForEach(kvp =>
            {
                // Each entry becomes key:value followed by a newline. For example, the object-type
                // header alone gives x-docab-object-type:FOLDER plus a newline, and an empty
                // dictionary gives an empty string.
                result.Append($"{kvp.Key}:{kvp.Value}\n");
            });
            return result.ToString();
        }

        /// <summary>
        /// HttpWebRequestを取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="auth">認証格納クラス</param>
        /// <param name="resource">URLに含まれるResource部</param>
        /// <param name="param">クエリ</param>
        /// <param name="headerDic">ヘッダの設定情報</param>
        /// <returns>Httpリクエスト</returns>
        private HttpWebRequest GetWebreq(SettingItemAbstract setting, DocabAuthorizationItem auth, string resource, string[] param, Dictionary<string, string> headerDic = null)
        {
            // Tls12 を指定
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // シグニチャ生成
            string signature = DocabAuthorization.CreateAuthorizationString(auth, setting.BasicItem.UserId, setting.BasicItem.SecretAccessKey, DocabAuthorization.OperatorType.Docab);

            // 認証先URL
            string uri = CreateURL(resource, param);

            // Httpリクエスト準備
            HttpWebRequest webreq = WebRequest.Create(uri) as HttpWebRequest;

            // Date is taken from the same HeaderDate that went into the signature, so the server
            // sees the time that was signed.
            webreq.Date = auth.HeaderDate;
            webreq.ContentType = auth.ContentTypeValue;
            // Authorization carries the signature computed from auth with the user id and secret
            // access key of the setting.
            webreq.Headers.Add("Authorization", signature);

            if (headerDic != null)
            {
                headerDic.ForEach(kvp =>
                {
                    // The extra headers are sent with the same names and values that
                    // GetNormalizeDocabHeaderString signed.
                    webreq.Headers.Add(kvp.Key, kvp.Value);
                });
            }

            webreq.UserAgent = setting.GetUserAgent();
            webreq.Method = auth.HttpMethod;
            // ReadWriteTimeout limits each stream read or write, while Timeout limits GetResponse
            // and GetRequestStream. Both come from the configuration in milliseconds.
            webreq.ReadWriteTimeout = Config.GetInstance(Config.SystemType.None).ReadWriteTimeout;
            webreq.Timeout = Config.GetInstance(Config.SystemType.None).RequestTimeout;

            // ProxySetting may throw WebException or UriFormatException here. Those exceptions
            // reach the caller's try block before any request is sent.
            IWebProxy proxy = ProxySetting(setting);
            if (proxy != null)
            {
                webreq.Proxy = proxy;
            }
            // The log records the method and the full URL including the query strings.
            Logger.Info(OutputLogsService.OutputHttpRequestLogs(webreq.Method, uri));

            return webreq;
        }

        /// <summary>
        /// HttpWebRequestを取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="url">URL</param>
        /// <param name="method">メソッド</param>
        /// <returns>リクエスト情報</returns>
        private HttpWebRequest GetWebreqWithoutAuthorization(SettingItemAbstract setting, string url, string method)
        {
            // Tls12 を指定
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // Httpリクエスト準備
            HttpWebRequest webreq = WebRequest.Create(url) as HttpWebRequest;

            // The settings match GetWebreq except for the Date, content type, Authorization and
            // extra headers, none of which is set here.
            webreq.UserAgent = setting.GetUserAgent();
            webreq.Method = method;
            webreq.ReadWriteTimeout = Config.GetInstance(Config.SystemType.None).ReadWriteTimeout;
            webreq.Timeout = Config.GetInstance(Config.SystemType.None).RequestTimeout;

            IWebProxy proxy = ProxySetting(setting);
            if (proxy != null)
            {
                webreq.Proxy = proxy;
            }
            Logger.Info(OutputLogsService.OutputHttpRequestLogs(webreq.Method, url));

            return webreq;
        }

        /// <summary>
        /// バケットに存在する内容を格納したListを取得する。
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="key">取得対象のキー</param>
        /// <param name="objectType">オブジェクト種別</param>
        /// <returns>displayName, DisplayNameの情報</returns>
        private DocabGetBucketListResult GetDocabTargetData(SettingItemAbstract setting, string bucketName, string key, ObjectTypeEnum objectType)
        {
            string maxKeysQuery = $"{MaxKeysKey}={Config.GetInstance(Config.SystemType.None).KeysMax.ToString()}";
            key = EncodeUrl(key);

            string prefixQuery = $"{PrefixKey}={key}";

            // Same paging as GetBucketListTargetDatas, except that the first page and every
            // continuation send the given object-type header.
            DocabGetBucketListResult resultData = GetBucketListData(setting, bucketName, objectType, maxKeysQuery, prefixQuery);

            // 全てのリストが取得できた場合、処理を返却する。
            if (!resultData.IsSuccess || !resultData.ListBucketResult.IsTrancate)
            {
                return resultData;
            }

            // すべてのリストが取得できなかった場合、取得できていないすべてのリストを追加する。
            DocabGetBucketListResult tmpResultData;
            do
            {
                // 最終オブジェクトのキーを指定し、再度リクエストを行う。
                ContentsData objData = resultData.ListBucketResult.ContentsDataList[resultData.ListBucketResult.ContentsDataList.Count - 1] as ContentsData;

                // The key at position Count - 1 is encoded again, because the stored key is
                // unencoded.
                string workKey = EncodeUrl(objData.Key);

                string markerQuery = $"{MarkerKey}={workKey}";
                // The prefix, page size and object type stay the same on each continuation; only
                // the marker changes.
                tmpResultData = GetBucketListData(setting, bucketName, objectType, maxKeysQuery, prefixQuery, markerQuery);

                System.Threading.Thread.Sleep(Config.GetInstance(Config.SystemType.None).ServerRequestInterval);

                // 処理が失敗した場合に処理を返却する（キャビネット）
                if (!tmpResultData.IsSuccess)
                {
                    // A failed page replaces everything gathered so far with that page's error,
                    // and the loop ends.
                    resultData = new DocabGetBucketListResult(tmpResultData.ErrorData);
                    break;
                }

                foreach (ContentsData contentsData in tmpResultData.ListBucketResult.ContentsDataList.Values)
                {
                    resultData.ListBucketResult.ContentsDataList.Add(contentsData.Key, contentsData);
                }
            }
            while (tmpResultData.ListBucketResult.IsTrancate);

            return resultData;
        }
        #endregion

        #endregion
        #endregion
    }
}
