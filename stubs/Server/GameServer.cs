// Stand-in for the game's server, its sign-in service (Kratos) and the sponsor list API: a small
// in-memory HTTP server on 127.0.0.1 answering the calls of NitoriNetwork's ServerClient and
// KratosClient and of the game's AiFaDianAPI. Users with hashed passwords, sessions, guests,
// profiles, decks, the workshop, texts and the latest version live in memory only. Steam tickets
// cannot be checked here, so every Steam sign-in, registration or link is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using NitoriNetwork.Common;

namespace StandInServer
{
    /// <summary>
    /// What the server is given at start.
    /// </summary>
    public class ServerOptions
    {
        /// <summary>0 picks a free port.</summary>
        public int Port;
        public string LatestVersion = "0.0.0";
        public string Eula = "Stand-in server: end user licence agreement.";
        public string PrivacyPolicy = "Stand-in server: privacy policy.";
        public string WorkshopEula = "Stand-in server: workshop rules.";
        /// <summary>The sponsor API account whose signed queries are answered.</summary>
        public string SponsorUserId = "standin";
        public string SponsorApiKey = "standin-key";
        public List<Sponsor> Sponsors = new List<Sponsor>();

        /// <summary>
        /// --port N (or STANDIN_SERVER_PORT), --latest-version V, --eula/--privacy/--workshop-eula FILE,
        /// --sponsor-user ID, --sponsor-key KEY, --sponsor NAME:AMOUNT:FIRST_PAY_TIME (repeatable).
        /// </summary>
        public static ServerOptions Parse(string[] args)
        {
            var options = new ServerOptions();
            int.TryParse(Environment.GetEnvironmentVariable("STANDIN_SERVER_PORT"), out options.Port);
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--port": options.Port = int.Parse(value); break;
                    case "--latest-version": options.LatestVersion = value; break;
                    case "--eula": options.Eula = File.ReadAllText(value); break;
                    case "--privacy": options.PrivacyPolicy = File.ReadAllText(value); break;
                    case "--workshop-eula": options.WorkshopEula = File.ReadAllText(value); break;
                    case "--sponsor-user": options.SponsorUserId = value; break;
                    case "--sponsor-key": options.SponsorApiKey = value; break;
                    case "--sponsor":
                        var parts = value.Split(':');
                        options.Sponsors.Add(new Sponsor { Name = parts[0], Amount = parts[1], FirstPayTime = parts.Length > 2 ? int.Parse(parts[2]) : 0 });
                        break;
                    default: throw new ArgumentException("Unknown option " + args[i]);
                }
            }
            return options;
        }
    }

    public class Sponsor
    {
        public string Name;
        /// <summary>Total amount as the API writes it, e.g. "12.50".</summary>
        public string Amount;
        public int FirstPayTime;
    }

    public partial class GameServer : IDisposable
    {
        public const int GUEST_UID_START = 1000000000;
        public const string ERROR_CREDENTIALS = "The provided credentials are invalid, check for spelling mistakes in your password or username, email address, or phone number.";
        public const string ERROR_PASSWORD_MISSING = "Property password is missing.";
        public const string ERROR_REGISTERED = "An account with the same identifier (email, phone, username, ...) exists already.";
        public const string ERROR_NO_SESSION = "No valid session credentials found in the request.";
        public const string ERROR_NO_STEAM = "Steam tickets cannot be verified by this server.";
        public const int MIN_PASSWORD_LENGTH = 8;

        class User
        {
            public int uid;
            public string email;
            public byte[] salt;
            public byte[] passwordHash;
            public string nickname;
            public string language;
            public bool guest;
            public int recoveryRequests;
            public DeckDataItem[] decks = new DeckDataItem[0];
            public PublicBasicUserInfo info => new PublicBasicUserInfo { UID = uid, Name = nickname };
        }

        readonly ServerOptions _options;
        readonly object _lock = new object();
        readonly List<User> _users = new List<User>();
        readonly Dictionary<string, int> _sessions = new Dictionary<string, int>();
        readonly Random _random = new Random();
        int _guestCount;
        WebApplication _app;

        /// <summary>http://127.0.0.1:PORT once started.</summary>
        public string BaseUri { get; private set; }

        public GameServer(ServerOptions options)
        {
            _options = options;
        }

        public static async Task Main(string[] args)
        {
            using var server = new GameServer(ServerOptions.Parse(args));
            await server.StartAsync();
            Console.WriteLine("Stand-in server listening on " + server.BaseUri);
            await server._app.WaitForShutdownAsync();
        }

        public async Task StartAsync()
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{_options.Port}");
            _app = builder.Build();
            mapAccounts(_app);
            mapWorkshop(_app);
            mapRooms(_app);
            mapSponsors(_app);
            await _app.StartAsync();
            BaseUri = _app.Services.GetService(typeof(Microsoft.AspNetCore.Hosting.Server.IServer)) is Microsoft.AspNetCore.Hosting.Server.IServer server
                ? server.Features.Get<IServerAddressesFeature>().Addresses.First() : null;
        }

        public void Dispose()
        {
            stopRooms();
            _app?.StopAsync().Wait();
            _app = null;
        }

        #region accounts, texts, decks
        void mapAccounts(WebApplication app)
        {
            app.MapGet("/kratos/health/alive", () => json(new BsonDocument("status", "ok")));
            app.MapPost("/kratos/self-service/login", async (HttpContext c) =>
            {
                var body = await readDocument(c);
                if (body.GetValue("method", "").AsString != "password")
                    return kratosError(400, ERROR_NO_STEAM);
                string password = body.GetValue("password", "").AsString;
                if (password.Length == 0)
                    return kratosError(400, ERROR_PASSWORD_MISSING);
                lock (_lock)
                {
                    var user = _users.FirstOrDefault(u => !u.guest && string.Equals(u.email, body.GetValue("identifier", "").AsString, StringComparison.OrdinalIgnoreCase));
                    if (user == null || !CryptographicOperations.FixedTimeEquals(hash(password, user.salt), user.passwordHash))
                        return kratosError(400, ERROR_CREDENTIALS);
                    return json(new KratosSession { token = newSession(user), identity = identity(user) });
                }
            });
            app.MapPost("/kratos/self-service/registration", async (HttpContext c) =>
            {
                var body = await readDocument(c);
                if (body.GetValue("method", "").AsString != "password")
                    return kratosError(400, ERROR_NO_STEAM);
                var traits = body.GetValue("traits", new BsonDocument()).AsBsonDocument;
                string email = traits.GetValue("email", "").AsString, nickname = traits.GetValue("nickname", "").AsString;
                string password = body.GetValue("password", "").AsString;
                var errors = new List<string>();
                if (password.Length == 0)
                    errors.Add(ERROR_PASSWORD_MISSING);
                else if (password.Length < MIN_PASSWORD_LENGTH)
                    errors.Add($"The password must be at least {MIN_PASSWORD_LENGTH} characters long, but got {password.Length}.");
                if (!isEmail(email))
                    errors.Add($"\"{email}\" is not valid \"email\"");
                if (nickname.Length == 0)
                    errors.Add("length must be >= 1, but got 0");
                lock (_lock)
                {
                    if (errors.Count == 0 && _users.Any(u => string.Equals(u.email, email, StringComparison.OrdinalIgnoreCase)))
                        errors.Add(ERROR_REGISTERED);
                    if (errors.Count > 0)
                        return kratosError(400, errors.ToArray());
                    var user = new User { uid = _users.Count(u => !u.guest) + 1, email = email, nickname = nickname, language = traits.GetValue("language", "").AsString };
                    setPassword(user, password);
                    _users.Add(user);
                    return json(new KratosSession { identity = identity(user) });
                }
            });
            app.MapGet("/kratos/sessions/whoami", (HttpContext c) => withUser(c, user => json(new KratosSession { identity = identity(user) }), kratos: true));
            app.MapDelete("/kratos/self-service/logout", (HttpContext c) => withUser(c, user =>
            {
                _sessions.Remove(c.Request.Headers["X-Session-Token"]);
                return Results.NoContent();
            }, kratos: true));
            app.MapPost("/kratos/self-service/recovery", async (HttpContext c) =>
            {
                string email = (await readDocument(c)).GetValue("email", "").AsString;
                if (!isEmail(email))
                    return kratosError(400, $"\"{email}\" is not valid \"email\"");
                lock (_lock)
                {
                    // No mail leaves this server; the request is only counted. Unknown addresses get the
                    // same answer, so accounts can't be probed.
                    var user = _users.FirstOrDefault(u => string.Equals(u.email, email, StringComparison.OrdinalIgnoreCase));
                    if (user != null)
                        user.recoveryRequests++;
                }
                return json(new BsonDocument("state", "sent_email"));
            });
            app.MapPost("/kratos/self-service/settings", async (HttpContext c) =>
            {
                var body = await readDocument(c);
                return withUser(c, user =>
                {
                    switch (body.GetValue("method", "").AsString)
                    {
                        case "password":
                            string password = body.GetValue("password", "").AsString;
                            if (password.Length == 0)
                                return kratosError(400, ERROR_PASSWORD_MISSING);
                            if (password.Length < MIN_PASSWORD_LENGTH)
                                return kratosError(400, $"The password must be at least {MIN_PASSWORD_LENGTH} characters long, but got {password.Length}.");
                            setPassword(user, password);
                            return json(new KratosSession { identity = identity(user) });
                        case "unlink_steam":
                            return kratosError(400, "No Steam account is linked to this identity.");
                        default:
                            return kratosError(400, ERROR_NO_STEAM);
                    }
                }, kratos: true);
            });

            app.MapPost("/api/user/login", (HttpContext c) => withUser(c, user => ok(user.info)));
            app.MapPost("/api/user/guest", () =>
            {
                lock (_lock)
                {
                    var user = new User { uid = GUEST_UID_START + _guestCount, nickname = "Guest" + (_guestCount + 1), guest = true };
                    _guestCount++;
                    _users.Add(user);
                    return ok(newSession(user));
                }
            });
            app.MapGet("/api/user/me", (HttpContext c) => withUser(c, user => ok(user.info)));
            app.MapPut("/api/user/me", async (HttpContext c) =>
            {
                string nickname = (await readDocument(c)).GetValue("nickname", "").AsString;
                return withUser(c, user =>
                {
                    if (nickname.Length == 0)
                        return fail(400, "length must be >= 1, but got 0");
                    user.nickname = nickname;
                    return ok("");
                });
            });
            app.MapGet("/api/users/{uid:int}", (int uid) =>
            {
                lock (_lock)
                {
                    var user = _users.FirstOrDefault(u => u.uid == uid);
                    return user == null ? fail(404, "User not found.") : ok(user.info);
                }
            });
            app.MapGet("/api/captcha", () => Results.Bytes(captcha(), "image/png"));
            app.MapGet("/api/decks", (HttpContext c) => withUser(c, user => ok(user.decks)));
            app.MapPut("/api/decks", async (HttpContext c) =>
            {
                var decks = BsonSerializer.Deserialize<DeckDataItem[]>(await readBody(c));
                return withUser(c, user =>
                {
                    user.decks = decks;
                    return ok("");
                });
            });
            app.MapGet("/api/update/latest", () => ok(new ClientUpdateInfo { Version = _options.LatestVersion, Date = (ulong)_started.ToUnixTimeSeconds() }));
            app.MapGet("/api/texts/eula", () => ok(_options.Eula));
            app.MapGet("/api/texts/privacy", () => ok(_options.PrivacyPolicy));
            app.MapGet("/api/texts/workshop-eula", () => ok(_options.WorkshopEula));
        }

        readonly DateTimeOffset _started = DateTimeOffset.UtcNow;

        static bool isEmail(string email) => Regex.IsMatch(email ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        static byte[] hash(string password, byte[] salt) => Rfc2898DeriveBytes.Pbkdf2(password, salt, 100000, HashAlgorithmName.SHA256, 32);

        static void setPassword(User user, string password)
        {
            user.salt = RandomNumberGenerator.GetBytes(16);
            user.passwordHash = hash(password, user.salt);
        }

        /// <summary>
        /// The user argument is ignored: the identity returned has only empty public metadata, with
        /// no id or traits, whereas Kratos identities carry the account's id and the traits given
        /// at registration.
        /// </summary>
        static KratosIdentity identity(User user) => new KratosIdentity { metadata_public = new KratosIdentityMetadata() };

        string newSession(User user)
        {
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
            _sessions[token] = user.uid;
            return token;
        }

        /// <summary>Runs the action for the session's user under the lock, or answers 401.</summary>
        IResult withUser(HttpContext c, Func<User, IResult> action, bool kratos = false)
        {
            lock (_lock)
            {
                var user = _sessions.TryGetValue(c.Request.Headers["X-Session-Token"].ToString(), out int uid) ? _users.FirstOrDefault(u => u.uid == uid) : null;
                if (user == null)
                    return kratos ? kratosError(401, ERROR_NO_SESSION) : fail(401, ERROR_NO_SESSION);
                return action(user);
            }
        }

        /// <summary>A fresh random-noise PNG for each call; sign-in never asks for its answer.</summary>
        byte[] captcha()
        {
            const int w = 120, h = 40;
            var pixels = new byte[w * h * 3];
            lock (_random)
                _random.NextBytes(pixels);
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(pixels, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream);
            return stream.ToArray();
        }
        #endregion

        #region sponsor API
        void mapSponsors(WebApplication app)
        {
            app.MapPost("/afdian/open/query-sponsor", async (HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                string userId = form["user_id"], param = form["params"], ts = form["ts"], sign = form["sign"];
                string expected = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(_options.SponsorApiKey + "params" + param + "ts" + ts + "user_id" + userId))).ToLowerInvariant();
                if (userId != _options.SponsorUserId || sign != expected)
                    return Results.Json(new { ec = 400005, em = "sign validation failed" });
                var query = string.IsNullOrEmpty(param) ? new BsonDocument() : BsonDocument.Parse(param);
                int page = Math.Max(1, query.GetValue("page", 1).ToInt32()), perPage = Math.Max(1, query.GetValue("per_page", 20).ToInt32());
                var sponsors = _options.Sponsors;
                // Every listed sponsor gets last_pay_time equal to first_pay_time and empty
                // sponsor_plans and current_plan, whereas the sponsor API reports each sponsor's
                // latest payment time and plans.
                var list = sponsors.Skip((page - 1) * perPage).Take(perPage).Select((s, i) => new
                {
                    sponsor_plans = new object[0],
                    current_plan = new { },
                    all_sum_amount = s.Amount,
                    first_pay_time = s.FirstPayTime,
                    last_pay_time = s.FirstPayTime,
                    user = new { user_id = "sponsor" + ((page - 1) * perPage + i), name = s.Name, avatar = "" },
                });
                return Results.Json(new { ec = 200, em = "ok", data = new { total_count = sponsors.Count, total_page = (sponsors.Count + perPage - 1) / perPage, list } });
            });
        }
        #endregion

        #region replies
        static async Task<string> readBody(HttpContext c)
        {
            using var reader = new StreamReader(c.Request.Body);
            return await reader.ReadToEndAsync();
        }

        static async Task<BsonDocument> readDocument(HttpContext c)
        {
            string body = await readBody(c);
            return string.IsNullOrWhiteSpace(body) ? new BsonDocument() : BsonDocument.Parse(body);
        }

        static IResult json(object value, int status = 200) => Results.Text(value.ToJson(value.GetType()), "application/json", Encoding.UTF8, status);

        static IResult ok<T>(T result) => json(new ExecuteResult<T>(ResultCode.Success, null, result));

        static IResult fail(int status, string message) => json(new ExecuteResult(ResultCode.Failed, message), status);

        static IResult kratosError(int status, params string[] messages) => json(new KratosError { messages = messages.Select(m => new KratosMessage { text = m }).ToArray() }, status);
        #endregion
    }
}
