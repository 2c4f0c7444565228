/*
 * Registers, reads and removes this machine's device record through one HTTPS resource on the
 * configured application host, and turns each outcome into a result object that holds either
 * parsed data or error data. Each public method builds a DocabAuthorizationItem and signs it with
 * the user's ID and secret key. It then builds an HttpWebRequest whose method, content type and
 * date come from that same item, and applies AccessInitialize, ProxySetting and the Config
 * timeouts before sending. Replies are read as XML by element name. Exceptions raised while
 * sending and reading are caught and returned as error data, with WebException first translated by
 * SetDocabException.
 */
using log4net;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Properties;
using Calnonor.Domain.Repositories.Authorization;
using Calnonor.Domain.Repositories.Devices;
using Calnonor.Domain.Service;

namespace Calnonor.Domain.Repositories.Net
{
    /// <summary>
    /// Holds no per-call state apart from the certificate flag; each public call builds its own
    /// request, signature and result.
    /// </summary>
    public class DeviceOperator
    {
        #region フィールド変数
        private const string Protocol = "https";
        /// <summary>
        /// Resource is used both as the URL path in CreateURL and as NormalizeResource in every
        /// signed item, so the path sent and the path signed are the same string.
        /// </summary>
        private const string Resource = "/api/usr/common/account/devices/pc1copy";

        #endregion

        #region ログ

        /// <summary>
        /// ログ出力用
        /// </summary>
        private static readonly ILog ErrorLogger = LogManager.GetLogger("ErrorLogger");

        /// <summary>
        /// ログ出力用
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region コンストラクタ

        /// <summary>
        /// The flag is fixed at construction and read by AccessInitialize for every request this
        /// instance builds.
        /// </summary>
        public DeviceOperator(bool allowInvalidServerCertificate = false)
        {
            AllowInvalidServerCertificate = allowInvalidServerCertificate;
        }

        #endregion

        #region プロパティ

        public bool AllowInvalidServerCertificate { get; private set; }

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// Registers this machine under the setting's device ID; on success the result wraps the
        /// appName returned by the server, otherwise it wraps error data.
        /// </summary>
        public Pc1cabPutDeviceResult PutDeviceInfo(RegularlySettingItem setting)
        {
            Pc1cabPutDeviceResult result = null;

            // IDを発行する
            if (setting.DeviceId.IsEmpty())
            {
                // Runs only when DeviceId is empty; the body built below reads setting.DeviceId
                // after this call, so the ID has to be in place first.
                setting.PublishDeviceId();
            }

            // Bodyデータ設定
            devices senddevice = new devices();
            // Machine and user names come from the running process environment, not from the
            // setting.
            senddevice.device = new device()
            {
                clientId = setting.DeviceId,
                deviceName = Environment.MachineName,
                deviceOwner = Environment.UserName
            };

            // HeaderDate is taken once and reused for the Date header below, so the time that is
            // signed and the time that is sent are the same value.
            DocabAuthorizationItem param = new DocabAuthorizationItem
            {
                HttpMethod = "PUT",
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = "application/json",
                HeaderDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now),
                NormalizeDocabHeader = string.Empty,
                NormalizeResource = Resource
            };

            try
            {
                // Authorizationの作成
                string authorization = DocabAuthorization.CreateAuthorizationString(param, setting.BasicItem.UserId,
                    setting.BasicItem.SecretAccessKey, DocabAuthorization.OperatorType.Device);

                // URLの作成
                string url = CreateURL();
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                // Has to run before the request is sent, because the certificate handling it sets
                // belongs to this request only.
                AccessInitialize(request);

                // Method, content type and date are copied from param, the same object that was
                // signed above; changing one side without the other makes the sent request differ
                // from what was signed.
                request.Date = param.HeaderDate;
                request.ContentType = param.ContentTypeValue;
                request.Headers.Add("Authorization", authorization);
                request.Method = param.HttpMethod;
                // Both timeouts are read from the shared Config instance on every call.
                request.ReadWriteTimeout = Config.GetInstance().ReadWriteTimeout;
                request.Timeout = Config.GetInstance().RequestTimeout;

                // Null means neither proxy option is on, and the request keeps its default proxy.
                IWebProxy proxy = this.ProxySetting(setting);
                if (proxy != null)
                {
                    //プロキシあり
                    request.Proxy = proxy;
                }

                // JSONhenkann
                string requestBody = JsonHandler.ObjectToJson(senddevice);
                // UTF8Encoding's parameterless constructor emits no byte order mark, so the bytes
                // are exactly the JSON text.
                byte[] requestBytes = new System.Text.UTF8Encoding().GetBytes(requestBody);

                // ContentLength has to be set before GetRequestStream, since the length header is
                // fixed once the body stream is opened.
                request.ContentLength = requestBytes.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(requestBytes, 0, requestBytes.Length);
                }

