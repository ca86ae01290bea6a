// Stands in for the game's remote servers: static update/resource files, picture uploads and the encrypted design-server protocol.
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace GameServerStub;

/// <summary>One protocol call as a face handler sees it. Handlers may set Back.state etc.; they return the backStr bean.</summary>
public sealed class Call
{
    public ProtoReceive Bean;
    public Player Player;
    public ProtoBack Back;
    public T Req<T>() where T : new() => string.IsNullOrWhiteSpace(Bean.receiveStr) ? new T() : JsonSerializer.Deserialize<T>(Bean.receiveStr, GameServer.Json) ?? new T();
    public JsonNode Node => JsonNode.Parse(string.IsNullOrWhiteSpace(Bean.receiveStr) ? "{}" : Bean.receiveStr);
}

public sealed class ProtoReceive { public string userId, session, faceName, sessionTag, receiveStr, version; public int platform; }
public sealed class ProtoBack { public long systemTime; public int state; public bool successful; public int faildCode; public string backStr; public int redPoint, mailCount; public bool needClose; }

public sealed partial class GameServer : IDisposable
{
    public const long SeedTime = 1796119200000; // 2026-12-01T10:00:00Z
    public const string DevBaseUrl = "http://127.0.0.1:8090";
    public static readonly byte[] Key = Convert.FromBase64String("d2sgfzqQVWpCE4zVY6cPpmvgO4OAfrBUfAeKG2i4byw=");
    public static readonly JsonSerializerOptions Json = new() { IncludeFields = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGP4DwQACfsD/fteaysAAAAASUVORK5CYII=");

    public int Port { get; }
    public string BaseUrl { get; }
    public string WwwRoot { get; }
    public ServerState State { get; }
    /// <summary>Uploaded pictures, key "design/NAME.jpg" or "photo/NAME.jpg"; served again for /res/.../NAME.jpg.</summary>
    public Dictionary<string, byte[]> Uploads { get; } = new();
    /// <summary>One line per request ("POST /designserver/login_none 100004").</summary>
    public List<string> Requests { get; } = new();
    public Action<string> Log;
    /// <summary>Added to the server clock; tests move time with it.</summary>
    public long ClockOffsetMs;
    public long Now => SeedTime + ClockOffsetMs + (long)clock.Elapsed.TotalMilliseconds;
    /// <summary>face name -> handler (returns the response bean serialised into backStr).</summary>
    public Dictionary<string, Func<Call, object>> Faces { get; } = new();
    /// <summary>Faces that need no session.</summary>
    public HashSet<string> OpenFaces { get; } = new() { "login_none", "login_account", "login_bind" };
    /// <summary>Test hook: sees every call before its answer goes out and may change it (an error state, successful=false, needClose) or throw (no answer).</summary>
    public Action<Call> Tamper;
    /// <summary>Test hook: paths the server lacks (answered 404, where a placeholder picture would be served or an upload stored).</summary>
    public HashSet<string> Missing { get; } = new();

    readonly HttpListener listener = new();
    readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

    public GameServer(int port = 0, string wwwRoot = null, string seedFile = null)
    {
        WwwRoot = Path.GetFullPath(wwwRoot ?? Path.Combine(AppContext.BaseDirectory, "www"));
        seedFile ??= Path.Combine(AppContext.BaseDirectory, "seed.json");
        State = File.Exists(seedFile) ? JsonSerializer.Deserialize<ServerState>(File.ReadAllText(seedFile), Json) : new ServerState();
        AddFaces(); AddServiceFaces(); AddMailFaces(); AddShopFaces(); AddRoomFaces(); AddMissionFaces(); AddSocialFaces();
        if (port == 0) { var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); }
        Port = port;
        BaseUrl = $"http://127.0.0.1:{port}";
        listener.Prefixes.Add(BaseUrl + "/");
        listener.Start();
        Task.Run(Loop);
    }

    // Each area's faces, in its own file (Faces.<Area>.cs).
    partial void AddServiceFaces();
    partial void AddMailFaces();
    partial void AddShopFaces();
    partial void AddRoomFaces();
    partial void AddMissionFaces();
    partial void AddSocialFaces();

    public void Dispose() { try { listener.Close(); } catch { } }

