using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static Dm.Tests.TestWorld;

namespace Dm.Tests;

static class TestWorld
{
    public static GameObject Obj(string name, bool active = true, Transform parent = null)
    {
        var go = new GameObject(name);
        // Passing false to SetParent keeps the new object's local position, rotation and scale
        // rather than its world placement. Deactivation comes after parenting.
        if (parent != null) go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Add<T>(string name, bool active = true, Transform parent = null) where T : Component
    {
        return Obj(name, active, parent).AddComponent<T>();
    }

    /// <summary>
    /// Whole steps of dt run until game time reaches the target, so a run can overshoot by up to
    /// one step. At 1/45 s, 1 s takes 45 steps, and the 1e-4 slack stops a float sum just under 1
    /// from adding a 46th. A run of 1.5 s takes 68 steps, which ends near 1.511 s.
    /// </summary>
    public static void Run(float seconds, float dt = 1 / 45f)
    {
        float end = Time.time + seconds;
        while (Time.time < end - 1e-4f) Engine.Step(dt);
    }

    /// <summary>
    /// Sleeping 2 ms per frame lets replies on other threads arrive in real time. After 10 s of
    /// real time the loop gives up and returns the last check, which the caller asserts.
    /// </summary>
    public static bool Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 10) { Engine.Step(1 / 45f); Thread.Sleep(2); }
        return done();
    }

    /// <summary>
    /// Binding port 0 lets the OS choose a free port. The listener is stopped before returning, so
    /// nothing listens there afterwards, and a connection to that port is refused.
    /// </summary>
    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    // A loopback server at url answering every request with answer(request url, body).
    public static HttpListener Serve(out string url, Func<Uri, string, string> answer)
    {
        var listener = new HttpListener();
        url = "http://127.0.0.1:" + FreePort();
        listener.Prefixes.Add(url + "/");
        listener.Start();
        // The loop runs on a pool thread and ends when GetContextAsync throws, as it does once the
        // caller disposes the listener.
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = await listener.GetContextAsync(); } catch { return; }
                // The request body is read to the end and answer's string is written back as
                // UTF-8. answer runs on the pool thread, so values it sets reach the test only
                // through polling.
                c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer(c.Request.Url, new StreamReader(c.Request.InputStream).ReadToEnd())));
                c.Response.Close();
            }
        });
        return listener;
    }

    public static void EmptyPrefs()
    {
        // File.Delete does nothing if the file is absent, so prefs start empty either way.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "dm-engine-plugin-tests-prefs.json");
        File.Delete(PlayerPrefs.path);
    }
}

public class EngineTests
{
    /// <summary>
    /// The counters record how often the activity manager enables and disables each window.
    /// </summary>
    class Window : JActivity
    {
        public int shown, hidden;
        void OnEnable() { shown++; }
        void OnDisable() { hidden++; }
    }

    [Fact]
    public void ActivityStackShowsAndHidesItsWindowsAndEscapePopsTheTop()
    {
        Engine.Reset();
        Add<GD>("GD");
        var mgr = Add<JActivityMgr>("Activities");
        mgr.popupBase = Obj("PopupBase", false, mgr.transform);
        Window lobby = Add<Window>("Lobby", false), store = Add<Window>("Store", false), settings = Add<Window>("Settings", false);
        settings.isPopup = true;
        Engine.Step(0.2f);

        mgr.PushActivity(lobby, JActivityDirection.kCenter);
        mgr.PushActivity(store, JActivityDirection.kRight);
        // Pushing store hides lobby once. Lobby's own first push counts as shown 1.
        Assert.Equal((1, 1, 1), (lobby.shown, lobby.hidden, store.shown));
        mgr.PushActivity(settings, JActivityDirection.kCenter);
        // A popup leaves the window beneath it active but no longer current, and turns popupBase
        // on behind itself.
        Assert.True(mgr.popupBase.activeSelf && store.gameObject.activeSelf && !store.isCurrentActive && settings.shown == 1);

        Engine.PressKey(KeyCode.Escape);
        // The key takes effect on the next frame. Escape closes only the top popup, so store is
        // never hidden.
        Engine.Step(0.2f);
        Assert.Equal((1, 0), (settings.hidden, store.hidden));
        Assert.True(store.isCurrentActive && !mgr.popupBase.activeSelf && mgr.GetCurrentActivity() == store);

        // Popping store enables lobby again, raising its shown count to 2.
        mgr.PopActivity();
        Assert.Equal((2, 1), (lobby.shown, store.hidden));
        Assert.Same(lobby, mgr.GetCurrentActivity());
    }

