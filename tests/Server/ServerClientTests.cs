/*
 * Runs the game's NetworkingLogic against a GameServer that each test instance starts in
 * InitializeAsync and disposes in DisposeAsync. xUnit makes a new instance per test, so each test
 * gets its own server and data. The tests cover registration, login, sessions kept across starts,
 * guest login and translated errors, per-user cloud decks, and the workshop flow of upload,
 * review, search, download, rating, comments and deletion. They also cover the update check and
 * served texts, and the sponsor list fetched from a second server that an environment variable
 * points to.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BelvoTro.Utilities;
using Game;
using MongoDB.Bson;
using NitoriNetwork.Common;
using StandInServer;
using UnityEngine;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// The account, deck, workshop, rating, text and version jobs: the game's NetworkingLogic against
    /// the stand-in server started here on a free 127.0.0.1 port.
    /// </summary>
    public class ServerClientTests : IAsyncLifetime
    {
        readonly GameServer _server = new GameServer(new ServerOptions { LatestVersion = "1.3.0" });
        NetworkingLogic _logic;

        public async Task InitializeAsync()
        {
            await _server.StartAsync();
            _logic = newLogic();
            // A client must be created and succeed before any account call; newLogic instances
            // call NewKratosClient themselves before logging in.
            Assert.True(await _logic.NewKratosClient());
        }

        public Task DisposeAsync()
        {
            _server.Dispose();
            return Task.CompletedTask;
        }

        NetworkingLogic newLogic() => new NetworkingLogic(_server.BaseUri, "1.0.0", null);

        /// <summary>
        /// Registers through the shared logic, then logs in on a fresh one, so each returned user
        /// has its own session.
        /// </summary>
        async Task<NetworkingLogic> registeredUser(string mail, string nickname = "Marisa")
        {
            // The password is shared by every test user, and the login below reuses it.
            await _logic.register(new AccountInfo("password1", mail, nickname, "zh_cn"));
            var logic = newLogic();
            await logic.NewKratosClient();
            Assert.True(await logic.login(mail, "password1"));
            return logic;
        }

        [Fact]
        public async Task RegisterLoginReadProfileAndAutoLogin()
        {
            _logic.initCookie();
            await _logic.register(new AccountInfo("password1", "reimu@example.com", "Reimu", "zh_cn"));
            Assert.True(await _logic.login("reimu@example.com", "password1"));
            Assert.True(_logic.AccountIsValid);
            Assert.Equal("Reimu", _logic.UserInfo.Name);
            await _logic.ChangeUserNickname("Reimu H.");
            Assert.Equal("Reimu H.", _logic.UserInfo.Name);
            // A fresh logic that never logged in reads the profile by UID, which shows the
            // nickname change was stored on the server.
            Assert.Equal("Reimu H.", newLogic().GetUserInfo(_logic.UserInfo.UID).Name);

            // The session kept in the token file logs the next start in; after logging out it doesn't.
            var next = newLogic();
            next.initCookie();
            await next.NewKratosClient();
            Assert.True(await next.AutoLogin());
            Assert.Equal(_logic.UserInfo.UID, next.UserInfo.UID);
            await next.logout();
            Assert.False(next.Logined);
            // A third start after the logout finds no usable session in the token file, so its
            // auto-login fails.
            var third = newLogic();
            third.initCookie();
            await third.NewKratosClient();
            Assert.False(await third.AutoLogin());
        }

        [Fact]
        public async Task WrongPasswordAndBadRegistrationGiveTranslatedErrors()
        {
            await _logic.register(new AccountInfo("password1", "sanae@example.com", "Sanae", "zh_cn"));
            // A wrong password throws and leaves the logic logged out.
            var wrong = await Assert.ThrowsAsync<KratosNetworkException>(() => _logic.login("sanae@example.com", "password2"));
            Assert.False(_logic.Logined);

            // The translation calls below need a LangManager in the scene.
            new GameObject("Lang").AddComponent<LangManager>();
            var holder = new GameObject("Network");
            // The object is made inactive before components are added, so Unity does not run their
            // Awake.
            holder.SetActive(false);
            holder.AddComponent<MainManager>();
            var network = holder.AddComponent<NetworkingManager>();
            try
            {
                Assert.Equal("邮箱或密码错误", network.translateNetErrorMessage(wrong));
                var bad = await Assert.ThrowsAsync<KratosNetworkException>(() => _logic.register(new AccountInfo("short", "not-a-mail", "Sanae", "zh_cn")));
                Assert.Equal("密码长度至少为8（目前为5）；\"not-a-mail\"不是有效的邮箱", network.translateNetErrorMessage(bad));
                // The mail differs only in letter case, yet registration is refused as taken.
                var taken = await Assert.ThrowsAsync<KratosNetworkException>(() => _logic.register(new AccountInfo("password1", "SANAE@example.com", "Sanae", "zh_cn")));
                Assert.Equal("该帐号已被注册", network.translateNetErrorMessage(taken));
            }
            finally
            {
                // Both objects are destroyed in finally, so a failing assert does not leave them
                // for later tests to find.
                UnityEngine.Object.DestroyImmediate(holder);
                UnityEngine.Object.DestroyImmediate(GameObject.Find("Lang"));
            }
        }

        [Fact]
        public async Task GuestLogin()
        {
            // A guest is logged in but has no valid account.
            Assert.True(await _logic.GuestLogin());
            Assert.True(_logic.Logined);
            Assert.True(_logic.isGuest);
            Assert.False(_logic.AccountIsValid);
            Assert.False(await _logic.isAccountSteamLinked());
        }

        [Fact]
        public async Task CloudDecksAreKeptPerUser()
        {
            var marisa = await registeredUser("marisa@example.com");
            var alice = await registeredUser("alice@example.com", "Alice");
            // Decks are saved for the logged-in user only; the other user's list stays empty.
            await marisa.ServerClient.SetUserDecksAsync(new[] { new DeckDataItem { ID = 1, Name = "Spark", Content = "code" } });
            var decks = await marisa.ServerClient.GetUserDecksAsync();
            Assert.Equal("Spark", Assert.Single(decks).Name);
            Assert.Empty(await alice.ServerClient.GetUserDecksAsync());
            // A client with no login is refused with HTTP 401 Unauthorized.
            var anonymous = await Assert.ThrowsAsync<NetClientException>(() => newLogic().ServerClient.GetUserDecksAsync());
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, anonymous.StatusCode);
        }

        [Fact]
        public async Task WorkshopUploadSearchDownloadCommentAndRate()
        {
            var author = await registeredUser("patchouli@example.com", "Patchouli");
            var info = new WorkshopCardPoolInfo { CardPoolId = 42, Version = 3, Name = "Library", Description = "Books", CardCount = 2, Resources = new[] { "pic/book" } };
            // The upload returns the listed resources the server does not hold yet; while any is
            // missing, the pool's review is not passed.
            var missing = await author.uploadWorkshopCardPool(info.ToJson(), new byte[] { 1, 2, 3 });
            Assert.Equal(new[] { "pic/book" }, missing);
            Assert.False((await author.getWorkshopCardPoolReviews(42, 3)).Single().Passed);
            await author.uploadWorkshopResource("pic", "book", new byte[] { 9 });
            // Uploading the missing resource is enough to make the review pass.
            Assert.True((await author.getWorkshopCardPoolReviews(42, 3)).Single().Passed);

            var reader = await registeredUser("koakuma@example.com", "Koakuma");
            var found = Assert.Single(await reader.getWorkshopPageCardPool(0, 10, "library", "time"));
            Assert.Equal("Patchouli", found.AuthorName);
            Assert.Empty(await reader.getWorkshopPageCardPool(0, 10, "sword", "time"));
            // One flag per queried pool id, in the order given: 42 is uploaded, 43 is not.
            Assert.Equal(new[] { true, false }, await reader.areCardPoolsUploadedToWorkshop(42, 43));
            // The pool's uploaded bytes come back as resource type card, named by pool id and
            // version.
            Assert.Equal(new byte[] { 1, 2, 3 }, await reader.getWorkshopResource("card", "42_3"));
            Assert.Equal(new byte[] { 9 }, await reader.getWorkshopResource("pic", "book"));
            // Deleting a version that does not exist returns false; deleting the real version as a
            // user who is not its author throws.
            Assert.False(await reader.deleteWorkshopCardPool(42, 4));
            await Assert.ThrowsAsync<NetClientException>(() => reader.deleteWorkshopCardPool(42, 3));

            // Rating the opponent's custom cards after a homebrew match, then commenting.
            Assert.Equal(0, await reader.getMyCardRating(42, 7));
            // The string holds cardId:bool pairs, so card 7 is rated positive and card 8 negative.
            await reader.rateCardPoolCards(42, "7:True,8:False");
            Assert.Equal(1, await reader.getMyCardRating(42, 7));
            // Card 8's rating is changed to positive, so both cards count as positive: (2, 0).
            await reader.setCardRating(42, 8, true);
            var rating = await reader.getCardPoolRating(42);
            Assert.Equal((2, 0), (rating.Positive, rating.Negative));
            // a comment's rating is a vote on the pool
            await reader.postWorkshopCardPoolComment(42, "Great pool", false);
            rating = await reader.getCardPoolRating(42);
            Assert.Equal((2, 1), (rating.Positive, rating.Negative));
            await reader.postWorkshopCardComment(42, 7, "Strong card");
            var comment = Assert.Single(await author.getWorkshopCardPoolComments(42, 0, 10));
            Assert.Equal(("Koakuma", "Great pool", 1), (comment.UserName, comment.Comment, comment.Rating));
            Assert.Equal("Strong card", Assert.Single(await author.getWorkshopCardComments(42, 7, 0, 10)).Comment);
            // Only the author's delete succeeds; after it, the author's pool list is empty.
            Assert.True(await author.deleteWorkshopCardPool(42, 3));
            Assert.Empty(await reader.getWorkshopUserCardPool(author.UserInfo.UID, 0, 10, "time"));
        }

        [Fact]
        public async Task UpdateCheckSeesNewerVersionAndTextsAreServed()
        {
            var info = await _logic.ServerClient.GetLatestUpdateAsync();
            // The reported version is newer than the client's 1.0.0 but not newer than 1.3.0, so
            // it equals the configured latest version.
            Assert.True(SematicTagVersion.Parse("1.0.0") < SematicTagVersion.Parse(info.Version));
            Assert.False(SematicTagVersion.Parse("1.3.0") < SematicTagVersion.Parse(info.Version));
            Assert.Contains("privacy", await _logic.GetEULAAndPrivacyPolicy());
            Assert.Contains("workshop", await _logic.getWorkshopEULA());
            // The captcha call must return a non-empty image.
            Assert.NotEmpty(await _logic.getCaptchaImage());
        }

        [Fact]
        public void SponsorListUpdate()
        {
            using var sponsors = new GameServer(new ServerOptions
            {
                SponsorUserId = "u1",
                SponsorApiKey = "k1",
                Sponsors = Enumerable.Range(0, 150).Select(i => new Sponsor { Name = "S" + i, Amount = i == 120 ? "99.50" : "5.00", FirstPayTime = 1000 - i }).ToList(),
            });
            // Wait is used because this test is synchronous.
            sponsors.StartAsync().Wait();
            // Points the sponsor list's requests at this second server; finally clears the
            // variable again.
            Environment.SetEnvironmentVariable("SPONSOR_API_URL", sponsors.BaseUri + "/afdian");
            try
            {
                var list = ScriptableObject.CreateInstance<AiFaDianList>();
                list.UpdateInfo("u1", "k1");
                Assert.Equal(150, list.SponsorList.Length);
                // The highest amount comes first (S120); the equal amounts follow by earliest
                // first pay time: S149, then S148.
                Assert.Equal(new[] { "S120", "S149", "S148" }, list.SponsorList.Take(3));
                // A wrong key fails the signature check.
                Assert.ThrowsAny<Exception>(() => ScriptableObject.CreateInstance<AiFaDianList>().UpdateInfo("u1", "k2"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SPONSOR_API_URL", null);
            }
        }
    }
}
