// Stand-in for the cloud servers that Calnonor talks to, for this machine only: the Docab storage API,
// the device API (pc1copy), the business-card API and the update download. It is not the real service.
// It keeps what it is sent as files in a data folder and answers from them, and checks each request's
// Authorization the way the client computes it (DOCAB: HMAC-SHA1, APPSTR and DOC: HMAC-SHA256).
//
// Start: dotnet stubs/DocabServer/bin/DocabServer.dll <port> <data folder>
// Data folder: accounts.txt ("userId password [+device] [cabinet ...]" per line; the bucket is named after the
// user; +device marks a private-cabinet account whose /?docab requires the User-Agent's SN/ to be its registered device),
// notices.xml (optional <DocabNoticeResult>), files/ (served unsigned at /files/<name>), cards.csv (UTF-8,
// header row with 名刺ID, 個人ID, 氏名（姓）, 氏名（名）, 更新日時), cards/<名刺ID>.png.
// At start it makes (or reuses) ca.pem, and a localhost certificate signed by it, in the data folder.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;

Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
var port = int.Parse(args[0]);
var store = new Store(Path.GetFullPath(args[1]));
var certificate = Certificates.Load(store.Root);
var builder = WebApplication.CreateSlimBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(o => o.ListenLocalhost(port, l => { l.Protocols = HttpProtocols.Http1; l.UseHttps(certificate); }));
var app = builder.Build();
app.Run(ctx => new Handler(store, ctx).Handle());
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"DocabServer listening on https://localhost:{port}/ (data {store.Root})"));
app.Run();

class Meta
{
    public string Key { get; set; }
    public string Type { get; set; }
    public string ContentLastModified { get; set; }
    public string LastModified { get; set; }
    public long Size { get; set; }
    public string ETag { get; set; }
}

class Device
{
    public string clientId { get; set; }
    public string deviceName { get; set; }
    public string deviceOwner { get; set; }
    public string createTime { get; set; }
}

/// <summary>Accounts, objects and devices kept as files under the data folder.</summary>
class Store
{
    public readonly string Root;
    public readonly object Lock = new object();
    private readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
    private readonly HashSet<string> deviceAccounts = new HashSet<string>();

    public Store(string root)
    {
        Root = root;
        Directory.CreateDirectory(root);
        var accounts = Path.Combine(root, "accounts.txt");
        if (!File.Exists(accounts)) return;
        foreach (var line in File.ReadAllLines(accounts))
        {
            var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2 || words[0].StartsWith("#")) continue;
            passwords[words[0]] = words[1];
            foreach (var cabinet in words.Skip(2))
            {
                if (cabinet == "+device")
                {
                    deviceAccounts.Add(words[0]);
                    continue;
                }
                if (Find(words[0], cabinet + "/") == null)
                    Save(words[0], new Meta { Key = cabinet + "/", Type = "CABINET", LastModified = DateTime.UtcNow.ToString("r"), ETag = "" }, null);
            }
        }
    }

    public string Password(string user) => passwords.TryGetValue(user, out var p) ? p : null;

    public bool NeedsDevice(string user) => deviceAccounts.Contains(user);

    private string BucketDir(string bucket) => Path.Combine(Root, "objects", bucket);

    private static string Name(string key) => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(key)));

    public string DataPath(string bucket, string key) => Path.Combine(BucketDir(bucket), Name(key) + ".data");

    public Meta Find(string bucket, string key)
    {
        var file = Path.Combine(BucketDir(bucket), Name(key) + ".json");
        return File.Exists(file) ? JsonSerializer.Deserialize<Meta>(File.ReadAllText(file)) : null;
    }

    public List<Meta> All(string bucket) => !Directory.Exists(BucketDir(bucket)) ? new List<Meta>() :
        Directory.GetFiles(BucketDir(bucket), "*.json").Select(f => JsonSerializer.Deserialize<Meta>(File.ReadAllText(f)))
            .OrderBy(m => m.Key, StringComparer.Ordinal).ToList();

    public void Save(string bucket, Meta meta, string dataFile)
    {
        Directory.CreateDirectory(BucketDir(bucket));
        if (dataFile != null) File.Move(dataFile, DataPath(bucket, meta.Key), true);
        File.WriteAllText(Path.Combine(BucketDir(bucket), Name(meta.Key) + ".json"), JsonSerializer.Serialize(meta));
    }

    public void Delete(string bucket, string key)
    {
        File.Delete(Path.Combine(BucketDir(bucket), Name(key) + ".json"));
        File.Delete(DataPath(bucket, key));
    }

    private string DeviceFile(string user) => Path.Combine(Root, "devices", user + ".json");

    public Device Device(string user) => File.Exists(DeviceFile(user)) ? JsonSerializer.Deserialize<Device>(File.ReadAllText(DeviceFile(user))) : null;

    public void SaveDevice(string user, Device device)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(DeviceFile(user)));
        if (device == null) File.Delete(DeviceFile(user));
        else File.WriteAllText(DeviceFile(user), JsonSerializer.Serialize(device));
    }
}

