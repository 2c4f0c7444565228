/*
 * Checks lower-level domain rules directly, without the tool services. Covered are the secret key
 * and Authorization strings against fixed vectors, and the parsing and joining of ListBucketResult
 * pages. It also covers device requests and the certificate callback, CSV line reading, detection
 * of dated log files, and the SQLite file record store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Xml;
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.ExecutionHistory;
using Calnonor.Domain.Repositories.IO;
using Calnonor.Domain.Repositories.Net;
using Calnonor.Domain.Models.Sqlite;
using Calnonor.Domain.Repositories.Authorization;
using Calnonor.Domain.Service;
using Xunit;

namespace Calnonor.Tests
{
    /// <summary>
    /// 003: 署名・一覧の解析・ファイル記録
    /// </summary>
    public class DomainRuleTests
    {
        /// <summary>
        /// One fixed UTC time is used for every signature, so the expected strings stay stable. The
        /// same instant appears in GMT form inside the PUT header text.
        /// </summary>
        private static readonly DateTime Date = DateTime.Parse("Thu, 02 Jan 2025 03:04:05 GMT").ToUniversalTime();

        /// <summary>
        /// Fills an authorization item with an empty Content-MD5 and the given method, content
        /// type, headers and resource. It then signs the item as user01 with the key derived from
        /// user01/pass01. The type picks the scheme, as the DOCAB, APPSTR and DOC prefixes in the
        /// vectors show.
        /// </summary>
        private static string Authorization(string method, string contentType, string headers, string resource, DocabAuthorization.OperatorType type)
        {
            var auth = new DocabAuthorizationItem
            {
                HttpMethod = method,
                ContentHeaderMd5Value = string.Empty,
                ContentTypeValue = contentType,
                HeaderDate = Date,
                NormalizeDocabHeader = headers,
                NormalizeResource = resource,
            };
            return DocabAuthorization.CreateAuthorizationString(auth, "user01", SecretAccessKey.CreateSecretAccessKey("user01", "pass01"), type);
        }

        [Fact]
        public void AuthorizationMatchesProtocolVectors()
        {
            // These values are fixed vectors: any change to how the string to sign is built, such
            // as header order or the encoded resource a%20b, changes them.
            Assert.Equal("QAR96tISSdETJRLR/K0nBK2yGUboceMJeBbGdva4", SecretAccessKey.CreateSecretAccessKey("user01", "pass01"));
            Assert.Equal("DOCAB user01:LB2XA3pOaE4boi2+QcX5sCgCgMg=", Authorization("GET", "", "", "/?docab", DocabAuthorization.OperatorType.Docab));
            Assert.Equal("DOCAB user01:jAfh18aGYMVZEuhUQZUnzdvBJpI=", Authorization("PUT", "",
                "x-docab-content-last-modified:Thu, 02 Jan 2025 03:04:05 GMT\nx-docab-object-type:FILE\n", "/bkt/cab/a%20b.txt", DocabAuthorization.OperatorType.Docab));
            Assert.Equal("APPSTR user01:RoY3HD2xrl9hAYgDSXuk+LOdzx8piu0Op5vJVkhRMck=", Authorization("PUT", "application/json", "", "/api/usr/common/account/devices/pc1copy", DocabAuthorization.OperatorType.Device));
            Assert.Equal("DOC user01:nDPPrHDXOwk9wXCLoz5kW8qORADRFjt9eeM43VuQS2A=", Authorization("GET", "", "", "/app/bizcards/cards", DocabAuthorization.OperatorType.Bizcards));
        }

        /// <summary>
        /// Builds a listing with the given IsTruncated text and one Contents entry per key. Each
        /// entry has size 3 and WRITE permission, and is typed FOLDER for keys ending in / and FILE
        /// otherwise.
        /// </summary>
        private static ListBucketResult Page(string truncated, params string[] keys)
        {
            var xml = new XmlDocument();
            var body = "<ListBucketResult><IsTruncated>" + truncated + "</IsTruncated>";
            foreach (var key in keys)
            {
                body += "<Contents><Key>" + key + "</Key><Size>3</Size><ObjectType>" + (key.EndsWith("/") ? "FOLDER" : "FILE") + "</ObjectType><Grant><Permission>WRITE</Permission></Grant></Contents>";
            }
            xml.LoadXml(body + "</ListBucketResult>");
            return new ListBucketResult(xml);
        }

        [Fact]
        public void ListingPagesAreParsedAndJoinedWithTheirTruncatedFlag()
        {
            var first = Page("true", "cab/", "cab/a.txt");
            Assert.True(first.IsSuccess);
            Assert.True(first.IsTrancate);
            // ContentsDataList is indexed here both by key and by position.
            Assert.True(((ContentsData)first.ContentsDataList["cab/"]).IsFolder());
            Assert.True(((ContentsData)first.ContentsDataList[1]).IsFile());

            // Add appends the next page's entries after the existing ones and takes that page's
            // IsTruncated flag, so a false page ends the listing.
            first.Add(Page("false", "cab/b.txt"));
            Assert.False(first.IsTrancate);
            Assert.Equal(3, first.ContentsDataList.Count);
            Assert.Equal("cab/b.txt", ((ContentsData)first.ContentsDataList[2]).Key);

            var error = new XmlDocument();
            error.LoadXml("<Error><Code>NoSuchBucket</Code></Error>");
            // An Error root instead of ListBucketResult marks the result as failed, and a default
            // ContentsData reports that it cannot write.
            Assert.False(new ListBucketResult(error).IsSuccess);
            Assert.False(new ContentsData().CanWrite());
        }

        [Fact]
        public void DeviceRequestsReportFailureAndLeaveCertificateChecksInForce()
        {
            var device = new DeviceOperator(true);
            device.GetDeviceInfo(UploadTests.Setting("pass02", "/"));
            var callback = ServicePointManager.ServerCertificateValidationCallback;
            // After a device call, the global certificate callback must be either unset or still
            // reject a chain error, so certificate checks stay in force.
            Assert.False(callback != null && callback(null, null, null, SslPolicyErrors.RemoteCertificateChainErrors));
            // A delete with a wrong password reports failure through IsSuccess; if it threw
            // instead, the test would fail.
            Assert.False(device.DeleteDeviceInfo(UploadTests.Setting("wrong", "/")).IsSuccess);
        }

        [Fact]
        public void CsvLinesAndDatedLogFilesAreRead()
        {
            var folder = StandIn.Folder();
            var csv = Path.Combine(folder, "a.csv");
            File.WriteAllText(csv, "a,b\nc,d\n");
            // Lines come back without their line endings, and the trailing newline adds no empty
            // line.
            Assert.Equal(new[] { "a,b", "c,d" }, CsvReader.ReadCSVDataToLineList(csv, ","));

            File.WriteAllText(Path.Combine(folder, "Operation.csv.20250105.log"), "");
            File.WriteAllText(Path.Combine(folder, "Operation.csv.old.log"), "");
            var items = new TimeWithinItems();
            items.SettingItems(Path.Combine(folder, "Operation.csv"), "Operation.csv");
            // Only the log whose middle part is an eight-digit date is in force, and that date is
            // read back as its OutputDate. The .old.log file is not in force.
            Assert.Equal(new[] { new DateTime(2025, 1, 5) }, items.Items.FindAll(i => i.IsInForce).ConvertAll(i => i.OutputDate));
        }

        [Fact]
        public void SqliteServiceStoresAndReadsBackAFileRecord()
        {
            // StandIn がテンプレートDBを %TEMP% に置く (SqliteService は起動プログラムのフォルダから複写する)
            var path = Path.Combine(StandIn.Folder(), "a.txt");
            var date = new DateTime(2024, 5, 6, 7, 8, 9);
            var service = new SqliteService();
            // The same path is saved twice, and the later size, hash and date must be what comes
            // back.
            service.SaveFileData(new List<T_FILE_DATA> { new T_FILE_DATA(path, 12, "abc", date, DateTime.Now) });
            service.SaveFileData(new List<T_FILE_DATA> { new T_FILE_DATA(path, 34, "def", date, DateTime.Now) });

            // A fresh SqliteService reads the record, so the data is stored rather than held in
            // the first instance. An unknown path yields null.
            var stored = new SqliteService().GetFileData(path);
            Assert.Equal(34, stored.Size);
            Assert.Equal("def", stored.Hash);
            Assert.Equal(date, stored.Date);
            Assert.Null(service.GetFileData(path + ".none"));
        }
    }
}
