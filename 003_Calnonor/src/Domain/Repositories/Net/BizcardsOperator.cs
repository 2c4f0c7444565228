/*
 * Wraps the HTTPS calls to a bizcards web service: a reachability check, a CSV download of card
 * data and a download of one card's image. Each public call builds a signed GET through GetWebreq,
 * which computes an Authorization header from the setting's user id and secret key, builds the URL
 * from the configured host and applies the timeouts and proxy. The downloads stream the response
 * body into a file and, on any failure, delete that file and return an error result instead of
 * throwing. SetDocabException turns a WebException into error data, reading Message, RequestId and
 * Code from an XML error body. GetInstance hands out one shared instance and Clear drops it; that
 * instance caches the proxy after its first request, so Clear is what makes proxy settings be read
 * again.
 */
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Dococard;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Properties;
using Calnonor.Domain.Repositories.Authorization;
using Calnonor.Domain.Service;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;


namespace Calnonor.Domain.Repositories.Net
{
	 /// <summary>
	 /// Its constructor is private, so it is reached only through GetInstance. The proxy cache and
	 /// the certificate flag live on the instance, while the TLS protocol and certificate callback
	 /// it sets are process-wide ServicePointManager settings.
	 /// </summary>
	 public class BizcardsOperator
	 {
		 
		 #region フィールド
        // プロトコル
        const string Protocol = "https";

        /// <summary>
        /// ロガー
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// インスタンス
        /// </summary>
        private static BizcardsOperator bizcardsOperator = null;

		 /// <summary>
		 /// Built by ProxySetting on first use and reused for every later request from this
		 /// instance. It stays null when no proxy options are enabled, and then the settings are
		 /// checked again on each request.
		 /// </summary>
		 private IWebProxy proxy;
		 #endregion
		
		 
		 #region コンストラクタ
		 /// <summary>
		 /// GetInstance passes true, so the shared instance always installs the certificate
		 /// callback in AccessInitialize.
		 /// </summary>
		 private BizcardsOperator(bool allowInvalidServerCertificate = false) {
			 AllowInvalidServerCertificate = allowInvalidServerCertificate;
		 }
		 #endregion
		 
		 
		 #region プロパティ
		 
		 /// <summary>
		 /// サーバ証明書検証コールバック設定フラグ
		 /// </summary>
		 public bool AllowInvalidServerCertificate{
			get; 
			private set;
		 }

        #endregion


        
        
        #region パブリック メソッド


        /// <summary>
        /// BizcardsOperatarの取得
        /// </summary>
        /// <returns>BizcardsOperator</returns>
        public static BizcardsOperator GetInstance()
        {
            // Lazy creation: the first call builds the instance with AllowInvalidServerCertificate
            // set to true, and later calls return that same object until Clear runs.
            if (bizcardsOperator == null)
            {
                bizcardsOperator = new BizcardsOperator(true);
            }
            return bizcardsOperator;
        }

        /// <summary>
        /// インスタンスを初期化する
        /// </summary>
        public static void Clear()
        {
            // Dropping the field makes the next GetInstance build a fresh instance, which also
            // discards the cached proxy and its credentials.
            if (bizcardsOperator != null)
            {
                bizcardsOperator = null;
            }
        }

        
        /// <summary>
        /// 名刺機能リソースへのアクセス確認
        /// </summary>
        /// <param name="setting">設定項目管理クラス</param>
        /// <returns>取得結果</returns>
        public DococardGetResult GetCardsFunctionResource(SettingItemAbstract setting)
        {
            DococardGetResult result = null;
            // Sets the process-wide ServicePointManager callback before the request. It therefore
            // applies to every ServicePointManager-based HTTPS connection in the process, not only
            // to this class.
            AccessInitialize();

            string resource = "/app/bizcards";
			// These values feed DocabAuthorization when it builds the Authorization header.
			// GetWebreq also sends HeaderDate as the Date header, so both come from the same
			// instant. NormalizeResource is the bare path, and any query string is added later by
			// CreateURL.
			DocabAuthorizationItem docabAuthorizationItem = new DocabAuthorizationItem()
			{
                HttpMethod = "GET",
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = string.Empty,
                HeaderDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now),
                NormalizeDocabHeader = string.Empty,
                NormalizeResource = resource,
                Accept = string.Empty
			};

