/*
 * Two tests check game code without building a scene. The first verifies that WWWHelper keeps two
 * handlers registered under the same id apart, each receiving its own reply from the in-process
 * GameServer. The second checks JTools pooling and JStringUtils comma formatting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Xunit;

namespace Dm.Tests
{
    public class GameCodeTests
    {
        [Fact]
        public void TwoRequestsOfOneIdEachReachTheirOwnHandler()
        {
            Engine.Reset();
            var server = new GameServer.Server();
            // Port 0 lets the server pick a free port, which Server.Port reports.
            server.Start(0);
            try
            {
                var replies = new List<string>();
                string url = "http://127.0.0.1:" + server.Port + "/dm2016/php/mp_Ping.php";
                WWWHelper helper = WWWHelper.Instance;
                helper.AddRequest(0, (id, www) => replies.Add("first " + id + " " + www.text));
                helper.post(0, url, null);
                // The second handler for id 0 is added after the first post, yet the first request
                // must still reach the first handler.
                helper.AddRequest(0, (id, www) => replies.Add("second " + id + " " + www.text));
                helper.post(0, url, new Dictionary<string, string> { { "p_szID", WGD.MBEMD5("x") } });
                var clock = Stopwatch.StartNew();
                while (replies.Count < 2 && clock.Elapsed.TotalSeconds < 10)
                    Engine.Step(1 / 45f);
                // Replies can arrive in either order, and sorting puts "first" before "second".
                replies.Sort();
                Assert.Equal(2, replies.Count);
                Assert.Equal("first 0 pong", replies[0]);
                Assert.Equal("second 0 pong", replies[1]);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void PoolsReuseDespawnedInstancesAndRefuseUnknownNames()
        {
            Engine.Reset();
            var prefab = new GameObject("Bait").transform;
            JTools.CreatePool("Fishing0");
            Transform first = JTools.Spawn("Fishing0", prefab);
            // While the first instance is still out, a second spawn creates another.
            Assert.NotSame(first, JTools.Spawn("Fishing0", prefab));
            // A zero delay deactivates at once, and the next spawn reuses and reactivates that
            // same instance.
            JTools.Despawn("Fishing0", first, 0f);
            Assert.False(first.gameObject.activeSelf);
            Assert.Same(first, JTools.Spawn("Fishing0", prefab));
            Assert.True(first.gameObject.activeSelf);
            // A pool never created throws rather than being made on demand.
            Assert.Throws<KeyNotFoundException>(() => JTools.Spawn("Fishing9", prefab));
            Assert.Equal("1,234,567", JStringUtils.ConvertWithComma(1234567));
        }
    }
}