    async Task Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); } catch { return; }
            _ = Task.Run(() => Handle(ctx));
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        string path = Uri.UnescapeDataString(req.Url.AbsolutePath), note = "";
        int code = 200; byte[] body; string type = "text/plain";
        try
        {
            if (req.HttpMethod == "POST")
            {
                var ms = new MemoryStream(); req.InputStream.CopyTo(ms); var data = ms.ToArray();
                if (path.StartsWith("/designserver/")) { (body, note) = Protocol(path[14..], Encoding.UTF8.GetString(data)); }
                else if (path is "/upload/design" or "/upload/photo" && !Missing.Contains(path)) { note = Upload(path[8..], req.ContentType, data); body = Encoding.UTF8.GetBytes("true"); }
                else { code = 404; body = Encoding.UTF8.GetBytes("not found"); }
            }
            else (code, body, type) = Static(path);
        }
        catch (Exception e) { code = 500; body = Encoding.UTF8.GetBytes(e.Message); note = e.ToString(); }
        var line = $"{req.HttpMethod} {path} {code} {note}".TrimEnd();
        lock (Requests) Requests.Add(line);
        Log?.Invoke(line);
        try
        {
            ctx.Response.StatusCode = code; ctx.Response.ContentType = type; ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body); ctx.Response.Close();
        }
        catch { }
    }

    (int, byte[], string) Static(string path)
    {
        var file = Path.GetFullPath(Path.Combine(WwwRoot, path.TrimStart('/')));
        var ext = Path.GetExtension(file).ToLowerInvariant();
        var type = ext switch { ".png" => "image/png", ".jpg" => "image/jpeg", ".manifest" or ".json" => "application/json", ".lua" or ".txt" => "text/plain", _ => "application/octet-stream" };
        if (Missing.Contains(path)) return (404, Encoding.UTF8.GetBytes("not found"), "text/plain");
        if (file.StartsWith(WwwRoot) && File.Exists(file))
        {
            var bytes = File.ReadAllBytes(file);
            // the shipped manifests name the dev address; a server on another port answers with its own
            if (ext == ".manifest") bytes = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(bytes).Replace(DevBaseUrl, BaseUrl));
            return (200, bytes, type);
        }
        if (path.StartsWith("/res/") && ext is ".jpg" or ".png")
        {
            lock (Uploads)
                foreach (var u in Uploads) if (Path.GetFileName(u.Key) == Path.GetFileName(file)) return (200, u.Value, type);
            return (200, BlankPng, "image/png");
        }
        return (404, Encoding.UTF8.GetBytes("not found"), "text/plain");
    }

    string Upload(string kind, string contentType, byte[] data)
    {
        string name = null;
        var b = Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)");
        if (b.Success)
        {
            var text = Encoding.Latin1.GetString(data); // one char per byte, so indices are byte offsets
            int f = text.IndexOf("filename=\""), head = text.IndexOf("\r\n\r\n", Math.Max(f, 0));
            if (f >= 0) name = text.Substring(f + 10, text.IndexOf('"', f + 10) - f - 10);
            int end = text.IndexOf("\r\n--" + b.Groups[1].Value, head + 4);
            data = data[(head + 4)..(end < 0 ? data.Length : end)];
        }
        lock (Uploads)
        {
            name = kind + "/" + (string.IsNullOrEmpty(name) ? $"upload{Uploads.Count + 1}.jpg" : name);
            Uploads[name] = data;
        }
        return name;
    }

    (byte[], string) Protocol(string face, string text)
    {
        bool plain = text.TrimStart().StartsWith('{');
        var call = new Call { Bean = JsonSerializer.Deserialize<ProtoReceive>(plain ? text : Decode(text), Json), Back = new ProtoBack { successful = true } };
        lock (State)
        {
            long.TryParse(call.Bean.userId, out var uid);
            call.Player = State.Player(uid);
            if (!Faces.TryGetValue(face, out var handler)) { call.Back.successful = false; call.Back.faildCode = 404; }
            else if (!OpenFaces.Contains(face) && (call.Player == null || call.Player.session != call.Bean.session))
            {
                // a player whose session was replaced by a later log-in is "kicked" (2001); an unknown session fails
                if (call.Player?.session != null) call.Back.state = 2001;
                else { call.Back.successful = false; call.Back.faildCode = 1; }
            }
            else
            {
                var back = handler(call);
                call.Back.backStr = back == null ? "" : back as string ?? JsonSerializer.Serialize(back, Json);
            }
            var p = call.Player;
            if (p != null) (call.Back.redPoint, call.Back.mailCount) = (RedPoint(p), State.mails.Count(m => m.userId == p.userId && m.state == 0));
            call.Back.systemTime = Now;
            Tamper?.Invoke(call);
        }
        var json = JsonSerializer.Serialize(call.Back, Json);
        return (Encoding.UTF8.GetBytes(plain ? json : Encode(json)), $"{call.Player?.userId} {(call.Back.successful ? call.Back.state : "failed")}");
    }

    /// <summary>redPoint digits: 1 = unread mail, 10 = circle, 100 = system circle, 1000 = gift (0 means "gift red").</summary>
    int RedPoint(Player p) => (State.mails.Any(m => m.userId == p.userId && m.state == 0) ? 1 : 0) + (State.orders.Any(o => o.userId == p.userId) ? 1000 : 0);

    /// <summary>base64(AES-128-ECB-PKCS7(gzip(json))), as the game's AESZipUtils does.</summary>
    public static string Encode(string json)
    {
        var ms = new MemoryStream();
        using (var gz = new GZipStream(ms, CompressionLevel.Optimal, true)) gz.Write(Encoding.UTF8.GetBytes(json));
        using var aes = Aes.Create(); aes.Key = Key;
        return Convert.ToBase64String(aes.EncryptEcb(ms.ToArray(), PaddingMode.PKCS7));
    }

    public static string Decode(string text)
    {
        using var aes = Aes.Create(); aes.Key = Key;
        var zipped = aes.DecryptEcb(Convert.FromBase64String(text.Trim()), PaddingMode.PKCS7);
        using var gz = new GZipStream(new MemoryStream(zipped), CompressionMode.Decompress);
        var ms = new MemoryStream(); gz.CopyTo(ms);
        return Encoding.UTF8.GetString(ms.ToArray());
    }
}