    [Fact]
    public void SymptomEffectComesAfterItsDelayGoesWithItsAudioAndStopsItsSequenceWhenHidden()
    {
        Engine.Reset();
        Add<JEventMgr>("Events");
        var module = Add<DmGameModule>("Module0", false);
        module.testBg = Add<SpriteRenderer>("Bg");
        module.testBg2 = Add<SpriteRenderer>("Bg2");
        module.slotGame = Add<DmSlotGame>("Slot", false);
        module.slotGame.reelBacks = new List<SpriteRenderer>();

        var bubbles = Add<DmSymptomBubbles>("Bubbles", false);
        bubbles.gameModule = module;
        // Bubbles are due at 2 s and crabs at 1 s after ExecuteSymptom.
        bubbles.effectDelay = 2;
        bubbles.lifeTime = 0;
        bubbles.symptomAudio = bubbles.gameObject.AddComponent<AudioSource>();
        // The clip lasts 3 s: 3 × 44100 samples at 44100 Hz, mono.
        bubbles.symptomAudio.clip = AudioClip.Create("bubbles", 3 * 44100, 1, 44100, false);

        var crabs = Add<DmSymptomCrab>("Crabs", false);
        crabs.gameModule = module;
        crabs.effectDelay = 1;
        crabs.lifeTime = 0;
        crabs.crab1 = Obj("Crab1", false, crabs.transform);
        crabs.smallCrab1 = Obj("SmallCrab1", false, crabs.transform);

        bubbles.ExecuteSymptom();
        crabs.ExecuteSymptom();
        // At 1.5 s only the crabs' 1 s delay has passed.
        Run(1.5f);
        Assert.True(crabs.crab1.activeInHierarchy);
        Assert.False(bubbles.gameObject.activeSelf);
        // Hiding crabs here is what the final check at 16 s relies on: its sequence must not go on
        // to show smallCrab1.
        crabs.gameObject.SetActive(false);

        Run(1f);
        Assert.True(bubbles.gameObject.activeSelf && bubbles.symptomAudio.isPlaying);
        // This reaches 6 s in total, past the end of the 3 s clip that started at about 2 s.
        Run(3.5f);
        Assert.False(bubbles.gameObject.activeSelf);

        Run(10f);
        Assert.False(crabs.smallCrab1.activeSelf);
    }

    [Fact]
    public void CaughtFishInfoIsACopyShowingTheNumberOnItsOwnDigitsAndGoesAway()
    {
        Engine.Reset();
        // The prefab sits under an inactive parent, so the template itself never runs.
        var prefabs = Obj("Prefabs", false);
        var prefab = Add<DmFishingBonus>("GiftInfo", true, prefabs.transform);
        prefab.offset = Obj("Offset", true, prefab.transform).transform;
        prefab.numberSprites = Enumerable.Range(0, 3).Select(i => Add<SpriteRenderer>("Digit" + i, true, prefab.offset)).ToArray();
        prefab.numberSources = Enumerable.Range(0, 10).Select(i => Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero)).ToArray();

        var game = Add<DmFishingGame2>("Fishing", false);
        game.fishContainer = Obj("Fishes").transform;
        game.fishInfoPrefabs = new List<GameObject> { prefab.gameObject };
        game.ShowFishInfo(new Vector3(1, 2, 0), DmFishType.kNormal, 250);

        // The copy is the first child of fishContainer, not the prefab.
        var info = game.fishContainer.GetChild(0).GetComponent<DmFishingBonus>();
        // The offset being parented to the copy shows that it is the copy's own offset.
        Assert.Same(info.transform, info.offset.parent);
        Assert.True(info.offset.position == new Vector3(0.6f, 2, 0));
        Assert.All(info.numberSprites, s => Assert.True(s.transform.IsChildOf(info.transform) && s.gameObject.activeSelf));
        // 250 maps to sprite indices 0, 5, 2, so numberSprites[0] holds the ones digit and [2] the
        // hundreds.
        Assert.Equal(new[] { 0, 5, 2 }, info.numberSprites.Select(s => Array.IndexOf(prefab.numberSources, s.sprite)));

