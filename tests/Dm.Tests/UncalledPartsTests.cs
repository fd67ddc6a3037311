/*
 * Builds small scenes by hand, without GameFixture. The tests cover member join and login against
 * a local game server, user info and file helpers, the log file and session cookie, URL image
 * loading, level fades with sky and light blends, decorative animators, and small list, queue,
 * random and timing helpers. Each test starts with Engine.Reset and steps the engine itself.
 * StepUntil and Seconds turn waiting on a condition into a bounded loop of 1/45 s frames. The
 * console writer, data path, active scene and skybox are saved and restored in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

namespace Dm.Tests;

public class UncalledPartsTests
{
    /// <summary>
    /// A fresh folder per call, so tests never share prefs, data or image files.
    /// </summary>
    static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dm-uncalled-" + Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>
    /// Steps 1/45 s at a time until done holds or ten real seconds pass, then asserts done, so a
    /// stuck condition fails instead of hanging.
    /// </summary>
    static void StepUntil(Func<bool> done, float seconds = 10f)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < seconds)
            Engine.Step(1 / 45f);
        Assert.True(done());
    }

    /// <summary>
    /// Components added to an inactive object get no Awake until it is activated, so the test can
    /// fill their fields first.
    /// </summary>
    static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Measures game time, not wall time: with 1/45 s steps, 25 frames give about 0.56 s.
    /// </summary>
    static float Seconds(Func<bool> running)
    {
        float start = Time.time;
        StepUntil(() => !running());
        return Time.time - start;
    }

    [Fact]
    public void MemberJoinAndUserLoginReadTheServersAnswers()
    {
        Engine.Reset();
        // Prefs go to a new file so stored login data from other runs can't affect the answers.
        PlayerPrefs.path = Path.Combine(TempDir(), "prefs.json");
        var server = new GameServer.Server();
        server.Start(0);
        var log = new StringWriter();
        TextWriter stdout = Console.Out;
        // With m_Log on, the web components write to the console; capturing it lets Reply read the
        // result codes.
        Console.SetOut(log);
        try
        {
            var refs = Inactive("Refs").AddComponent<DmRefs>();
            DmActivityLogin act = refs.loginActivity = Inactive("Login").AddComponent<DmActivityLogin>();
            var go = new GameObject("PPP_WebProc");
            var web = go.AddComponent<WebProc>();
            var join = go.AddComponent<www_MemberJoin>();
            var login = go.AddComponent<www_UserLogin>();
            // Sets the private URL array to three empty entries before SetUrlServer points the web
            // calls at the local server's port.
            typeof(WebProc).GetField("URL_SERVER", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(web, new[] { "", "", "" });
            web.SetUrlServer("http://127.0.0.1:" + server.Port);
            // Marks the connection as up and turns on logging without a real connect step.
            web.m_Connected = web.m_Log = true;
            Engine.Step(1 / 45f);
            // Clears the log, resets the login state to kConnect, sends, waits for a line
            // containing "N: " and returns the digits after it; a log line "N: 1" gives "1".
            string Reply(Action send, string until = "N: ")
            {
                log.GetStringBuilder().Clear();
                act.SetLoginState(DmLoginState.kConnect);
                send();
                StepUntil(() => log.ToString().Contains(until));
                return Regex.Match(log.ToString(), "N: (\\d+)").Groups[1].Value;
            }
            var type = WebProc.E_URL_TYPE.MEMBER_JOIN;
            // Joining the same id twice answers 0 and then 1.
            Assert.Equal("0", Reply(() => web.SendMemberJoinMsg("plain", "pw", "Nick")));
            Assert.Equal("1", Reply(() => web.SendMemberJoinMsg("plain", "pw", "Nick")));
            // A repeat join with another password still answers 1 and moves the login screen to
            // kAutoLogin, as a fresh join answering 0 does. An empty join answers 2 and leaves
            // kConnect.
            Assert.Equal(("1", DmLoginState.kAutoLogin), (Reply(() => join.SendMsg(type, "plain", "other", 0, "Nick", "dev")), act.m_LoginState));
            Assert.Equal(("0", DmLoginState.kAutoLogin), (Reply(() => join.SendMsg(type, "fresh", "pw2", 0, "Fresh", "dev")), act.m_LoginState));
            Assert.Equal(("2", DmLoginState.kConnect), (Reply(() => join.SendMsg(type, "", "", 0, "", "dev")), act.m_LoginState));
            type = WebProc.E_URL_TYPE.USER_LOGIN;
            // Login with the joined password answers 0; a wrong password answers 4.
            Assert.Equal("0", Reply(() => login.SendMsg(type, "plain", "pw", "dev", 0)));
            Assert.Equal("4", Reply(() => login.SendMsg(type, "plain", "bad", "dev", 0)));
        }
        finally { Console.SetOut(stdout); server.Stop(); }
    }

    [Fact]
    public void UserInfoFilesLogAndSessionKeepWhatTheyAreGiven()
    {
        Engine.Reset();
        string dataPath = Application.dataPath;
        // Points the file helpers and user info into a temp folder; the finally block restores the
        // old path.
        Application.dataPath = Path.Combine(TempDir(), "Data");
        try
        {
            // The menuinfo folder is made before WriteInfo runs.
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "menuinfo"));
            UserInfo user = UserInfo.Instance;
            user.m_UserID = "guest7";
            user.m_UserPwd = "pw7";
            user.WriteInfo();
            // Reset clears both fields in memory, so ReadInfo has to bring them back from the
            // file.
            user.Reset();
            user.ReadInfo();
            Assert.Equal("guest7 pw7", user.m_UserID + " " + user.m_UserPwd);
            // After ClearInfo, reading overwrites even a value just set in memory with empty
            // strings.
            user.ClearInfo();
            user.m_UserID = "kept";
            user.ReadInfo();
            Assert.Equal("", user.m_UserID + user.m_UserPwd);

            Assert.True(FileManager.WriteStringToFile("a\nb", "notes.txt"));
            // The newline does not survive the round trip: "a\nb" reads back as "ab". This read
            // passes the full path and false; the later read passes only the file name.
            Assert.Equal("ab", FileManager.ReadStringFromFile(Path.Combine(Application.dataPath, "notes.txt"), false));
            // The StringBuilder overload replaces the file's text rather than adding to it.
            FileManager.WriteStringToFile(new StringBuilder("c"), "notes.txt");
            Assert.Equal("c", FileManager.ReadStringFromFile("notes.txt"));
            // Writing into a missing folder returns false, and a file never written is not found;
            // both results must be false.
            Assert.False(FileManager.WriteStringToFile("x", "nofolder/notes.txt") || FileManager.IsFile("none.txt"));

            GD.DLogF("first");
            GD.DLogF("second");
            // The log sits in Logs under the data path, named after today's date. Its first line
            // notes the file's creation, followed by one line per call.
            string[] lines = File.ReadAllLines(Path.Combine(Application.dataPath, "Logs", "Log" + DateTime.Today.ToString("yyyyMMdd") + ".log"));
            Assert.Matches("^\\[.* : Create Log File .*\\|\\[.*\\] : first\\|\\[.*\\] : second$", string.Join("|", lines));
        }
        finally { Application.dataPath = dataPath; }

        WWWSession session = WWWSession.Instance;
        session.SetSessionCookie("sid=1");
        // The cookie shows in three places: the set flag, the getter and the Cookie entry.
        Assert.Equal((true, "sid=1", "sid=1"), (session.IsSessionCookieSet, session.GetSessionCookie(), (string)session.SessionCookie["Cookie"]));
        session.ClearSessionCookie();
        Assert.False(session.IsSessionCookieSet);
    }

    [Fact]
    public void UrlImageLoadPutsThePictureIntoTheTargetsImage()
    {
        Engine.Reset();
        string png = Path.Combine(TempDir(), "pic.png");
        // Writes a small picture file, which the loader then reads through a file URL.
        File.WriteAllBytes(png, new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 3, 0, 0, 0, 2, 8, 6, 0, 0, 0 });
        var target = new GameObject("Avatar");
        target.AddComponent<GameObjectUrlImageLoad>().m_DownUrl = new Uri(png).AbsoluteUri;
        // The target gets an Image only once the picture has loaded, so waiting for it marks
        // completion.
        StepUntil(() => target.GetComponent<Image>() != null);
        Rect rect = target.GetComponent<Image>().sprite.rect;
        Assert.Equal((3f, 2f), (rect.width, rect.height));
        // The loader's own Image keeps no sprite; only the target receives the picture.
        Assert.Null(MyLoader.Instance.GetComponent<Image>().sprite);
    }

    [Fact]
    public void FadeLoadsTheLevelAndSkyAndLightBlendToTheirTargets()
    {
        Engine.Reset();
        Scene before = SceneManager.GetActiveScene();
        Material skybox = RenderSettings.skybox;
        try
        {
            var panel = new GameObject("Panel");
            panel.transform.SetParent(new GameObject("FadeOut").transform);
            Image fadeOut = panel.AddComponent<Image>();
            Image fadeIn = new GameObject("FadeIn").AddComponent<Image>();
            PanelAutoFade.LoadLevel("Sea", 0.5f, 0.5f, "FadeOut", "FadeIn");
            // This second call has no visible effect: the measured 0.55–0.7 s fits the first
            // call's 0.5 s fade out, and the scene loaded is Sea.
            PanelAutoFade.LoadLevel("Other", 0.1f, 0.1f, null, null);
            Assert.InRange(Seconds(() => PanelAutoFade.Fading), 0.55f, 0.7f);
            // When fading ends, the out panel is transparent and the in panel has barely begun,
            // then rises to full alpha.
            Assert.Equal(("Sea", 0f), (SceneManager.GetActiveScene().name, fadeOut.color.a));
            Assert.True(fadeIn.color.a < 0.1f);
            StepUntil(() => fadeIn.color.a == 1f);

            RenderSettings.skybox = new Material();
            // The sky type changes at once; _Blend then reaches 1 in about half a second.
            SkyBoxBlend.StartBlend(SkyBoxBlend.E_SKY.E_NIGHT, 2f);
            Assert.Equal(SkyBoxBlend.E_SKY.E_NIGHT, SkyBoxBlend.GetSkyType());
            Assert.InRange(Seconds(() => SkyBoxBlend.Blending), 0.45f, 0.6f);
            Assert.Equal(1f, RenderSettings.skybox.GetFloat("_Blend"));
            SkyBoxBlend.StartBlend(SkyBoxBlend.E_SKY.E_DAY, 2f);
            Assert.InRange(Seconds(() => SkyBoxBlend.Blending), 0.45f, 0.6f);
            Assert.Equal((SkyBoxBlend.E_SKY.E_DAY, 0f), (SkyBoxBlend.GetSkyType(), RenderSettings.skybox.GetFloat("_Blend")));
            // Turned back halfway, the blend fades from there at its own speed.
            SkyBoxBlend.StartBlend(SkyBoxBlend.E_SKY.E_NIGHT, 2f);
            StepUntil(() => RenderSettings.skybox.GetFloat("_Blend") >= 0.5f);
            SkyBoxBlend.StartBlend(SkyBoxBlend.E_SKY.E_DAY, 2f);
            // From 0.5 back to 0 takes roughly half the full blend, 0.2–0.35 s.
            Assert.InRange(Seconds(() => SkyBoxBlend.Blending), 0.2f, 0.35f);

            var sun = new GameObject("Directional Light");
            sun.transform.SetParent(new GameObject("Light").transform);
            sun.transform.parent.SetParent(new GameObject("Update").transform);
            Light light = sun.AddComponent<Light>();
            MainLightBlend.StartBlend(MainLightBlend.E_SKY.E_NIGHT, 1f);
            // The colour switches to the night tint before any step. Only intensity blends, ending
            // at 0.5 for night and 1 for day.
            Assert.Equal(0.38431373f, light.color.r);
            Assert.InRange(Seconds(() => MainLightBlend.Blending), 0.45f, 0.6f);
            Assert.Equal((MainLightBlend.E_SKY.E_NIGHT, 0.5f), (MainLightBlend.GetSkyType(), light.intensity));
            MainLightBlend.StartBlend(MainLightBlend.E_SKY.E_DAY, 1f);
            Assert.InRange(Seconds(() => MainLightBlend.Blending), 0.45f, 0.6f);
            Assert.Equal(1f, light.intensity);
            MainLightBlend.StartBlend(MainLightBlend.E_SKY.E_NIGHT, 1f);
            // Turned back once intensity is 0.75 or lower, day is reached again in about half the
            // full time.
            StepUntil(() => light.intensity <= 0.75f);
            MainLightBlend.StartBlend(MainLightBlend.E_SKY.E_DAY, 1f);
            Assert.InRange(Seconds(() => MainLightBlend.Blending), 0.2f, 0.35f);
            Assert.Equal(1f, light.intensity);
        }
        finally
        {
            SceneManager.SetActiveScene(before);
            RenderSettings.skybox = skybox;
        }
    }

    [Fact]
    public void PlacedComponentsAnimateTheirObjects()
    {
        Engine.Reset();
        // Both rotate at 90 degrees per second in opposite directions: after 0.5 s the left one
        // reads 45 and the right one -45, shown as 315.
        var left = new GameObject("Left").AddComponent<ObjectRotation>();
        var right = new GameObject("Right").AddComponent<ObjectRotation>();
        left.LeftOn = true;
        left._RotSpeed = right._RotSpeed = 90f;
        Image twinkle = new GameObject("Twinkle").AddComponent<Image>();
        Image limit = new GameObject("Limit").AddComponent<Image>();
        twinkle.color = limit.color = new Color(1f, 1f, 1f, 0.8f);
        // Both start at alpha 0.8 and read 0.5 after 0.5 s. Then the plain one goes to 0 while the
        // limited one stops at its 0.2 minimum, and after one more second both read 0.8.
        twinkle.gameObject.AddComponent<TwinkleAlpha>();
        limit.gameObject.AddComponent<TwinkleAlphaLimit>().m_MinAlpha = 0.2f;
        var fish = new GameObject("Fish");
        new GameObject("Events").AddComponent<JEventMgr>();
        // Schedules the fish to turn inactive after 0.7 s: it is active at 0.5 s and both inactive
        // and gone from the events list at 1 s.
        JEventMgr.ins_.AddActiveFlagEvent(fish, false, 0.7f);

        Engine.Step(0.5f);
        Assert.Equal((45f, 315f), (MathF.Round(left.transform.eulerAngles.z, 2), MathF.Round(right.transform.eulerAngles.z, 2)));
        Assert.Equal((0.5f, 0.5f, true), (twinkle.color.a, limit.color.a, fish.activeSelf));
        Engine.Step(0.5f);
        Assert.Equal((0f, 0.2f, false, 0), (twinkle.color.a, limit.color.a, fish.activeSelf, JEventMgr.ins_.events.Count));
        Engine.Step(1f);
        Assert.Equal((0.8f, 0.8f), (twinkle.color.a, limit.color.a));

        var drop = new GameObject("Waterdrop", typeof(Animator), typeof(BoxCollider), typeof(SpriteRenderer), typeof(DmWaterdrop));
        var bait = new GameObject("Bait", typeof(BoxCollider), typeof(Rigidbody));
        bait.GetComponent<Rigidbody>().useGravity = false;
        Animator anim = drop.GetComponent<Animator>();
        Collider collider = drop.GetComponent<Collider>();
        var sprite = drop.GetComponent<SpriteRenderer>();
        // One frame in, the drop has disabled its collider and set waterdrop_state to 1.
        Engine.Step(1 / 45f);
        Assert.Equal((false, 1), (collider.enabled, anim.GetInteger("waterdrop_state")));
        // With the bait moved away, the sprite hides and shows again; state is then 0, and the
        // collider turns back on after that.
        bait.transform.position = new Vector3(10f, 0f, 0f);
        StepUntil(() => !sprite.enabled);
        StepUntil(() => sprite.enabled);
        Assert.Equal((false, 0), (collider.enabled, anim.GetInteger("waterdrop_state")));
        StepUntil(() => collider.enabled);

        var barrels = new GameObject("Barrels").AddComponent<DmBarrels>();
        Animator other = new GameObject("B1").AddComponent<Animator>();
        barrels.barrels = new List<Animator> { anim, other };
        // StartSpin and StopSpin set doSpin on every animator in the list.
        barrels.StartSpin();
        Assert.True(anim.GetBool("doSpin") && other.GetBool("doSpin"));
        barrels.StopSpin();
        Assert.False(anim.GetBool("doSpin") || other.GetBool("doSpin"));
    }

    [Fact]
    public void HelpersKeepOrderCountTimeAndRanges()
    {
        Engine.Reset();
        var go = new GameObject("Helpers");
        var list = go.AddComponent<MyList<DmBarrels>>();
        var queue = go.AddComponent<MyQueue<DmBarrels>>();
        // Before its first frame the list reports -1; after one step both helpers report 0.
        Assert.Equal(-1, list.TotalCount());
        Engine.Step(1 / 45f);
        Assert.Equal((0, 0), (list.TotalCount(), queue.TotalCount()));
        DmBarrels a = go.AddComponent<DmBarrels>(), b = go.AddComponent<DmBarrels>();
        list.Add(a);
        list.Add(b);
        // Delete(0) moves b to index 0, and reading past the end gives null.
        list.Delete(0);
        Assert.Equal((b, null), (list.GetAt(0), list.GetAt(1)));
        list.Destroy();
        Assert.Equal(0, list.TotalCount());
        queue.push(a);
        queue.push(b);
        // The queue is first in, first out: Peek and pop both give the first item pushed, and
        // GetAt past the count gives null.
        Assert.Equal((b, null, a), (queue.GetAt(1), queue.GetAt(2), queue.Peek()));
        Assert.Equal((a, 1), (queue.pop(), queue.TotalCount()));

        var rnd = new System.Random(5);
        for (int i = 0; i < 200; i++)
        {
            // Range(0, 2) only gives 0 or 1, and the seeded long Range stays from 10 to 19. The
            // single-argument long Range is only checked to stay from 0 to 2.
            Assert.InRange(MyRandom.Range(0, 2), 0, 1);
            Assert.InRange(MyRandom.Range(10L, 20L, rnd), 10L, 19L);
            Assert.InRange(MyRandom.Range(2L), 0L, 2L);
            // Circle and Sphere stay within radius 2 up to a small tolerance; the circumference
            // versions land on radius 2 to three decimals.
            Assert.InRange(Math.Max(MyRandom.Circle(2f).magnitude, MyRandom.Sphere(2f).magnitude), 0f, 2.0001f);
            Assert.Equal(2f, MyRandom.CircleCircumference(2f).magnitude, 3);
            Assert.Equal(2f, MyRandom.SphereCircumference(2f).magnitude, 3);
        }
        // Next(5, 6) can only give 5.
        Assert.Equal(5, go.AddComponent<MyRandom>().Next(5, 6));
        // Spaces around the text don't stop the parse.
        Assert.Equal(new DateTime(2016, 3, 4, 5, 6, 7), MyUtil.PhpTimeToUnityTime(" 2016-03-04 05:06:07 "));
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, MyUtil.GetAndroidDeviceID());

        // Across seven 0.03 s frames, Update returns true on the 4th and 7th calls, at 0.12 s and
        // 0.21 s of game time.
        var skip = new UpdateSkipTime();
        string ticks = "";
        for (int i = 0; i < 7; i++)
        {
            Engine.Step(0.03f);
            ticks += skip.Update() ? "T" : "-";
        }
        Assert.Equal("---T--T", ticks);

        var scrollbar = go.AddComponent<InputAxisScrollbar>();
        scrollbar.axis = "Vertical";
        // A value of 0.75 sets the axis to 0.5, as value × 2 − 1 gives.
        scrollbar.HandleInput(0.75f);
        Assert.Equal(0.5f, CrossPlatformInputManager.GetAxis("Vertical"));
    }
}