                Logger.Info(OutputLogsService.OutputHttpRequestLogs(request.Method, url));
                // Only the device part of the body is logged, after the body has been written.
                Logger.Info(OutputLogsService.OutputHttpRequestBodyDeviceInfoLogs(senddevice.device));

                XmlDocument xmlDoc = new XmlDocument();
                // GetResponse throws WebException for error HTTP statuses; the catch below hands
                // it to SetDocabException, which reads the server's error body.
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    using (Stream st = response.GetResponseStream())
                    {
                        Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(response));
                        // Load throws if the body is not XML; that lands in the general catch,
                        // whose error data holds the exception text.
                        xmlDoc.Load(st);
                        st.Close();

                    }
                }

                /*
                 * 返却されたXMLデータから取得するデータの場所を決定する
                 */
                XmlNodeList NodeList = xmlDoc.GetElementsByTagName("u:comAccountDevicesPutResponse");
                // GetElementsByTagName matches the prefixed name literally, so a reply that uses
                // another prefix yields no nodes and an error result.
                if (NodeList == null || NodeList.Count <= 0)
                {
                    return new Pc1cabPutDeviceResult(new DocabErrorData("情報の取得でエラーが発生しました。"));
                }

                AccountDevicesPutResponse apiResult = null;
                // Only the first response element is read, and within it only the first u:appName
                // child; without one, apiResult stays null and the result below is an error.
                foreach (XmlNode xl in NodeList[0])
                {
                    if (xl.Name.Equals("u:appName"))
                    {
                        apiResult = new AccountDevicesPutResponse();
                        apiResult.appName = xl.InnerText;
                        break;
                    }
                }
                result = apiResult == null
                    ? new Pc1cabPutDeviceResult(new DocabErrorData("情報の取得でエラーが発生しました。"))
                    : new Pc1cabPutDeviceResult(apiResult);

            }
            catch (WebException exception)
            {
                // This catch receives transport failures, error statuses from the server, and the
                // port check in ProxySetting, which throws WebException itself.
                result = new Pc1cabPutDeviceResult(SetDocabException(exception));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), exception);
            }
            catch (UriFormatException uex)
            {
                // プロキシ情報を設定している際に、Uriの作成でエラーが発生いた場合の処理
                result = new Pc1cabPutDeviceResult(new DocabErrorData("プロキシの設定値が正しくありません。"));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), uex);
            }
            catch (Exception ex)
            {
                // Any other failure is reported with ex.ToString(), so the message includes the
                // exception type and stack trace.
                result = new Pc1cabPutDeviceResult(new DocabErrorData(ex.ToString()));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }

            return result;
        }

        /// <summary>
        /// Reads the device record registered for this user; unlike PutDeviceInfo it sends no body
        /// and never publishes a device ID.
        /// </summary>
        public Pc1cabGetDeviceResult GetDeviceInfo(RegularlySettingItem setting)
        {
            Pc1cabGetDeviceResult result = null;

            // ContentTypeValue is empty because the GET carries no body; that same empty value is
            // both signed and sent.
            DocabAuthorizationItem param = new DocabAuthorizationItem
            {
                HttpMethod = "GET",
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = string.Empty,
                HeaderDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now),
                NormalizeDocabHeader = string.Empty,
                NormalizeResource = Resource
            };

            try
            {
                // Authorizationの作成
                string authorization = DocabAuthorization.CreateAuthorizationString(param, setting.BasicItem.UserId,
                    setting.BasicItem.SecretAccessKey, DocabAuthorization.OperatorType.Device);

                // URLの作成
                string url = CreateURL();
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                AccessInitialize(request);

                request.Date = param.HeaderDate;
                request.ContentType = param.ContentTypeValue;
                request.Headers.Add("Authorization", authorization);
                request.Method = param.HttpMethod;
                request.ReadWriteTimeout = Config.GetInstance().ReadWriteTimeout;
                request.Timeout = Config.GetInstance().RequestTimeout;

                IWebProxy proxy = this.ProxySetting(setting);
                if (proxy != null)
                {
                    //プロキシあり
                    request.Proxy = proxy;
                }

                Logger.Info(OutputLogsService.OutputHttpRequestLogs(request.Method, url));

                XmlDocument xmlDoc = new XmlDocument();
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    using (Stream st = response.GetResponseStream())
                    {
                        Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(response));
                        xmlDoc.Load(st);
                        st.Close();
                    }
                }

                /*
                 * 返却されたXMLデータから取得するデータの場所を決定する
                 */
                XmlNodeList NodeList = xmlDoc.GetElementsByTagName("u:comAccountDevicesGetResponse");
                if (NodeList == null || NodeList.Count <= 0)
                {
                    return new Pc1cabGetDeviceResult(new DocabErrorData("情報の取得でエラーが発生しました。"));
                }

                device acc = null;
                // acc is recreated for each u:device child, so when several are present only the
                // last one is kept; child elements with other names are ignored and leave their
                // fields unset.
                foreach (XmlNode xl in NodeList[0])
                {
                    // 要素の取得
                    if (xl.Name.Equals("u:device") == true)
                    {
                        acc = new device();
                        foreach (XmlNode xn in xl.ChildNodes)
                        {
                            switch (xn.Name)
                            {
                                case "u:clientId":
                                    acc.clientId = xn.InnerText;
                                    break;
                                case "u:createTime":
                                    acc.createTime = xn.InnerText;
                                    break;
                                case "u:deviceName":
                                    acc.deviceName = xn.InnerText;
                                    break;
                                case "u:deviceOwner":
                                    acc.deviceOwner = xn.InnerText;
                                    break;
                            }

                        }
                    }
                }
                // A response element with no u:device child gives an error result, not an empty
                // device.
                result = acc == null
                    ? new Pc1cabGetDeviceResult(new DocabErrorData("情報の取得でエラーが発生しました。"))
                    : new Pc1cabGetDeviceResult(new AccountDevicesGetResponse(acc));
            }
            catch (WebException exception)
            {
                result = new Pc1cabGetDeviceResult(SetDocabException(exception));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), exception);
            }
            catch (UriFormatException uex)
            {
                // プロキシ情報を設定している際に、Uriの作成でエラーが発生いた場合の処理
                result = new Pc1cabGetDeviceResult(new DocabErrorData("プロキシの設定値が正しくありません。"));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), uex);
            }
            catch (Exception ex)
            {
                result = new Pc1cabGetDeviceResult(new DocabErrorData(ex.ToString()));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }

            return result;
        }

        /// <summary>
        /// Removes the device registration; a successful reply is only logged and its body is not
        /// read.
        /// </summary>
        public Pc1cabDeleteDeviceResult DeleteDeviceInfo(RegularlySettingItem setting)
        {
            Pc1cabDeleteDeviceResult result = null;

            // The content type stays application/json and is signed and sent even though no body
            // follows.
            DocabAuthorizationItem param = new DocabAuthorizationItem
            {
                HttpMethod = "DELETE",
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = "application/json",
                HeaderDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now),
                NormalizeDocabHeader = string.Empty,
                NormalizeResource = Resource
            };

            try
            {
                // Authorizationの作成
                string authorization = DocabAuthorization.CreateAuthorizationString(param, setting.BasicItem.UserId,
                    setting.BasicItem.SecretAccessKey, DocabAuthorization.OperatorType.Device);

                // URLの作成
                string url = CreateURL();
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                AccessInitialize(request);

                request.Date = param.HeaderDate;
                request.ContentType = param.ContentTypeValue;
                request.Headers.Add("Authorization", authorization);
                request.Method = param.HttpMethod;
                request.ReadWriteTimeout = Config.GetInstance().ReadWriteTimeout;
                request.Timeout = Config.GetInstance().RequestTimeout;

                IWebProxy proxy = this.ProxySetting(setting);
                if (proxy != null)
                {
                    //プロキシあり
                    request.Proxy = proxy;
                }

                // BODYに送信していた情報は特にないので削除

                Logger.Info(OutputLogsService.OutputHttpRequestLogs(request.Method, url));

                // Leaving this block without an exception leaves result null, which the return
                // turns into a default result with no error data.
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    Logger.Info(OutputLogsService.OutputHttpWebResponseLogs(response));
                }
            }
            catch (WebException exception)
            {
                result = new Pc1cabDeleteDeviceResult(SetDocabException(exception));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), exception);
            }
            catch (UriFormatException uex)
            {
                // プロキシ情報を設定している際に、Uriの作成でエラーが発生いた場合の処理
                result = new Pc1cabDeleteDeviceResult(new DocabErrorData("プロキシの設定値が正しくありません。"));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), uex);
            }
            catch (Exception ex)
            {
                result = new Pc1cabDeleteDeviceResult(new DocabErrorData(ex.ToString()));
                Logger.Error(OutputLogsService.OutputHttpRequestErrorLogs(result.ErrorData), ex);
            }

            // Only the catch blocks assign result, so a null here means the delete succeeded.
            return result ?? new Pc1cabDeleteDeviceResult();
        }

        #endregion

        #region プロキシ設定 シンプルな_実行用パラメータを生成してDLしにいく

        /// <summary>
        /// プロキシ設定
        /// </summary>
        /// <param name="setting">定期実行情報</param>
        /// <returns>プロキシ情報</returns>
        private IWebProxy ProxySetting(RegularlySettingItem setting)
        {
            IWebProxy proxy = null;
            // Worked cases: UseSettingProxy with port 8080 gives WebProxy(address, 8080);
            // UseProxyAuthorization alone takes the system proxy and attaches the credentials to
            // it; both flags give the explicit proxy with credentials; neither gives null.
            if (setting.ProxyItem.UseSettingProxy || setting.ProxyItem.UseProxyAuthorization)
            {
                if (setting.ProxyItem.UseSettingProxy)
                {
                    // プロキシサーバの設定
                    if (setting.ProxyItem.ProxyPort.HasValue.Negate())
                    {
                        // WebException(string) carries status UnknownError and no response, so
                        // SetDocabException returns this message text unchanged as the error.
                        throw new WebException("プロキシポートの設定値が不正です。");
                    }
                    // WebProxy builds a Uri from address and port; a malformed address raises
                    // UriFormatException, which each public method reports as an invalid proxy
                    // setting.
                    proxy = new WebProxy(setting.ProxyItem.ProxyAddress, setting.ProxyItem.ProxyPort.Value);
                }
                if (setting.ProxyItem.UseProxyAuthorization)
                {
                    if (proxy == null)
                    {
                        // Without an explicit proxy address, the credentials are attached to the
                        // system proxy returned here.
                        proxy = WebRequest.GetSystemWebProxy();
                    }

                    // プロキシ認証
                    proxy.Credentials = new NetworkCredential(
                        setting.ProxyItem.ProxyAccountId,
                        setting.ProxyItem.ProxyPassword);
                }
            }
            return proxy;
        }

        /// <summary>
        /// アクセスするURLを組み立てる
        /// </summary>
        /// <param name="param">パラメータ</param>
        /// <returns>URL</returns>
        private string CreateURL(params string[] param)
        {
            var config = Config.GetInstance();
            string url = string.Format("{0}://{1}{2}",
                Protocol,
                config.AppHost,
                Resource);

            bool isFirst = true;
            param.ForEach(x =>
            {
                url += isFirst ? "?" : "&";
                isFirst = false;
                url += x;
            });

            return url;
        }

        /// <summary>
        /// Docabから返却された情報を返却する
        /// </summary>
        /// <param name="ex">Exception情報</param>
        /// <returns>Docabから返却された情報</returns>
        private DocabErrorData SetDocabException(WebException ex)
        {
            // A null response means the failure happened before any HTTP reply arrived, such as a
            // DNS failure or a timeout, so only Status is available.
            HttpWebResponse response = ex.Response as HttpWebResponse;
            if (response == null)
            {
                switch (ex.Status)
                {
                    // NameResolutionFailure maps to a no-network message, UnknownError passes the
                    // exception message through, and every other status gets a generic connection
                    // error.
                    case WebExceptionStatus.NameResolutionFailure:
                        Logger.Error(ex.Message, ex);
                        return new DocabErrorData("ネットワークに接続されていません。");
                    case WebExceptionStatus.UnknownError:
                        Logger.Error(ex.Message, ex);
                        return new DocabErrorData(ex.Message);
                    default:
                        Logger.Error(ex.Message, ex);
                        return new DocabErrorData("ネットワークへの接続時にエラーが発生しました。");
                }

            }

            try
            {
                // The error body is read as XML in one of two layouts: a b:common element with
                // prefixed children, or unprefixed Message, RequestId and Code elements found
                // anywhere in the document.
                Stream st = response.GetResponseStream();
                XmlDocument xmlDoc = new XmlDocument();

                xmlDoc.Load(st);
                st.Close();

                string msg = string.Empty;
                string req = string.Empty;
                string code = string.Empty;
                string advice = string.Empty;

                // すべてのデータの取得
                XmlNodeList NodeList = xmlDoc.GetElementsByTagName("b:common");
                // In this layout there is no advice element, so advice stays empty; a document
                // with no Code, or an empty one, falls back to the resource message even when
                // Message was found.
                if (NodeList == null || NodeList.Count <= 0)
                {
                    XmlNodeList messageList = xmlDoc.GetElementsByTagName("Message");
                    if (messageList != null && messageList.Count > 0)
                    {
                        msg = messageList[0].InnerText;
                    }
                    XmlNodeList requestIdList = xmlDoc.GetElementsByTagName("RequestId");
                    if (requestIdList != null && requestIdList.Count > 0)
                    {
                        req = requestIdList[0].InnerText;
                    }
                    XmlNodeList codeList = xmlDoc.GetElementsByTagName("Code");
                    if (codeList != null && codeList.Count > 0)
                    {
                        code = codeList[0].InnerText;
                    }

                    // 取得したコードが、ブランクだった場合は、Calnonorの情報を表示
                    if (code.IsNotEmpty())
                    {
                        return new DocabErrorData(msg, req, code, advice);
                    }
                    else
                    {
                        return new DocabErrorData(Resources.ErrorMessageOfNetWorkAccess);
                    }
                }
                else
                {
                    // Only the first b:common is read; children that are missing leave their
                    // values as empty strings.
                    foreach (XmlNode xl in NodeList[0])
                    {
                        switch (xl.Name)
                        {
                            case "b:message":
                                msg = xl.InnerText;
                                break;
                            case "b:requestId":
                                req = xl.InnerText;
                                break;
                            case "b:code":
                                code = xl.InnerText;
                                break;
                            case "b:advice":
                                advice = xl.InnerText;
                                break;
                        }
                    }
                    return new DocabErrorData(msg, req, code, advice);
                }
            }
            catch(Exception caughtException)
            {
                // A body that is empty or not XML ends here and gets the generic network access
                // message instead of the server's text.
                Logger.Error(caughtException.Message, caughtException);
                return new DocabErrorData(Properties.Resources.ErrorMessageOfNetWorkAccess);
            }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// http webrequestの情報を初期化する
        /// 証明書の検証はこのリクエストだけに設定する (プロセス全体の設定は変えない)
        /// </summary>
        private void AccessInitialize(HttpWebRequest request)
        {
            if (AllowInvalidServerCertificate)
            {
                request.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(OnRemoteCertificateValidationCallback);
            }
        }

        private bool OnRemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }
        #endregion
    }
}
