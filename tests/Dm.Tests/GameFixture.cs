using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Play;
using UnityEngine;

namespace Dm.Tests
{
    // The game as play runs it, for one test: the server stand-in in this process on a free port,
    // a fresh prefs file, the scene built anew, and frames stepped at Dt, paced to at most Speed
    // times real time (replies arrive in real time).
    public sealed class GameFixture : IDisposable
    {
        public const float Dt = 1f / 45f;
        public readonly GameServer.Server Server = new GameServer.Server();
        public readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "dm-prefs-" + Guid.NewGuid().ToString("N") + ".json");
        public float Speed = 3f;
        const float MaxGamePace = 8f;
        readonly Stopwatch clock = new Stopwatch();

        public GameFixture(bool autoLogin = true)
        {
            // The test's own thread runs the game loop on a pool thread; replies must not wait for the pool to grow.
            ThreadPool.SetMinThreads(32, 32);
            Server.Start(0);
            // The first reply of a cold server is slow; this one is not the game's.
            using (var http = new System.Net.Http.HttpClient()) http.GetStringAsync("http://127.0.0.1:" + Server.Port + "/dm2016/php/mp_Ping.php").Wait();
            PlayerPrefs.path = PrefsPath;
            Engine.Reset();
            Play.Scene.Build("http://127.0.0.1:" + Server.Port);
            DmRefs.ins_.loginActivity.m_AutoLoginFlag = autoLogin;
            clock.Start();
        }

        // Another client's request straight to the server; the decoded reply.
        public string Post(string name, params string[] fields)
        {
            var form = new System.Collections.Generic.Dictionary<string, string>();
            for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = WGD.MBEMD5(fields[i + 1]);
            using var http = new System.Net.Http.HttpClient();
            var reply = http.PostAsync("http://127.0.0.1:" + Server.Port + "/dm2016/php/mp_" + name + ".php", new System.Net.Http.FormUrlEncodedContent(form)).Result;
            return WGD.MBDMD5(reply.Content.ReadAsStringAsync().Result);
        }

        public JActivity Top { get { return JActivityMgr.ins_?.GetCurrentActivity(); } }
        public string[] Stack { get { return JActivityMgr.ins_.activityQueue.Select(a => a.name).ToArray(); } }

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                // Raised timeScales are capped too, or a ping reply takes longer than www_Ping's allowance in game time.
                double ahead = Math.Max(Time.unscaledTime / Speed, Time.time / MaxGamePace) - clock.Elapsed.TotalSeconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
                Engine.Step(Dt);
            }
        }

        // Lets the game run for that many seconds of game time (unscaled).
        public void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end) Step();
        }

        public void Until(Func<bool> condition, string what, float realSeconds = 20f)
        {
            double limit = clock.Elapsed.TotalSeconds + realSeconds;
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > limit) throw new TimeoutException("waited " + realSeconds + " s for " + what + "\n" + Screen());
                Step();
            }
        }

        // A typed command as play takes it; then one frame (or the wait) passes.
        public void Do(string line)
        {
            if (!Commands.Execute(line, out float wait)) throw new InvalidOperationException("command failed: " + line);
            if (wait > 0) Run(wait); else Step();
        }

        public void Press(string target) { Do("press " + target); }
        public void Type(string field, string text) { Do("type " + field + " \"" + text + "\""); }
        public string Screen() { return Commands.Screen(); }

        // Boot to the lobby as a new guest with an avatar of that name, on spot 0.
        public void ReachLobby(string name = "Mina", int avatar = 0)
        {
            Until(() => Top == DmRefs.ins_.selectCharsActivity, "avatar creation");
            Press("DmActivitySelectChars.OnClick_SelectChar" + avatar);
            Type("DmActivitySelectChars.userNameInput", name);
            Press("DmActivitySelectChars.OnClick_CreateChar");
            Press("DmActivitySelectSpot.OnClick_ConfirmSpot");
            Until(() => Top == DmRefs.ins_.lobbyActivity && DmRefs.ins_.lobbyActivity.gameObject.activeInHierarchy, "lobby");
        }

        public void Dispose()
        {
            Engine.Reset();
            Server.Stop();
            File.Delete(PrefsPath);
        }
    }
}
