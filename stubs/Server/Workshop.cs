// Stand-in server, part 2: the workshop (card pools with their resources, reviews, comments and
// ratings), kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using NitoriNetwork.Common;
using TouhouCardEngine;

namespace StandInServer
{
    public partial class GameServer
    {
        static readonly string[] RESOURCE_TYPES = { "card", "pic", "sound" };

        class Comment
        {
            public long poolId;
            /// <summary>-1 for a comment on the pool itself.</summary>
            public int cardId;
            public int uid;
            public string text;
            public long time;
        }

        readonly List<WorkshopCardPoolInfo> _pools = new List<WorkshopCardPoolInfo>();
        readonly Dictionary<string, byte[]> _resources = new Dictionary<string, byte[]>();
        readonly List<Comment> _comments = new List<Comment>();
        /// <summary>(pool, card, user) to 1 or -1; card -1 for the pool itself, rated with a comment.</summary>
        readonly Dictionary<(long pool, int card, int uid), int> _ratings = new Dictionary<(long, int, int), int>();

        void mapWorkshop(WebApplication app)
        {
            app.MapGet("/api/workshop/pools", (int offset, int limit, string keywords, string sorting) =>
            {
                lock (_lock)
                    return ok(page(latestPools().Where(p => matches(p, keywords)), offset, limit, sorting));
            });
            app.MapGet("/api/workshop/users/{uid:int}/pools", (int uid, int offset, int limit, string sorting) =>
            {
                lock (_lock)
                    return ok(page(latestPools().Where(p => p.AuthorUID == uid), offset, limit, sorting));
            });
            app.MapGet("/api/workshop/pools/{id:long}/{version:int}", (long id, int version) =>
            {
                lock (_lock)
                {
                    var pool = findPool(id, version);
                    return pool == null ? fail(404, "Card pool not found.") : ok(withRating(pool));
                }
            });
            app.MapDelete("/api/workshop/pools/{id:long}/{version:int}", (HttpContext c, long id, int version) => withUser(c, user =>
            {
                var pool = findPool(id, version);
                if (pool == null)
                    return ok(false);
                if (pool.AuthorUID != user.uid)
                    return fail(403, "Only the author can delete a card pool.");
                _pools.Remove(pool);
                return ok(true);
            }));
            app.MapGet("/api/workshop/pools/{id:long}/{version:int}/reviews", (long id, int version) =>
            {
                lock (_lock)
                {
                    // Each uploaded version is checked: it passes once every resource it lists is here.
                    return ok(_pools.Where(p => p.CardPoolId == id && (version <= 0 || p.Version == version)).Select(p =>
                    {
                        var missing = missingResources(p);
                        return new WorkshopCardPoolReview { Version = p.Version, Passed = missing.Length == 0, Message = string.Join(", ", missing), Time = p.UploadTime };
                    }).ToArray());
                }
            });
            app.MapPost("/api/workshop/uploaded", async (HttpContext c) =>
            {
                var ids = BsonSerializer.Deserialize<long[]>(await readBody(c));
                lock (_lock)
                    return ok(ids.Select(id => _pools.Any(p => p.CardPoolId == id)).ToArray());
            });
            app.MapPost("/api/workshop/pools", async (HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                var info = BsonSerializer.Deserialize<WorkshopCardPoolInfo>(form["desc"].ToString());
                var file = form.Files["data"];
                if (file == null)
                    return fail(400, "The card pool file is missing.");
                using var data = new MemoryStream();
                await file.CopyToAsync(data);
                return withUser(c, user =>
                {
                    if (user.guest)
                        return fail(403, "Guests can't upload card pools.");
                    if (_pools.Any(p => p.CardPoolId == info.CardPoolId && p.AuthorUID != user.uid))
                        return fail(403, "This card pool belongs to another user.");
                    _pools.RemoveAll(p => p.CardPoolId == info.CardPoolId && p.Version == info.Version);
                    info.AuthorUID = user.uid;
                    info.AuthorName = user.nickname;
                    info.UploadTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    info.Resources ??= new string[0];
                    _pools.Add(info);
                    _resources["card/" + CardPoolReference.GetResourceID(info.CardPoolId, info.Version)] = data.ToArray();
                    return ok(missingResources(info));
                });
            });
            app.MapGet("/api/workshop/resources/{type}/{id}", (string type, string id) =>
            {
                lock (_lock)
                    return _resources.TryGetValue(type + "/" + id, out var data) ? Results.Bytes(data, "application/octet-stream") : fail(404, "Resource not found.");
            });
            app.MapPut("/api/workshop/resources/{type}/{id}", async (HttpContext c, string type, string id) =>
            {
                using var data = new MemoryStream();
                await c.Request.Body.CopyToAsync(data);
                return withUser(c, user =>
                {
                    if (!RESOURCE_TYPES.Contains(type))
                        return fail(400, "Unknown resource type " + type);
                    _resources[type + "/" + id] = data.ToArray();
                    return ok("");
                });
            });
            app.MapGet("/api/workshop/pools/{id:long}/comments", (long id, int offset, int count) => comments(id, -1, offset, count, r => new WorkshopCardPoolComment { UID = r.uid, UserName = r.name, Comment = r.text, Time = r.time, Rating = r.rating }));
            app.MapGet("/api/workshop/pools/{id:long}/cards/{card:int}/comments", (long id, int card, int offset, int count) => comments(id, card, offset, count, r => new WorkshopCardComment { UID = r.uid, UserName = r.name, Comment = r.text, Time = r.time, Rating = r.rating }));
            app.MapPost("/api/workshop/pools/{id:long}/comments", (HttpContext c, long id) => postComment(c, id, -1));
            app.MapPost("/api/workshop/pools/{id:long}/cards/{card:int}/comments", (HttpContext c, long id, int card) => postComment(c, id, card));
            app.MapGet("/api/workshop/pools/{id:long}/rating", (long id) =>
            {
                lock (_lock)
                    return ok(rating(id, null));
            });
            app.MapGet("/api/workshop/pools/{id:long}/cards/{card:int}/rating", (long id, int card) =>
            {
                lock (_lock)
                    return ok(rating(id, card));
            });
            app.MapGet("/api/workshop/pools/{id:long}/cards/{card:int}/my-rating", (HttpContext c, long id, int card) => withUser(c, user => ok(_ratings.TryGetValue((id, card, user.uid), out int v) ? v : 0)));
            app.MapPut("/api/workshop/pools/{id:long}/cards/{card:int}/rating", async (HttpContext c, long id, int card) =>
            {
                bool value = (await readDocument(c)).GetValue("value", true).ToBoolean();
                return withUser(c, user =>
                {
                    _ratings[(id, card, user.uid)] = value ? 1 : -1;
                    return ok("");
                });
            });
            app.MapPost("/api/workshop/pools/{id:long}/ratings", async (HttpContext c, long id) =>
            {
                string parameters = (await readDocument(c)).GetValue("parameters", "").AsString;
                return withUser(c, user =>
                {
                    // "12:True,13:False": one vote per card.
                    foreach (var vote in parameters.Split(',', StringSplitOptions.RemoveEmptyEntries))
                    {
                        var parts = vote.Split(':');
                        if (parts.Length != 2 || !int.TryParse(parts[0], out int card) || !bool.TryParse(parts[1], out bool value))
                            return fail(400, "Bad rating: " + vote);
                        _ratings[(id, card, user.uid)] = value ? 1 : -1;
                    }
                    return ok("");
                });
            });
        }

