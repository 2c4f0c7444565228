using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Calnonor.Domain.Repositories.Devices
{
    ///<summary>
    /// Jsonの変換ロジッククラス
    ///</summary>
    public static class JsonHandler
    {
        /// <summary>
        /// JSON文字列を指定したオブジェクトに変換する
        /// </summary>
        public static object JsonToObject(string jsonString, System.Type t)
        {
            // Returns an untyped object, so the caller must cast it to t.
            var json = new DataContractJsonSerializer(t);
           // Jsonをシリアライズする(デシリアライズ)
           var mstrm = new MemoryStream(Encoding.Unicode.GetBytes(jsonString));
            return json.ReadObject(mstrm);
        }

        /// <summary>
        /// <param name="t">もとデータ</param>
        /// </summary>
        public static string ObjectToJson<T>(T t)
        {
            var json = new DataContractJsonSerializer(typeof(T));
            MemoryStream mstrm = new MemoryStream();

            // Jsonへシリアライズする
            json.WriteObject(mstrm, t);
            // The stream must be rewound after writing. Otherwise ReadToEnd starts at the end and
            // returns an empty string.
            mstrm.Position = 0;
            // The serializer writes UTF-8, which is also the StreamReader's default encoding.
            var sr = new StreamReader(mstrm);
            return sr.ReadToEnd();
        }
    }

    /// <summary>
    /// Jsonの変換元のクラス
    ///  params：deviceのJson
    /// </summary>
    [DataContract]
    public class devices
    {
        /// <summary>
        /// Holds a single device under the JSON key "device".
        /// </summary>
        [DataMember]
        public device device { get; set; }
    }

    /// <summary>
    /// Jsonの変換元のクラス
    /// params： <param name="clientId">クライアントId</param>
	///          <param name="deviceName">デバイス名</param>
	///          <param name="deviceOwner">デバイスオーナー</param>
	///          <param name="createTime">作成日時</param>
    /// </summary>
    [DataContract]
    public class device
    {
        [DataMember]
        public string clientId { get; set; }

        [DataMember]
        public string deviceName { get; set; }

        /// <summary>
        /// createTime below has no DataMember attribute. Under DataContract it is therefore neither
        /// read from nor written to JSON.
        /// </summary>
        [DataMember]
        public string deviceOwner { get; set; }

        /// <summary>
        /// 日付
        /// </summary>
        public string createTime { get; set; }
    }

    /// <summary>
    /// 新規端末登録API戻り値
    /// </summary>
    public class AccountDevicesGetResponse
    {
        //namespace
        /// <summary>
        /// 新規端末登録API戻り値
        /// </summary>
        public const string comAccountDevicesGetResponseKey = @"u:comAccountDevicesGetResponse";
        /// <summary>
        /// 端末情報API戻り値
        /// </summary>
        public const string deviceKey = @"u:device";
        /// <summary>
        /// クライアントID
        /// </summary>
        public const string clientIdKey = @"u:clientId";
        /// <summary>
        /// 端末名
        /// </summary>
        public const string deviceNameKey = @"u:deviceName";
        /// <summary>
        /// 端末オーナー
        /// </summary>
        public const string deviceOwnerKey = @"u:deviceOwner";
        /// <summary>
        /// 作成日時
        /// </summary>
        public const string createTimeKey = @"u:createTime";

        /// <summary>
        /// 新規端末登録API戻り値にクラスを登録
        /// </summary>
        /// <param name="device"></param>
        public AccountDevicesGetResponse(device device)
        {
            // The device setter is private, so the value is set only here. The same reference is
            // kept, not a copy.
            this.device = device;
        }

        /// <summary>
		/// com.account.devices.getResponseを取得
        /// 端末情報オブジェクト
		/// </summary>
        public device device { get; private set; }
    }

}