        Run(1.3f);
        // Comparing with == lets a destroyed component count as null, as UnityEngine.Object
        // equality does. Assert.Null would not see that.
        Assert.True(info == null);
        Assert.True(prefab != null);
    }

    [Fact]
    public void BaitFromItsPoolFallsOntoTheSeaBottomAndGoesBackToThePool()
    {
        Engine.Reset();
        JTools.CreatePool("Fishing0");
        var prefab = Obj("Bait", true, Obj("Prefabs", false).transform);
        // The prefab lives under an inactive parent, and the pool spawns copies of it.
        prefab.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<DmBait>();
        var bottom = Obj("SeaBottom");
        bottom.transform.position = new Vector3(0, -3, 0);
        var floor = bottom.AddComponent<BoxCollider>();
        floor.size = new Vector3(20, 1, 1);
        // The trigger floor sits at y = -3 and is 20 units wide, below the drop point.
        floor.isTrigger = true;
        bottom.AddComponent<DmSeaBottom>();

        var bait = JTools.Spawn("Fishing0", prefab.transform).GetComponent<DmBait>();
        bait.Prepare(0, Obj("Launcher").transform, new Vector3(0, 2, 0));
        // The downward push speeds the fall so the bait reaches the floor inside the second run.
        bait.GetComponent<Rigidbody>().AddForce(new Vector3(0, -2.8f, 0));
        Run(0.5f);
        Assert.True(bait.gameObject.activeSelf);
        Run(1f);
        Assert.False(bait.gameObject.activeSelf);
    }

    [Fact]
    public void WwwPostReachesALoopbackServerAndARefusedPortShowsTheNetworkPopup()
    {
        Engine.Reset();
        string received = null;
        // The server records path and body as "path?body" on its own thread, and the test reads
        // that value after polling.
        using var server = Serve(out string url, (uri, body) => { received = uri.AbsolutePath + "?" + body; return "{\"nResult\":\"0\"}"; });
        var error = Add<ErrorControl>("Errors");
        error.m_NetworkNotConnected = Obj("NetworkNotConnected", false).transform;
        var refs = Add<DmRefs>("Refs", false);
        refs.inGameActivity = Add<DmActivityInGame>("InGame", false);
        refs.inGameActivity.quitMachinePopup = Add<DmPopupQuitMachine>("QuitMachine", false);
        Add<JActivityMgr>("Activities");
        // ErrorControl asks the game manager whether a machine is open; none is, as the scene starts.
        var gameMgr = Add<DmGameMgr>("GameMgr", false);
        typeof(DmGameMgr).GetField("currentModuleIndex", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(gameMgr, -1);
        var web = Add<WebProc>("PPP_WebProc");

        var replies = new Dictionary<int, WWW>();
        // Each id gets its handler before its post, and replies are keyed by id.
        WWWHelper.Instance.AddRequest(4, (id, www) => replies[id] = www);
        WWWHelper.Instance.post(4, url + "/dm2016/php/mp_UserLogin.php",
            new Dictionary<string, string> { { "p_szID", "guest 1" }, { "p_nAccountType", "0" } });
        WWWHelper.Instance.AddRequest(5, (id, www) => replies[id] = www);
        // No listener holds this fresh port, so the connection is refused.
        WWWHelper.Instance.post(5, "http://127.0.0.1:" + FreePort() + "/dm2016/php/mp_UserLogout.php", null);
        Assert.True(Until(() => replies.Count == 2));

        // The form body is URL-encoded in insertion order, so the space in "guest 1" becomes '+'.
        Assert.Equal("/dm2016/php/mp_UserLogin.php?p_szID=guest+1&p_nAccountType=0", received);
        Assert.Equal("{\"nResult\":\"0\"}", replies[4].text);
        Assert.Contains("Failed to connect", replies[5].error);
        // The failed reply is rejected, and this call is what the active network popup is checked
        // after.
        Assert.False(web.CheckRecvData(5, replies[5]));
        Assert.True(error.IsActive);
    }

    [Fact]
    public void SoundSettingAndServerAddressSurviveARestart()
    {
        Engine.Reset();
        EmptyPrefs();
        PlayerPrefs.SetString("bundleUrl", "http://127.0.0.1:8765");
        // Only prefs written before the reset can reach the next scene.
        Add<DmUserInfo>("User").SoundEnabled = 0;

        Engine.Reset();
        PlayerPrefs.path = PlayerPrefs.path; // read from the file again, as a new process does
        var music = Add<AudioSource>("Music");
        var user = Add<DmUserInfo>("User");
        var web = Add<WebProc>("PPP_WebProc");
        // Loading prefs and one frame are enough for the stored sound setting to mute the new
        // music source.
        user.LoadPrefs();
        Engine.Step(0.02f);
        Assert.Equal(0, user.SoundEnabled);
        Assert.True(music.mute);
        // The DM2016 URL is built from the stored bundleUrl plus the script path.
        Assert.Equal("http://127.0.0.1:8765/dm2016/php/mp_DM2016.php", web.GetUrl(WebProc.E_URL_TYPE.DM2016));
    }
}
