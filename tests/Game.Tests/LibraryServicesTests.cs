/*
 * Tests the platform services that TestHost.Service hands out: notifications, HTTP, Twitter,
 * Kochava, HockeyApp, Localytics, error reporting, the score, person and photo caches, and the
 * Google Game and Facebook social providers, plus lifecycle events sent from the native side.
 * Calls that reach the native library are checked through the text lines that TestHost.Events
 * returns. Each such test first calls stub_events_clear, so only its own lines are left. The HTTP
 * tests run a real HttpListener on a free loopback port, and the tests that need a signed-in
 * player go through SignedInGoogleGame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.ErrorReporting;
using Dalrovik.Platform.Facebook;
using Dalrovik.Platform.GameCenter;
using Dalrovik.Platform.GoogleGame;
using Dalrovik.Platform.HockeyApp;
using Dalrovik.Platform.Http;
using Dalrovik.Platform.Kochava;
using Dalrovik.Platform.Localytics;
using Dalrovik.Platform.Notification;
using Dalrovik.Platform.Social;
using Dalrovik.Platform.Twitter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static TestHost;

public class LibraryServicesTests
{
    /// <summary>
    /// Functions exported by the native "game" library. They let a test raise a deep link or a
    /// pause from the native side, and clear the event lines recorded there.
    /// </summary>
    [DllImport("game")] private static extern void stub_core_send_deep_link(string json);
    [DllImport("game")] private static extern void stub_core_send_pause(int pause);
    [DllImport("game")] private static extern void stub_events_clear();

    /// <summary>
    /// Returns the Google Game service after a login that must report no error. The score, person,
    /// photo and error-report tests use it so that a signed-in player with a PersonId exists.
    /// </summary>
    private static IGoogleGameService SignedInGoogleGame()
    {
        var googleGame = Service<IGoogleGameService>();
        Assert.Null(googleGame.Login(true).Error);
        return googleGame;
    }

    [Fact]
    public void LocalNotificationsAreScheduledListedAndCancelled()
    {
        var notifications = Service<INotificationService>();
        Assert.Null(notifications.RegisterForNotifications(NotificationRegistrationType.Local).Error);
        Assert.True(notifications.UserAllowsLocalNotifications());
        var description = new LocalNotificationDescription { Action = "play", Message = "Your paper is waiting", BadgeCount = 1, Category = "reminder" };
        description.Parameters["level"] = "3";

        // ScheduleLocalNotificationIn returns null on success. The one scheduled entry then
        // carries the description's Message and its Parameters.
        Assert.Null(notifications.ScheduleLocalNotificationIn(TimeSpan.FromHours(2), description));
        Notification scheduled = notifications.GetScheduledLocalNotifications().Single();
        Assert.Equal("Your paper is waiting", scheduled.Message);
        Assert.Equal("3", scheduled.Parameters["level"]);
        notifications.CancelScheduledLocalNotification(scheduled);

        // After the cancel nothing stays scheduled, and because no notification launched the app,
        // GetLaunchNotification is null.
        Assert.Empty(notifications.GetScheduledLocalNotifications());
        Assert.Null(notifications.GetLaunchNotification());
    }

    [Fact]
    public void WithoutPushTheRemoteRegistrationFailsAndThereIsNoToken()
    {
        var notifications = Service<INotificationService>();

        // Asking for remote notifications where push isn't available fails with
        // RemoteNotificationsUnavailable, and no push token is handed out.
        Assert.Equal(NotificationResponseCode.RemoteNotificationsUnavailable, notifications.RegisterForNotifications(NotificationRegistrationType.LocalAndRemote).Error.Code);
        Assert.Null(notifications.GetPushToken());
    }

    /// <summary>
    /// Binding to port 0 lets the OS pick a free port, which is read back from LocalEndpoint. The
    /// listener is stopped at once, so the port is free again for an HttpListener, or left closed
    /// for the closed-port test.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Answers each request with 201, "METHOD path?query body", and X-Player echoed as a header.
    /// </summary>
    private static HttpListener StartServer(string url)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        // The worker task serves requests one at a time until Stop makes GetContext throw; the
        // catch then ends the task.
        Task.Run(() =>
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                // A GET of /echo?level=3 with an empty body gets the reply "GET /echo?level=3 ",
                // with a trailing space where the body would go.
                byte[] reply = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + body);
                context.Response.StatusCode = 201;
                context.Response.Headers["X-Player"] = context.Request.Headers["X-Player"];
                // The length is set before writing, so the response is sent with a Content-Length
                // and not in chunks.
                context.Response.ContentLength64 = reply.Length;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        });
        return listener;
    }

    [Fact]
    public void HttpRequestsReachALoopbackServerAndReadBackStatusBodyAndHeaders()
    {
        // HttpListener prefixes must end in '/', hence the trailing slash; the request URLs below
        // add their path after it.
        string url = "http://127.0.0.1:" + FreePort() + "/";
        HttpListener server = StartServer(url);
        var http = Service<IHttpService>();

        HttpResponse got;
        // SynchronousGet fills got through the out parameter and returns null when there is no
        // error. The second dictionary becomes the query string, as the echoed path "?level=3"
        // shows.
        Assert.Null(http.SynchronousGet(out got, url + "echo", new Dictionary<string, string> { { "X-Player", "ann" } }, new Dictionary<string, string> { { "level", "3" } }));
        ServiceResponse<HttpResponseCode, HttpResponse> posted = http.PostWithBody(url + "echo", "text/plain", Encoding.UTF8.GetBytes("score=12"), null);
        // The server is stopped before the asserts, so a failing assert can't leave the listener
        // and its task running.
        server.Stop();

        Assert.Equal(201, got.StatusCode);
        Assert.Equal("GET /echo?level=3 ", Encoding.UTF8.GetString(got.Data));
        // Response headers come back as a list of values for each name.
        Assert.Equal(new List<string> { "ann" }, got.Headers["X-Player"]);
        Assert.Null(posted.Error);
        Assert.Equal("POST /echo score=12", Encoding.UTF8.GetString(posted.Value.Data));
    }

    [Fact]
    public void AnHttpRequestToAClosedPortFailsWithCannotConnect()
    {
        HttpResponse got;
        // FreePort released its port, so nothing is listening there and the connection is refused.
        PlatformError<HttpResponseCode> error = Service<IHttpService>().SynchronousGet(out got, "http://127.0.0.1:" + FreePort() + "/", null, null);

        Assert.Equal(HttpResponseCode.CannotConnectToHost, error.Code);
        // On a failed request the out response stays null, and only the error carries the result.
        Assert.Null(got);
    }

    [Fact]
    public void ATweetIsHandedToTheNativeLayer()
    {
        var twitter = Service<ITwitterService>();
        stub_events_clear();

        Assert.True(twitter.CanTweet());
        var tweeted = twitter.Tweet(new TweetParamsImageData { m_message = "I scored 12", m_url = "http://example.com", m_imageData = new byte[] { 1, 2, 3 } });

        Assert.Null(tweeted.Error);
        // The native layer records one line with the message, the URL and the image size, so the
        // three-byte image shows as "image=3 bytes".
        Assert.Equal("[twitter] tweet I scored 12 url=http://example.com image=3 bytes", Events().Single());
    }

    [Fact]
    public void KochavaEventsAreHandedToTheNativeLayer()
    {
        var kochava = Service<IKochavaService>();
        stub_events_clear();

        kochava.SendEvent("level_complete", "3");
        kochava.SendRevenueEvent(1.5f);
        kochava.IdentityLinkEvent(new Dictionary<string, string> { { "user", "ann" } });

        // Each call records one line, in call order. The revenue 1.5f prints as 1.5, and identity
        // entries print as key=value.
        Assert.Equal(new[] { "[kochava] level_complete 3", "[kochava] revenue 1.5", "[kochava] identity_link user=ann" }, Events());
        Assert.False(string.IsNullOrEmpty(kochava.GetKochavaDeviceId()));
    }

    [Fact]
    public void HockeyAppCrashesAreHandedToTheNativeLayer()
    {
        var hockeyApp = Service<IHockeyAppService>();
        stub_events_clear();

        hockeyApp.ForcePlatformCrash();
        hockeyApp.ForceNativeCrash();

        // Both forced crashes are recorded in call order, and the test process keeps running after
        // them.
        Assert.Equal(new[] { "[crash] force_platform_crash", "[crash] force_native_crash" }, Events());
    }

    [Fact]
    public void ALocalyticsRevenueEventIsHandedToTheNativeLayer()
    {
        var attributes = new ParameterSet();
        attributes.Add("item", "coins");
        stub_events_clear();

        Service<ILocalyticsService>().SendRevenueEvent(attributes, 4.5f);

        // The amount is printed before the attributes, and each attribute as key=value.
        Assert.Equal("[localytics] revenue 4.5 item=coins", Events().Single());
    }

    /// <summary>
    /// Data provider registered under "game". GetData's fields appear in the report at
    /// product_data.game, and GetDataToCompress's fields appear at product_data.game.compressed.
    /// </summary>
    private class LevelData : IErrorReportingDataProvider
    {
        public string DataIdentifier { get { return "game"; } }
        public Dictionary<string, object> GetData(Exception exception, ErrorLevel errorLevel) { return new Dictionary<string, object> { { "level", 3 } }; }
        public Dictionary<string, object> GetDataToCompress(Exception exception, ErrorLevel errorLevel) { return new Dictionary<string, object> { { "log", "threw a ball" } }; }
    }

    [Fact]
    public void AnExceptionReportIsSentThroughTheErrorReportingService()
    {
        Service<IErrorReportingService>().RegisterDataProvider(new LevelData());
        // Signing in to Google Game is what puts "gg" into the report's
        // client.active_social_services.
        SignedInGoogleGame();
        ExceptionReport report;
        // Throwing and catching gives the exception a stack trace, which the report turns into a
        // non-empty exception_frames.
        try { throw new InvalidOperationException("no ball"); }
        catch (Exception e) { report = new ExceptionReport(e, ErrorLevel.Critical); }
        stub_events_clear();

        report.Send();

        string sent = Events().Single();
        // The recorded line has text before the JSON body, so parsing starts at the first '{'. The
        // uuid from the body must also appear elsewhere in the line as "uuid=" followed by its
        // value.
        JObject json = JObject.Parse(sent.Substring(sent.IndexOf('{')));
        Assert.Equal("System.InvalidOperationException", (string)json["exception_type"]);
        Assert.Equal("no ball", (string)json["exception_message"]);
        Assert.NotEmpty(json["exception_frames"]);
        Assert.Equal("gg", (string)json["client"]["active_social_services"][0]);
        Assert.False(string.IsNullOrEmpty((string)json["client"]["os_name"]));
        Assert.Equal(3, (int)json["product_data"]["game"]["level"]);
        Assert.NotEmpty((string)json["product_data"]["game"]["compressed"]["log"]);
        Assert.Contains("uuid=" + (string)json["uuid"], sent);
    }

    [Fact]
    public void ThePostedScoreIsFoundInTheScoreCacheAfterARefresh()
    {
        IGoogleGameService googleGame = SignedInGoogleGame();
        // The posted score reaches the score cache only after RefreshScoresForProvider has fetched
        // it.
        Assert.Null(googleGame.PostScore(1200, "cache_board").Error);
        var scores = Service<IScoreCacheService>();

        Assert.Null(scores.RefreshScoresForProvider("google_game", "cache_board").Error);

        FriendScore mine = scores.GetScores("google_game", "cache_board").Single();
        Assert.Equal(1200, mine.Score);
        Assert.Equal(googleGame.GetMe().PersonId, mine.PersonId);
        // An unknown provider id gives a ProviderDoesNotExist error rather than an empty result.
        Assert.Equal(ScoreCacheResponseCode.ProviderDoesNotExist, scores.RefreshScoresForProvider("nowhere", "cache_board").Error.Code);
    }

    [Fact]
    public void BothSignedInPlayersAreCachedSortedByTheOptionAndCountedPerProvider()
    {
        IGoogleGameService googleGame = SignedInGoogleGame();
        var facebook = Service<IFacebookService>();
        Assert.Null(facebook.Login(true).Error);
        var persons = Service<ISocialPersonCacheService>();
        persons.ActivateProvider("google_game");
        persons.ActivateProvider("facebook");
        string me = googleGame.GetMe().PersonId;

        // Refresh runs while both providers are logged in. The Facebook logout afterwards leaves
        // the cached Facebook person in place, as the counts below show.
        Assert.Null(persons.Refresh().Error);
        facebook.Logout();

        // The two sort options give the same two cached persons in opposite orders.
        Assert.Equal(new[] { "facebook", "google_game" }, persons.QueryAll(SocialPersonCacheQuerySortOptions.Ascending).Select(p => p.ProviderId));
        Assert.Equal(new[] { "google_game", "facebook" }, persons.QueryOwners(SocialPersonCacheQuerySortOptions.Descending).Select(p => p.ProviderId));
        Assert.IsType<Dalrovik.Platform.GoogleGame.Person>(persons.QueryByIdAndProvider(me, "google_game", SocialPersonCacheQuerySortOptions.None).Single());
        // The cached persons written with the binder's settings read back as their own types.
        string written = JsonConvert.SerializeObject(persons.QueryAll(SocialPersonCacheQuerySortOptions.Ascending), SerializedTypeBinder.MakeJsonSerializerSettings());
        // Each person reads back as its own class through the base Social.Person list type: the
        // Facebook one as PersonExtended and the Google Game one as GoogleGame.Person.
        Assert.Equal(new[] { typeof(PersonExtended), typeof(Dalrovik.Platform.GoogleGame.Person) },
            JsonConvert.DeserializeObject<List<Dalrovik.Platform.Social.Person>>(written, SerializedTypeBinder.MakeJsonSerializerSettings()).Select(p => p.GetType()));
        // Counts are kept per owner: the signed-in Google Game id owns one Facebook person and two
        // persons in all.
        Assert.Equal(1, persons.GetNumberCachedPersonsForOwnerAndProvider(me, "facebook"));
        Assert.Equal(2, persons.GetNumberCachedPersonsForOwner(me));
        // ClearAllOwnerCaches drops the provider's persons under every owner; Clear then empties
        // the whole cache.
        persons.ClearAllOwnerCaches("facebook");
        Assert.Equal(0, persons.GetNumberCachedPersonsForProvider("facebook"));
        persons.Clear();
        Assert.Equal(0, persons.GetNumberCachedPersons());
    }

    [Fact]
    public void ThePlayersPhotoIsFoundInThePhotoCacheAfterARefresh()
    {
        IGoogleGameService googleGame = SignedInGoogleGame();
        var photos = Service<IPhotoCacheService>();
        string me = googleGame.GetMe().PersonId;

        Assert.Null(photos.RefreshPhotosForProvider("google_game").Error);

        // A cached photo comes back in Value. Once the provider's cache is cleared Value is null,
        // while an unknown provider returns an InvalidProvider error instead.
        Photo photo = photos.GetPhoto(me, PhotoSize.Small, "google_game").Value;
        Assert.Equal(me, photo.PersonId);
        Assert.NotEmpty(photo.Data);
        photos.ClearCache("google_game");
        Assert.Null(photos.GetPhoto(me, PhotoSize.Small, "google_game").Value);
        Assert.Equal(PhotoCacheResponseCode.InvalidProvider, photos.GetPhoto(me, PhotoSize.Small, "nowhere").Error.Code);
    }

    [Fact]
    public void TheGoogleGameProviderFollowsLoginAndLogout()
    {
        var googleGame = Service<IGoogleGameService>();
        ISocialServiceProvider provider = googleGame.GetSocialServiceProvider();
        // Logging out before subscribing means the next login raises Authenticated as a fresh
        // state change.
        googleGame.Logout();
        var states = new List<SocialServiceState>();
        provider.AuthenticationStateChanged += (sender, state) => states.Add(state);

        googleGame.Login(false);

        Assert.True(provider.IsAuthenticated);
        Assert.Equal("gg", provider.AssociatedServiceIdShort);
        Assert.Equal(googleGame.GetMe().PersonId, provider.UserId);
        Assert.False(string.IsNullOrEmpty(provider.UserAlias));
        googleGame.Logout();
        Assert.False(provider.IsAuthenticated);
        Assert.Null(provider.UserId);
        // Each login and each logout raises exactly one state change.
        Assert.Equal(new[] { SocialServiceState.Authenticated, SocialServiceState.NotAuthenticated }, states);
    }

    [Fact]
    public void FacebookIsSignedOutUntilLoginThenKeepsTheScoreAndTheProviderFollows()
    {
        var facebook = Service<IFacebookService>();
        ISocialServiceProvider provider = facebook.GetSocialServiceProvider();
        var states = new List<SocialServiceState>();
        provider.AuthenticationStateChanged += (sender, state) => states.Add(state);
        string token;
        // Before any login there is no access token, and posting a score fails with
        // NotAuthenticated.
        Assert.False(provider.IsAuthenticated);
        Assert.False(facebook.GetAccessToken(out token));
        Assert.Equal(FacebookResponseCode.NotAuthenticated, facebook.PostScore(10).Error.Code);

        Assert.Null(facebook.Login(false).Error);
        Assert.Null(facebook.PostScore(420).Error);

        // Only the login raised a state change; posting the score raised none.
        Assert.Equal(new[] { SocialServiceState.Authenticated }, states);
        Assert.True(provider.IsAuthenticated);
        Assert.Equal("fb", provider.AssociatedServiceIdShort);
        Assert.Equal(facebook.GetMe().PersonId, provider.UserId);
        Assert.True(facebook.GetAccessToken(out token));
        // GetScore reads back the score posted after the login.
        Assert.Equal(420, facebook.GetScore().Value);
        facebook.Logout();
        Assert.False(facebook.IsLoggedIn());
    }

    [Fact]
    public void ADeepLinkAndAPauseFromTheNativeSideReachTheSubscribedHandlers()
    {
        var received = new List<DeepLinkData>();
        var paused = new List<bool>();
        Action<DeepLinkData> onDeepLink = received.Add;
        Action<bool> onPause = paused.Add;
        ApplicationLifeCycleListener.Instance.DeepLinkDataHandler += onDeepLink;
        ApplicationLifeCycleListener.Instance.ApplicationPauseHandler += onPause;

        // The native stubs deliver to the handlers right away, so the handlers can be removed
        // before the asserts and the shared Instance keeps none of them.
        stub_core_send_deep_link("{\"url\":\"game://level/3\"}");
        stub_core_send_pause(1);
        stub_core_send_pause(0);
        ApplicationLifeCycleListener.Instance.DeepLinkDataHandler -= onDeepLink;
        ApplicationLifeCycleListener.Instance.ApplicationPauseHandler -= onPause;

        Assert.NotNull(received.Single());
        // The pause values 1 and 0 arrive as true and false, in call order.
        Assert.Equal(new[] { true, false }, paused);
    }
}