            try
            {
                HttpWebRequest webreq = GetWebreq(setting, docabAuthorizationItem, resource, null);
                Logger.Info(OutputLogsService.OutputHttpBucketRequestHeaderLogs(webreq, setting.BasicItem.UserId));
                // Only the outcome matters here. A successful response is closed at once and
                // counts as success, while an error status makes GetResponse throw a WebException
                // that the handler below maps.
                webreq.GetResponse().Close();
                Logger.Debug(string.Format("SecurityProtocol:{0}", ServicePointManager.SecurityProtocol));
                result = new DococardGetResult(DococardResult.ActionResultType.Success);
            }
            catch (WebException e)
            {
                // Covers HTTP error statuses and connection failures, and also the invalid-port
                // WebException from ProxySetting. That exception carries no response and no
                // ConnectFailure status, so SetDocabException turns it into the generic network
                // message.
                result = new DococardGetResult(SetDocabException(e));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), e);
            }
            catch (UriFormatException e)
            {
                // Reported as a proxy settings error. WebProxy rejects a malformed address with
                // this exception, and so does WebRequest.Create for a malformed URL.
                result = new DococardGetResult(new DococardErrorData("プロキシの設定値が正しくありません。", "", "", ""));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), e);
            }
            catch (Exception e)
            {
                result = new DococardGetResult(new DococardErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, "", "", ""));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), e);

            }

            return result;
        }


            /// <summary>
            /// 名刺データの取得
            /// </summary>
            /// <param name="setting">設定項目管理クラス</param>
            /// <param name="isCanceled">中断判定ファンクション</param>
            /// <returns>取得結果(ファイルパス：DococardGetResult.filePath)</returns>
            public DococardGetResult GetCardDatas(DococardSettingItem setting, Func<bool> isCanceled)
        {
            DococardGetResult result = null;
            string resource = "/app/bizcards/cards";
            // Query parameters go in a fixed order: share, check, data format, then nayose. Each
            // value is formatted as key=value, with no URL encoding at this point.
            List<string> paramlist = new List<string>() { };

            paramlist.Add(string.Format("{0}={1}", DococardService.ShareKey, setting.ParameterItem.CardType.ParamKey));
            paramlist.Add(string.Format("{0}={1}", DococardService.CheckKey, setting.ParameterItem.CheckType.ParameterValue));
            paramlist.Add(string.Format("{0}={1}", DococardService.DataFormatKey, setting.ParameterItem.CardFormat.ParameterValue));
            paramlist.Add(string.Format("{0}={1}", DococardService.NayoseKey, setting.ParameterItem.CardType.NayoseValue));
            // Since is optional. When it is set, ConvertTimeToUtc treats a Local or Unspecified
            // value as local time, converts it to UTC, and formats it with ModifyTimeFromFormat.
            if (setting.ParameterItem.Since.HasValue)
            {
                DateTime utcTime = TimeZoneInfo.ConvertTimeToUtc(setting.ParameterItem.Since.Value);
                paramlist.Add(string.Format("{0}={1}", DococardService.ModifyTimeFromKey, utcTime.ToString(DococardService.ModifyTimeFromFormat)));
            }
            AccessInitialize();

			// Accept is text/csv here. It goes into the signature inputs and is also sent as the
			// Accept header by GetWebreq.
			DocabAuthorizationItem docabAuthorizationItem = new DocabAuthorizationItem()
			{
                HttpMethod = "GET",
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = string.Empty,
                HeaderDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now),
                NormalizeDocabHeader = string.Empty,
                NormalizeResource = resource,
                Accept = "text/csv"
			};

            try
            {
                HttpWebRequest webreq = GetWebreq(setting, docabAuthorizationItem, resource, paramlist);

                // 4194304 bytes is 4 MiB, allocated once per call. Read may return fewer bytes
                // than that, and only a return of 0 ends the loop.
                const int bufferSize = 4194304;
                using (HttpWebResponse response = webreq.GetResponse() as HttpWebResponse)
                {
                    using (Stream res = response.GetResponseStream())
                    {
                        // The file is opened only after GetResponse returned, so an HTTP error
                        // status throws before any output file is created. FileMode.Create
                        // truncates an existing file at the same path.
                        using (var fileStream = new FileStream(setting.OutputFilePath(), FileMode.Create, FileAccess.Write))
                        {
                            Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(response));
                            Logger.Debug(string.Format("SecurityProtocol:{0}", ServicePointManager.SecurityProtocol));
                            var buf = new byte[bufferSize];
                            while (true)
                            {
                                var size = res.Read(buf, 0, buf.Length);
                                if (size == 0)
                                    break;
                                fileStream.Write(buf, 0, size);
                                
                                // Cancellation is checked only after each chunk is written. At
                                // least one chunk therefore lands on disk before a cancel takes
                                // effect, and a cancel during a blocking Read waits until that
                                // Read returns.
                                if (isCanceled())
                                {
                                    result = new DococardGetResult(DococardResult.ActionResultType.Cancel);
                                    Logger.Info("ファイル取得中処理中に処理がキャンセルされました。");
                                    // The FileStream is closed first so the partial CSV can be
                                    // deleted; TryDeleteFile logs a failure and carries on.
                                    fileStream.Close();
                                    TryDeleteFile(setting.OutputFilePath());
                                    // Returning inside the using blocks still disposes the
                                    // response and its stream. Disposing the FileStream that was
                                    // closed just above is allowed.
                                    return result;
                                }
                            }
                            Logger.Info(OutputLogsService.OutputHttpResponseFileLogs(setting.OutputFilePath()));
                            result = new DococardGetResult(DococardResult.ActionResultType.Success);
                            result.FileFullPath = setting.OutputFilePath();
                            // Length is read before the stream is disposed and equals the total
                            // bytes written. For example, reads of 4194304, 4194304 and 1000 bytes
                            // give 8389608.
                            result.FileSize = fileStream.Length;
                        }
                    }
                }
            }
            catch (WebException e)
            {
                result = new DococardGetResult(SetDocabException(e));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), e);
                // Each failure branch removes the output file so a partly written CSV is not left
                // behind. TryDeleteFile only logs its own failure, so the original error is what
                // gets returned.
                TryDeleteFile(setting.OutputFilePath());
            }
            catch (UriFormatException e)
            {
                result = new DococardGetResult(new DococardErrorData("プロキシの設定値が正しくありません。", "", "", ""));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), e);
                TryDeleteFile(setting.OutputFilePath());
            }
            catch (IOException e)
            {
                // An IOException here can come from creating or writing the file, or from reading
                // the network stream. Its code field is set to DLIOException, unlike the
                // server-derived codes.
                result = new DococardGetResult(new DococardErrorData(e.Message, "", "DLIOException", ""));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), e);
                TryDeleteFile(setting.OutputFilePath());
            }
            catch (UnauthorizedAccessException e)
            {
                // Typically raised when the output path cannot be opened for writing. The code
                // field is set to IgnoranceAuthority.
                result = new DococardGetResult(new DococardErrorData(e.Message, "", "IgnoranceAuthority", ""));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), e);
                TryDeleteFile(setting.OutputFilePath());
            }
            catch (Exception e)
            {
                result = new DococardGetResult(new DococardErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, "", "", ""));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), e);
                TryDeleteFile(setting.OutputFilePath());
            }


            return result;
        }
        #endregion

        /// <summary>
        /// Returns true when the file is gone or never existed, and false if Exists or Delete
        /// throws. It never rethrows, so the catch blocks can call it without replacing the error
        /// they are handling.
        /// </summary>
        private bool TryDeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                return false;
            }
        }

        /// <summary>
        /// Downloads one card's image to the caller's path. The id goes straight into the resource
        /// path, so it is part of the signed resource. There are no query parameters and no cancel
        /// check. A 404 is reported as NotFound rather than as an error.
        /// </summary>
        public DococardGetResult GetCardImage(DococardSettingItem setting, string id, string path)
        {
            DococardGetResult result = null;
            AccessInitialize();

            string resource = string.Format("/app/bizcards/cards/{0}/image", id);
			DocabAuthorizationItem docabAuthorizationItem = new DocabAuthorizationItem()
            {
                HttpMethod = "GET",
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = string.Empty,
                HeaderDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now),
                NormalizeDocabHeader = string.Empty,
                NormalizeResource = resource,
                Accept = string.Empty
            };

            try
            {

                
                HttpWebRequest webreq = GetWebreq(setting, docabAuthorizationItem, resource, null);

                const int bufferSize = 4194304;
                using (HttpWebResponse response = webreq.GetResponse() as HttpWebResponse)
                {
                    using (Stream res = response.GetResponseStream())
                    {
                        using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                        {
                            Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(response));
                            Logger.Debug(string.Format("SecurityProtocol:{0}", ServicePointManager.SecurityProtocol));
                            var buf = new byte[bufferSize];
                            while (true)
                            {
                                var size = res.Read(buf, 0, buf.Length);
                                if (size == 0)
                                    break;
                                fileStream.Write(buf, 0, size);
                            }
                            Logger.Info(OutputLogsService.OutputHttpResponseFileLogs(path));
                            result = new DococardGetResult(DococardResult.ActionResultType.Success);
                            result.FileFullPath = path;
                            result.FileSize = fileStream.Length;
                        }
                    }
                }
            }
            catch (WebException e)
            {
                try
                {
                    var resp = e.Response as HttpWebResponse;
                    // A 404 needs all three: a response, a ProtocolError status and StatusCode
                    // NotFound. GetResponse threw before the file was opened, so no file is
                    // written, yet FileFullPath still reports path.
                    if (resp != null && e.Status == WebExceptionStatus.ProtocolError && resp.StatusCode == HttpStatusCode.NotFound)
                    {
                        Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(resp));
                        result = new DococardGetResult(DococardResult.ActionResultType.NotFound);
                        result.FileFullPath = path;
                        return result;
                    }
                }
                catch(Exception) { }
                result = new DococardGetResult(SetDocabException(e));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), e);
                TryDeleteFile(path);
            }
            catch (UriFormatException e)
            {
                result = new DococardGetResult(new DococardErrorData("プロキシの設定値が正しくありません。", "", "", ""));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), e);
                TryDeleteFile(path);
            }
            catch (IOException e)
            {
                result = new DococardGetResult(new DococardErrorData(e.Message, "", "DLIOException", ""));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), e);
                TryDeleteFile(path);
            }
            catch (UnauthorizedAccessException e)
            {
                result = new DococardGetResult(new DococardErrorData(e.Message, "", "IgnoranceAuthority", ""));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), e);
                TryDeleteFile(path);
            }
            catch (Exception e)
            {
                result = new DococardGetResult(new DococardErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, "", "", ""));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), e);
                TryDeleteFile(path);
            }

            return result;
        }

        #region プライベート メソッド

        #region Web関連
        /// <summary>
        /// HttpWebRequestの作成
        /// </summary>
        /// <param name="setting">設定項目管理クラス</param>
        /// <param name="auth">DOCAB認証情報</param>
        /// <param name="resource">リソース</param>
        /// <param name="param">パラメータ</param>
        /// <param name="headerDic">ヘッダーの加算に使用する</param>
        /// <returns>HttpWebRequest</returns>
        private HttpWebRequest GetWebreq(SettingItemAbstract setting, DocabAuthorizationItem auth, string resource, List<string> param, Dictionary<string, string> headerDic = null)
        {
            // Sets the process-wide protocol to TLS 1.2 only, replacing whatever else was enabled,
            // on every request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 ;

            // Only the resource stored in auth is used for the signature. The query parameters are
            // appended to the URL afterwards and are not passed to CreateAuthorizationString.
            string headerAuthorization = DocabAuthorization.CreateAuthorizationString(auth, setting.BasicItem.UserId, setting.BasicItem.SecretAccessKey, DocabAuthorization.OperatorType.Bizcards);
            string url = CreateURL(resource, param);

            HttpWebRequest webreq = WebRequest.Create(url) as HttpWebRequest;

            // HeaderDate is a UTC DateTime, and HttpWebRequest writes it as the HTTP Date header.
            webreq.Date = auth.HeaderDate;
            webreq.ContentType = auth.ContentTypeValue;
            webreq.Accept = auth.Accept;
            webreq.Headers.Add("Authorization", headerAuthorization);
            if (headerDic != null)
            {
                // Extra headers are added after Authorization. WebHeaderCollection.Add throws for
                // restricted headers such as Date or Accept, which have their own properties.
                headerDic.ForEach((KeyValuePair<string, string> kvp) => webreq.Headers.Add(kvp.Key, kvp.Value));
            }
            webreq.UserAgent = setting.GetUserAgent();
            webreq.Method = auth.HttpMethod;
            // Both values come from the shared Config. Timeout bounds GetResponse, and
            // ReadWriteTimeout bounds each Read in the download loops.
            webreq.ReadWriteTimeout = Config.GetInstance(Config.SystemType.None).ReadWriteTimeout;
            webreq.Timeout = Config.GetInstance(Config.SystemType.None).RequestTimeout;

            // The proxy is assigned only when ProxySetting returns one. Otherwise the request
            // keeps the default proxy that WebRequest gave it.
            IWebProxy wp = ProxySetting(setting);
            if (wp != null)
            {
                webreq.Proxy = wp;
            }
            Logger.Info(OutputLogsService.OutputHttpRequestLogs(webreq.Method, url));
            return webreq;
        }


        /// <summary>
        /// リソースから実際に接続するURLを作成
        /// </summary>
        /// <param name="resource">リソースパス</param>
        /// <param name="param">付加するパラメータ</param>
        /// <returns></returns>
        private string CreateURL(string resource, List<string> param)
        {
            Config config = Config.GetInstance(Config.SystemType.None);
            string result = string.Format("{0}://{1}{2}", Protocol, config.GetHost(), resource);
            bool isFirst = true;
            if (param == null)
            {
                return result;
            }
            param.ForEach(x =>
            {
                result += (isFirst) ? "?" : "&";
                isFirst = false;
                result += x;
            });

            return result;
        }
        /// <summary>
        /// 初期化
        /// </summary>
        private void AccessInitialize()
        {
            // Runs on every public call and replaces any certificate callback assigned elsewhere
            // in the process.
            if (this.AllowInvalidServerCertificate)
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(OnRemoteCertificateValidationCallback);
            }
        }

        /// <summary>
        /// サーバ証明書の検証結果を返す
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="certificate">certificate</param>
        /// <param name="chain">chain</param>
        /// <param name="sslPolicyErrors">sslPolicyErrors</param>
        /// <returns>検証結果</returns>
        private bool OnRemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a certificate only when there are no policy errors. An untrusted, mismatched
            // or missing certificate still fails the handshake, and GetResponse throws a
            // WebException.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// プロキシ設定（アドレス、ポート）
        /// </summary>
        /// <param name="setting">設定項目管理クラス</param>
        /// <returns></returns>
        private IWebProxy ProxySetting(SettingItemAbstract setting)
        {
            // Once built, the proxy is returned without reading the settings again. New proxy
            // settings take effect only after Clear and a fresh GetInstance.
            if (null != this.proxy)
            {
                return this.proxy;
            }
            // プロキシ利用
            if (setting.ProxyItem.UseSettingProxy || setting.ProxyItem.UseProxyAuthorization)
            {
                // With an explicit proxy, a missing port throws a WebException before anything is
                // cached.
                if (setting.ProxyItem.UseSettingProxy)
                {
                    if (!setting.ProxyItem.ProxyPort.HasValue)
                    {
                        throw new WebException("プロキシポートの設定値が不正です。");
                    }
                    this.proxy = new WebProxy(setting.ProxyItem.ProxyAddress, setting.ProxyItem.ProxyPort.Value);
                }

                if (setting.ProxyItem.UseProxyAuthorization)
                {
                    if (this.proxy == null)
                    {
                        // When authorization is requested without an explicit address, the
                        // system-configured proxy receives the credentials.
                        this.proxy = WebRequest.GetSystemWebProxy();
                    }
                    this.proxy.Credentials = new NetworkCredential(setting.ProxyItem.ProxyAccountId, setting.ProxyItem.ProxyPassword);
                }
            }
            return this.proxy;
        }
        #endregion

        #region DOCAB
        /// <summary>
        /// 正規化したリクエストヘッダ文字列
        /// </summary>
        /// <param name="dic">対象ディクショナリ</param>
        /// <returns>文字列</returns>
        private string GetNormalizeDocabHeaderString(Dictionary<string, string> dic)
        {
            // SortedDictionary orders the keys with the default string comparer, and each pair
            // becomes "key:value\n". For example, {b:2, a:1} gives "a:1\nb:2\n".
            SortedDictionary<string, string> sortDic = new SortedDictionary<string, string>(dic);
            var result = new StringBuilder();
            sortDic.ForEach((KeyValuePair<string, string> kvp) => result.Append(string.Format("{0}:{1}\n", kvp.Key, kvp.Value)));
            return result.ToString();
        }
        /// <summary>
        /// 例外作成
        /// </summary>
        /// <param name="ex">WebException</param>
        /// <returns>例外インスタンス</returns>
        private DococardErrorData SetDocabException(WebException ex)
        {
            var response = ex.Response as HttpWebResponse;
            // With no response, a ConnectFailure keeps the exception message and gets the
            // ConnectFailure code. Anything else, such as a timeout, a name resolution failure or
            // the invalid proxy port, gets the generic resource message.
            if (response == null)
            {
                Logger.Error(ex.Message, ex);
                if(ex.Status == WebExceptionStatus.ConnectFailure)
                {
                    return new DococardErrorData(
                        ex.Message,
                        string.Empty,
                        Models.Docab.DocabErrorCase.ConnectFailure.ErrorCode,
                        string.Empty
                    );
                }
                return new DococardErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, "", "", "");
            }
            try
            {
                // A 407 from the proxy returns a fixed proxy-authentication message without
                // reading the response body.
                if (ex.Status == WebExceptionStatus.ProtocolError && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                {
                    Logger.Error(ex.Message, ex);
                    return new DococardErrorData("プロキシ認証に失敗しました。", "", "", "");
                }
                var stream = response.GetResponseStream();
                var xmlDocument = new XmlDocument();
                // With a null resolver, external DTDs and entities referenced by the error body
                // are not fetched while it loads.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(stream);
                stream.Close();
                string message = string.Empty;
                string requestId = string.Empty;
                string code = string.Empty;
                // GetElementsByTagName matches at any depth, and the first match wins. A missing
                // Message falls back to the generic text, and a missing RequestId or Code stays
                // empty.
                XmlNodeList xnodelist = xmlDocument.GetElementsByTagName("Message");
                message = (xnodelist != null && xnodelist.Count > 0) ? xnodelist[0].InnerText: Properties.Resources.ErrorMessageOfNetWorkAccess;

                XmlNodeList xnodelistReqid = xmlDocument.GetElementsByTagName("RequestId");
                if (xnodelistReqid != null && xnodelistReqid.Count > 0)
                {
                    requestId = xnodelistReqid[0].InnerText;
                }

                XmlNodeList xnodelistcode = xmlDocument.GetElementsByTagName("Code");
                if (xnodelistcode != null && xnodelistcode.Count > 0)
                {
                    code = xnodelistcode[0].InnerText;
                }

                return new DococardErrorData(
                    message,
                    requestId,
                    code,
                    ""
                );

            }
            catch (Exception e)
            {
                // Reached when the body cannot be read or parsed, for example an HTML error page.
                // A 403 keeps the original exception message with the Forbidden code, and any
                // other status gets the generic message.
                Logger.Error(e.Message, e);
				 if(response.StatusCode == HttpStatusCode.Forbidden)
				 {
					 return new DococardErrorData(
						 ex.Message,
						 string.Empty,
						 Models.Docab.DocabErrorCase.Forbidden.ErrorCode,
						 string.Empty
					 );
				 }
				 return new DococardErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess, "", "", "");
            }
		}




		#endregion
		#endregion
	}
}