class Handler
{
    private readonly Store store;
    private readonly HttpContext ctx;
    private readonly string path;
    private readonly string query;

    public Handler(Store store, HttpContext ctx)
    {
        this.store = store;
        this.ctx = ctx;
        var raw = ctx.Features.Get<IHttpRequestFeature>().RawTarget;
        var q = raw.IndexOf('?');
        path = q < 0 ? raw : raw.Substring(0, q);
        query = q < 0 ? "" : raw.Substring(q + 1);
    }

    private string Method => ctx.Request.Method;

    public async Task Handle()
    {
        try
        {
            if (path.StartsWith("/files/")) await Download();
            else if (path == "/app/bizcards" || path.StartsWith("/app/bizcards/")) await Bizcards();
            else if (path == "/api/usr/common/account/devices/pc1copy") await Devices();
            else await Docab();
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
            await Error(500, "InternalError", ex.Message);
        }
    }

    private Dictionary<string, string> Query() => query.Split('&', StringSplitOptions.RemoveEmptyEntries)
        .Select(p => p.Split('=', 2)).GroupBy(p => p[0]).ToDictionary(g => g.Key, g => g.Last().Length > 1 ? Uri.UnescapeDataString(g.Last()[1]) : "");

    private async Task Xml(int status, XElement body)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/xml";
        await ctx.Response.WriteAsync(new XDocument(new XDeclaration("1.0", "utf-8", null), body).Declaration + body.ToString());
    }

    private Task Error(int status, string code, string message) => Method == "HEAD" ? Status(status) :
        Xml(status, new XElement("Error", new XElement("Code", code), new XElement("Message", message), new XElement("RequestId", Guid.NewGuid().ToString("N"))));

    private Task Status(int status)
    {
        ctx.Response.StatusCode = status;
        return Task.CompletedTask;
    }

    /// <summary>Checks "SCHEME user:signature" against the client's StringToSign; returns the user or null.</summary>
    private string Authenticate(string scheme, string resource)
    {
        var auth = ctx.Request.Headers.Authorization.ToString();
        var space = auth.IndexOf(' ');
        var colon = auth.LastIndexOf(':');
        if (space < 0 || colon < space || auth.Substring(0, space) != scheme) return null;
        var user = Uri.UnescapeDataString(auth.Substring(space + 1, colon - space - 1));
        var password = store.Password(user);
        if (password == null) return null;
        var secret = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(user + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(password))).ToLowerInvariant()))).Substring(0, 40);
        var headers = string.Concat(ctx.Request.Headers.Where(h => h.Key.StartsWith("x-docab-", StringComparison.OrdinalIgnoreCase))
            .OrderBy(h => h.Key.ToLowerInvariant(), StringComparer.Ordinal).Select(h => h.Key.ToLowerInvariant() + ":" + h.Value + "\n"));
        var toSign = $"{Method}\n\n{ctx.Request.ContentType ?? ""}\n{ctx.Request.Headers.Date}\n{headers}{resource}";
        var key = Encoding.UTF8.GetBytes(secret);
        var data = Encoding.UTF8.GetBytes(toSign);
        var signature = Convert.ToBase64String(scheme == "DOCAB" ? HMACSHA1.HashData(key, data) : HMACSHA256.HashData(key, data));
        return signature == auth.Substring(colon + 1) ? user : null;
    }

    private async Task Docab()
    {
        var resource = path == "/" && (query == "docab" || query == "docabNotice") ? "/?" + query : path;
        var user = Authenticate("DOCAB", resource);
        if (user == null)
        {
            await Error(403, "SignatureDoesNotMatch", "The request signature we calculated does not match the signature you provided.");
            return;
        }
        if (path == "/" && query == "docab")
        {
            var agent = ctx.Request.Headers.UserAgent.ToString();
            var at = agent.IndexOf("SN/");
            var sn = at < 0 ? "" : agent.Substring(at + 3).Split(' ')[0];
            if (store.NeedsDevice(user) && sn != "" && store.Device(user)?.clientId != sn)
            {
                await Error(403, "NotRegisteredDevice", "This device is not registered.");
                return;
            }
            var created = File.GetCreationTimeUtc(Path.Combine(store.Root, "accounts.txt")).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            await Xml(200, new XElement("ListAllMyBucketsResult", new XElement("Owner", new XElement("DisplayName", user)),
                new XElement("Buckets", new XElement("Bucket", new XElement("Name", user), new XElement("CreationDate", created)))));
            return;
        }
        if (path == "/" && query == "docabNotice")
        {
            var notices = Path.Combine(store.Root, "notices.xml");
            await Xml(200, File.Exists(notices) ? XElement.Load(notices) : new XElement("DocabNoticeResult"));
            return;
        }
        var slash = path.IndexOf('/', 1);
        var bucket = slash < 0 ? path.Substring(1) : path.Substring(1, slash - 1);
        var key = slash < 0 ? "" : Uri.UnescapeDataString(path.Substring(slash + 1));
        if (bucket != user)
        {
            await Error(404, "NoSuchBucket", "The specified bucket does not exist.");
            return;
        }
        if (key == "" && Method == "GET") await List(bucket);
        else if (Method == "PUT") await Put(bucket, key);
        else if (Method == "HEAD" || Method == "GET") await Get(bucket, key);
        else if (Method == "DELETE") await Delete(bucket, key);
        else await Error(405, "MethodNotAllowed", "The specified method is not allowed.");
    }

    private async Task List(string bucket)
    {
        var q = Query();
        var prefix = q.GetValueOrDefault("prefix", "");
        var marker = q.GetValueOrDefault("marker", "");
        var max = int.TryParse(q.GetValueOrDefault("max-keys", "1000"), out var m) && m > 0 ? m : 1000;
        var type = ctx.Request.Headers["x-docab-object-type"].ToString();
        var objects = store.All(bucket).Where(o => o.Key.StartsWith(prefix, StringComparison.Ordinal) && (type == "" || o.Type == type)).ToList();
        var result = new XElement("ListBucketResult", new XElement("Name", bucket), new XElement("Prefix", prefix), new XElement("Marker", marker), new XElement("MaxKeys", max));
        if (q.GetValueOrDefault("delimiter", "") == "/")
        {
            var prefixes = objects.Select(o => o.Key.Substring(prefix.Length)).Where(r => r.IndexOf('/') >= 0)
                .Select(r => prefix + r.Substring(0, r.IndexOf('/') + 1)).Distinct().OrderBy(p => p, StringComparer.Ordinal)
                .Where(p => string.CompareOrdinal(p, marker) > 0).ToList();
            result.Add(new XElement("IsTruncated", prefixes.Count > max ? "true" : "false"));
            result.Add(prefixes.Take(max).Select(p => new XElement("CommonPrefixes", new XElement("Prefix", p))));
        }
        else
        {
            var page = objects.Where(o => string.CompareOrdinal(o.Key, marker) > 0).ToList();
            result.Add(new XElement("IsTruncated", page.Count > max ? "true" : "false"));
            result.Add(page.Take(max).Select(o => new XElement("Contents",
                new XElement("Key", o.Key), new XElement("LastModified", o.LastModified), new XElement("ETag", "\"" + o.ETag + "\""),
                new XElement("Size", o.Size), new XElement("StorageClass", "STANDARD"), new XElement("ObjectType", o.Type),
                new XElement("Lock", "false"), new XElement("Deleted", "false"), new XElement("Owner", new XElement("DisplayName", bucket)),
                new XElement("Grant", new XElement("Permission", "READ"), new XElement("Permission", "WRITE")),
                new XElement("ContentsModifyTime", o.LastModified), new XElement("ContentLastModified", o.ContentLastModified))));
        }
        await Xml(200, result);
    }

    private async Task Put(string bucket, string key)
    {
        var temp = Path.Combine(store.Root, "upload-" + Guid.NewGuid().ToString("N"));
        using (var file = File.Create(temp)) await ctx.Request.Body.CopyToAsync(file);
        var bytes = await File.ReadAllBytesAsync(temp);
        var folder = key.EndsWith("/");
        var meta = new Meta
        {
            Key = key,
            Type = folder ? (key.IndexOf('/') == key.Length - 1 ? "CABINET" : "FOLDER") : "FILE",
            ContentLastModified = ctx.Request.Headers["x-docab-content-last-modified"].ToString(),
            LastModified = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
            Size = bytes.Length,
            ETag = folder ? "" : Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant(),
        };
        lock (store.Lock) store.Save(bucket, meta, temp);
        await Status(200);
    }

    private async Task Get(string bucket, string key)
    {
        var meta = store.Find(bucket, key);
        if (meta == null)
        {
            await Error(404, "NoSuchKey", "The specified key does not exist.");
            return;
        }
        ctx.Response.Headers["x-docab-lock-status"] = "0";
        ctx.Response.Headers["x-docab-lock-owner-id"] = "";
        ctx.Response.Headers["x-docab-lock-woner-name"] = "";
        ctx.Response.Headers["x-docab-content-last-modified"] = meta.ContentLastModified;
        ctx.Response.ContentLength = meta.Size;
        if (Method == "GET" && meta.Size > 0) await ctx.Response.SendFileAsync(store.DataPath(bucket, key));
    }

    /// <summary>Deletes the key; a folder or cabinet takes everything under it along (to the trash).</summary>
    private async Task Delete(string bucket, string key)
    {
        if (store.Find(bucket, key) == null)
        {
            await Error(404, "NoSuchKey", "The specified key does not exist.");
            return;
        }
        lock (store.Lock)
        {
            foreach (var meta in store.All(bucket).Where(o => o.Key == key || (key.EndsWith("/") && o.Key.StartsWith(key, StringComparison.Ordinal))))
                store.Delete(bucket, meta.Key);
        }
        await Status(204);
    }

    private async Task Download()
    {
        var file = Path.Combine(store.Root, "files", Path.GetFileName(Uri.UnescapeDataString(path.Substring("/files/".Length))));
        if (!File.Exists(file)) await Status(404);
        else await ctx.Response.SendFileAsync(file);
    }

    private async Task DeviceError(string code, string message)
    {
        XNamespace b = "urn:b";
        await Xml(409, new XElement(b + "common", new XAttribute(XNamespace.Xmlns + "b", b.NamespaceName),
            new XElement(b + "code", code), new XElement(b + "message", message), new XElement(b + "requestId", Guid.NewGuid().ToString("N"))));
    }

    private async Task Devices()
    {
        var user = Authenticate("APPSTR", path);
        if (user == null)
        {
            await DeviceError("SignatureDoesNotMatch", "The request signature does not match.");
            return;
        }
        XNamespace u = "urn:u";
        var current = store.Device(user);
        if (Method == "PUT")
        {
            var body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            var device = JsonSerializer.Deserialize<JsonElement>(body).GetProperty("device").Deserialize<Device>();
            if (current != null && current.clientId != device.clientId)
            {
                await DeviceError("DataDuplicate", "Another device is registered for this account.");
                return;
            }
            device.createTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
            store.SaveDevice(user, device);
            await Xml(200, new XElement(u + "comAccountDevicesPutResponse", new XAttribute(XNamespace.Xmlns + "u", u.NamespaceName), new XElement(u + "appName", "pc1copy")));
        }
        else if (Method == "GET")
        {
            if (current == null)
            {
                await DeviceError("NotFound", "No device is registered.");
                return;
            }
            await Xml(200, new XElement(u + "comAccountDevicesGetResponse", new XAttribute(XNamespace.Xmlns + "u", u.NamespaceName),
                new XElement(u + "device", new XElement(u + "clientId", current.clientId), new XElement(u + "createTime", current.createTime),
                    new XElement(u + "deviceName", current.deviceName), new XElement(u + "deviceOwner", current.deviceOwner))));
        }
        else if (Method == "DELETE")
        {
            store.SaveDevice(user, null);
            await Status(200);
        }
        else await DeviceError("MethodNotAllowed", "The specified method is not allowed.");
    }

    private async Task Bizcards()
    {
        if (Authenticate("DOC", path) == null)
        {
            await Error(403, "SignatureDoesNotMatch", "The request signature does not match.");
            return;
        }
        if (path == "/app/bizcards")
        {
            await Status(200);
            return;
        }
        var parts = path.Split('/');
        if (parts.Length == 6 && parts[5] == "image")
        {
            var image = Path.Combine(store.Root, "cards", Path.GetFileName(Uri.UnescapeDataString(parts[4])) + ".png");
            if (File.Exists(image)) await ctx.Response.SendFileAsync(image);
            else await Error(404, "NotFound", "The card has no image.");
            return;
        }
        // Cards CSV: the rows of cards.csv changed at or after modifyTimeFrom, sent as Shift_JIS.
        var csv = Path.Combine(store.Root, "cards.csv");
        var lines = File.Exists(csv) ? File.ReadAllLines(csv) : new[] { "\"名刺ID\",\"個人ID\",\"氏名（姓）\",\"氏名（名）\",\"更新日時\"" };
        var header = lines[0].Split(',').Select(h => h.Trim('"')).ToList();
        var since = Query().TryGetValue("modifyTimeFrom", out var from) ? DateTime.Parse(from).ToUniversalTime() : DateTime.MinValue;
        var column = header.IndexOf("更新日時");
        var rows = lines.Skip(1).Where(l => l.Trim() != "" && (column < 0 || DateTime.Parse(l.Split(',')[column].Trim('"')).ToUniversalTime() >= since));
        ctx.Response.ContentType = "text/csv; charset=Shift_JIS";
        await ctx.Response.Body.WriteAsync(Encoding.GetEncoding("shift_jis").GetBytes(string.Join("\r\n", new[] { lines[0] }.Concat(rows)) + "\r\n"));
    }
}

/// <summary>A CA (ca.pem) and a localhost certificate signed by it, made once in the data folder.</summary>
static class Certificates
{
    public static X509Certificate2 Load(string root)
    {
        var pfx = Path.Combine(root, "server.pfx");
        if (File.Exists(pfx)) return X509CertificateLoader.LoadPkcs12FromFile(pfx, "");
        using var caKey = RSA.Create(2048);
        var caRequest = new CertificateRequest("CN=Calnonor Stand-in CA " + Guid.NewGuid().ToString("N"), caKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        caRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
        caRequest.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(caRequest.PublicKey, false));
        using var ca = caRequest.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("localhost");
        names.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(ca, true, false));
        var serial = RandomNumberGenerator.GetBytes(8);
        serial[0] &= 0x7f;
        using var leaf = request.Create(ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(2), serial);
        File.WriteAllBytes(pfx, leaf.CopyWithPrivateKey(key).Export(X509ContentType.Pkcs12, ""));
        File.WriteAllText(Path.Combine(root, "ca.pem"), ca.ExportCertificatePem());
        return X509CertificateLoader.LoadPkcs12FromFile(pfx, "");
    }
}