        IEnumerable<WorkshopCardPoolInfo> latestPools() => _pools.GroupBy(p => p.CardPoolId).Select(g => withRating(g.OrderByDescending(p => p.Version).First()));

        WorkshopCardPoolInfo findPool(long id, int version) => _pools.Where(p => p.CardPoolId == id && (version <= 0 || p.Version == version)).OrderByDescending(p => p.Version).FirstOrDefault();

        static bool matches(WorkshopCardPoolInfo pool, string keywords)
        {
            return (keywords ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).All(k =>
                new[] { pool.Name, pool.Description, pool.AuthorName }.Any(t => t != null && t.Contains(k, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>Sorting: "rating" (best first), "name", anything else newest first.</summary>
        static WorkshopCardPoolInfo[] page(IEnumerable<WorkshopCardPoolInfo> pools, int offset, int limit, string sorting)
        {
            pools = sorting switch
            {
                "rating" => pools.OrderByDescending(p => p.PositiveRating - p.NegativeRating),
                "name" => pools.OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase),
                _ => pools.OrderByDescending(p => p.UploadTime),
            };
            return pools.Skip(Math.Max(0, offset)).Take(limit > 0 ? limit : int.MaxValue).ToArray();
        }

        string[] missingResources(WorkshopCardPoolInfo pool) => pool.Resources.Where(r => !_resources.ContainsKey(r)).ToArray();

        WorkshopCardPoolInfo withRating(WorkshopCardPoolInfo pool)
        {
            var r = rating(pool.CardPoolId, null);
            pool.PositiveRating = r.Positive;
            pool.NegativeRating = r.Negative;
            return pool;
        }

        /// <summary>The votes on one card, or on every card of the pool when card is null.</summary>
        WorkshopCardPoolRating rating(long pool, int? card)
        {
            var votes = _ratings.Where(r => r.Key.pool == pool && (card == null || r.Key.card == card)).Select(r => r.Value).ToArray();
            return new WorkshopCardPoolRating { Positive = votes.Count(v => v > 0), Negative = votes.Count(v => v < 0) };
        }

        IResult comments<T>(long pool, int card, int offset, int count, Func<(int uid, string name, string text, long time, int rating), T> make)
        {
            lock (_lock)
            {
                return ok(_comments.Where(c => c.poolId == pool && c.cardId == card).OrderByDescending(c => c.time)
                    .Skip(Math.Max(0, offset)).Take(count > 0 ? count : int.MaxValue)
                    .Select(c =>
                    {
                        // A card comment shows the author's vote on that card, a pool comment the sign
                        // of the author's votes on the pool and its cards.
                        int vote = _ratings.Where(r => r.Key.pool == pool && r.Key.uid == c.uid && (card < 0 || r.Key.card == card)).Sum(r => r.Value);
                        return make((c.uid, _users.FirstOrDefault(u => u.uid == c.uid)?.nickname, c.text, c.time, Math.Sign(vote)));
                    }).ToArray());
            }
        }

        async System.Threading.Tasks.Task<IResult> postComment(HttpContext c, long pool, int card)
        {
            var body = await readDocument(c);
            string text = body.GetValue("comment", "").AsString;
            return withUser(c, user =>
            {
                if (string.IsNullOrWhiteSpace(text))
                    return fail(400, "length must be >= 1, but got 0");
                _comments.Add(new Comment { poolId = pool, cardId = card, uid = user.uid, text = text, time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + _comments.Count });
                // the rating given with a comment is the author's vote on what it comments
                if (body.Contains("positive"))
                    _ratings[(pool, card, user.uid)] = body["positive"].ToBoolean() ? 1 : -1;
                return ok("");
            });
        }
    }
}
