// Stand-in for the game server (member/API acts, update list and bundles, web socket channel), bound to 127.0.0.1.
using System.IO.Compression;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;

public static class GameServerHost
{
    public const string UpdateListName = "ab_drd.updtlist.fcgz";
    static readonly string[] LoginReplies = { "OK", "timeout", "outofdate", "keynotmatch", "temptotest" };
    static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    // The login branch: OK, timeout (answered once, then back to OK), outofdate, keynotmatch or temptotest.
    public static string LoginReply = "OK";
    // The update root an OK login names; null: this server's /update/ (tests point it elsewhere).
    public static string UpdateRoot;
    // The backup update root an OK login names after it; null: none.
    public static string UpdateRootBackup;
    // "http://127.0.0.1:<port>/" of the last started server.
    public static string BaseAddress { get; private set; }
    public static string AssetsFolder { get; private set; }

    // Args: --port N (0 picks a free port). Env: GAME_SERVER_PORT, GAME_ASSETS_DIR, GAME_BUNDLE_VERSION, GAME_LOGIN_REPLY.
    public static async Task<WebApplication> StartAsync(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args });
        builder.Logging.ClearProviders();
        int i = Array.IndexOf(args, "--port");
        string port = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "5080";
        builder.WebHost.UseUrls("http://127.0.0.1:" + port);
        LoginReply = Environment.GetEnvironmentVariable("GAME_LOGIN_REPLY") ?? "OK";
        AssetsFolder = Environment.GetEnvironmentVariable("GAME_ASSETS_DIR") ?? FindAssetsFolder();

        var app = builder.Build();
        app.Use(async (ctx, next) =>
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + ctx.Request.Method + " " + ctx.Request.Path + ctx.Request.QueryString);
            await next();
        });
        app.UseWebSockets();
        foreach (string kind in new[] { "member", "api", "member-test", "api-test" })
            app.MapMethods("/" + kind + "/{act}", new[] { "GET", "POST" }, (HttpContext ctx, string act) => Act(ctx, kind, act));
        app.MapPost("/control/login-reply", async (HttpContext ctx) =>
        {
            string word = (await new StreamReader(ctx.Request.Body).ReadToEndAsync()).Trim();
            if (!LoginReplies.Contains(word))
                return Results.BadRequest("one of: " + string.Join(" ", LoginReplies));
            LoginReply = word;
            return Results.Text(word);
        });
        app.MapGet("/update/{file}", (string file) =>
        {
            if (file == UpdateListName)
                return Results.Text(UpdateList(), "text/plain; charset=utf-8");
            string dir = Bundles().FirstOrDefault(d => BundleName(d) == file);
            return dir == null ? Results.NotFound() : Results.Bytes(BuildBundle(dir), "application/octet-stream");
        });

        await app.StartAsync();
        BaseAddress = app.Urls.First().TrimEnd('/') + "/";
        Console.WriteLine("GameServer listening on " + BaseAddress + " (assets: " + AssetsFolder + ")");
        return app;
    }

    static async Task Act(HttpContext ctx, string kind, string act)
    {
        if (act == "channel" && ctx.WebSockets.IsWebSocketRequest)
        {
            await Channel(await ctx.WebSockets.AcceptWebSocketAsync());
            return;
        }
        var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
        Func<string, string> field = name => form != null && form.ContainsKey(name) ? form[name].ToString() : ctx.Request.Query[name].ToString();
        object[] reply;
        if (act == "login")
            reply = Login(ctx, kind);
        else if (act == "ping")
            reply = new object[] { Pong() };
        else if (act == "store" && field("platform") == "google")
            reply = new object[] { new object[] { "Event.Store.GoogleValidationComplete", false, string.Empty } };
        else if (act == "store" && field("platform") == "ios")
            reply = new object[] { new object[] { "Event.Store.IOSValidationComplete", field("product") } };
        else
            reply = new object[0];
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await ctx.Response.WriteAsync(JsonSerializer.Serialize(reply, JsonOptions));
    }

    // The test-release URIs always answer OK, so a "temptotest" redirect ends there.
    static object[] Login(HttpContext ctx, string kind)
    {
        string host = ctx.Request.Scheme + "://" + ctx.Request.Host + "/";
        string branch = kind.EndsWith("-test") ? "OK" : LoginReply;
        object[] result;
        switch (branch)
        {
            case "timeout":
                LoginReply = "OK";
                result = new object[] { "Event.Login.Result", "timeout", DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
                break;
            case "outofdate":
                result = new object[] { "Event.Login.Result", "outofdate", host + "download/" };
                break;
            case "keynotmatch":
            case "temptotest":
                result = new object[] { "Event.Login.Result", branch };
                break;
            default:
                ctx.Response.Cookies.Append("session", Guid.NewGuid().ToString("N"), new CookieOptions { Path = "/" });
                result = new object[] { "Event.Login.Result", "OK", UpdateRoot ?? host + "update/" };
                if (UpdateRootBackup != null) result = result.Append(UpdateRootBackup).ToArray();
                break;
        }
        return new object[] { result };
    }

    static object[] Pong()
    {
        return new object[] { "Event.City.Pong", DateTime.UtcNow.ToString("r") };
    }

    // Each text message is echoed; a ping ("ping...", "check" or ["ping",...]) is answered with a pong.
    static async Task Channel(WebSocket ws)
    {
        var buffer = new byte[8192];
        var message = new MemoryStream();
        while (ws.State == WebSocketState.Open)
        {
            WebSocketReceiveResult r;
            try { r = await ws.ReceiveAsync(buffer, CancellationToken.None); }
            catch (WebSocketException) { return; }
            if (r.MessageType == WebSocketMessageType.Close)
            {
                await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                return;
            }
            message.Write(buffer, 0, r.Count);
            if (!r.EndOfMessage || r.MessageType != WebSocketMessageType.Text)
                continue;
            string text = Encoding.UTF8.GetString(message.ToArray());
            message.SetLength(0);
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " WS " + text);
            string t = text.Trim().ToLowerInvariant();
            bool ping = t == "check" || t.StartsWith("ping") || t.StartsWith("[\"ping\"");
            object[] reply = { ping ? Pong() : new object[] { "Event.Socket.Echo", text } };
            await ws.SendAsync(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply, JsonOptions)), WebSocketMessageType.Text, true, CancellationToken.None);
        }
    }

    static string FindAssetsFolder()
    {
        for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, "Game.sln")))
                return Path.Combine(dir.FullName, "Assets");
        return Path.GetFullPath("Assets");
    }

    static IEnumerable<string> Bundles()
    {
        // Resources/ ships inside the player (Resources.Load), never in a bundle.
        return Directory.Exists(AssetsFolder) ? Directory.GetDirectories(AssetsFolder).Where(d => Path.GetFileName(d) != "Resources").OrderBy(d => d, StringComparer.Ordinal) : Enumerable.Empty<string>();
    }

    static string BundleName(string dir)
    {
        return Path.GetFileName(dir).ToLowerInvariant() + ".unity3d";
    }

    // Asset paths are relative to the Assets folder, with '/'.
    static List<string> AssetPaths(string dir)
    {
        return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
            .Where(f => !Path.GetFileName(f).StartsWith("."))
            .Select(f => Path.GetRelativePath(AssetsFolder, f).Replace('\\', '/'))
            .OrderBy(p => p, StringComparer.Ordinal).ToList();
    }

    // One line a bundle: file, version, predownload, asset paths; tab-separated.
    static string UpdateList()
    {
        string version = Environment.GetEnvironmentVariable("GAME_BUNDLE_VERSION") ?? "1000";
        var sb = new StringBuilder("# bundle\tversion\tpredownload\tassets...\n");
        foreach (string dir in Bundles())
        {
            var paths = AssetPaths(dir);
            if (paths.Count > 0)
                sb.Append(BundleName(dir) + "\t" + version + "\t1\t" + string.Join("\t", paths) + "\n");
        }
        return sb.ToString();
    }

    static byte[] BuildBundle(string dir)
    {
        var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            foreach (string path in AssetPaths(dir))
                zip.CreateEntryFromFile(Path.Combine(AssetsFolder, path), path);
        return ms.ToArray();
    }
}
