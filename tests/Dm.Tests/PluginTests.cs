/*
 * Tests of single components on a bare engine assembled with TestWorld helpers. Covered are
 * server-address and channel-count handling against a local HTTP stub, MembershipInfo Thrift
 * serialization, chained relative DOTween moves, a DOTweenPath fish, and Facebook login through an
 * environment variable. Each engine test starts with Engine.Reset; the Thrift test uses no engine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using calvetix;
using DG.Tweening;
using Facebook.Unity;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using Xunit;
using static Dm.Tests.TestWorld;

namespace Dm.Tests;

public class PluginTests
{
    [Fact]
    public void ServerAddressAndChannelCountsComeFromTheReplies()
    {
        Engine.Reset();
        EmptyPrefs();
        // The stub answers mp_DM2016.php with its own authority as the server address and any
        // other path with channel counts. The third count is a JSON number, not a string. Both
        // replies pass through WGD.MBEMD5.
        using var server = Serve(out string url, (uri, body) => WGD.MBEMD5(uri.AbsolutePath.EndsWith("mp_DM2016.php")
            ? "{\"dm_info\":{\"adress1\":\"" + uri.Authority + "\"}}" : "{\"nResult\":\"0\",\"@nChannel1\":\"5\",\"@nChannel2\":\"17\",\"@nChannel3\":0}"));
        // Points the web process at the stub.
        PlayerPrefs.SetString("bundleUrl", url);
        var web = Add<WebProc>("PPP_WebProc");
        // An empty serialized list of server addresses grows with each address the reply gives.
        typeof(WebProc).GetField("URL_SERVER", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(web, new string[0]);
        var app = Add<DmAppMgr>("App", false);
        var refs = Add<DmRefs>("Refs", false);
        refs.selectSpotActivity = Add<DmActivitySelectSpot>("SelectSpot", false);
        // Three spot labels, one for each channel count.
        refs.selectSpotActivity.spotStates = Enumerable.Range(1, 3).Select(i => Add<UILabel>("Spot" + i)).ToList();
        Engine.Step(0.02f);

        web.gameObject.AddComponent<www_DM2016>().SendMsg(WebProc.E_URL_TYPE.DM2016);
        // Connecting takes the address from the DM2016 reply, so the channel-info URL is built on
        // the stub's own URL.
        Assert.True(Until(() => web.m_Connected));
        Assert.Equal(url + "/dm2016/php/mp_ChannelInfo.php", web.GetUrl(WebProc.E_URL_TYPE.CHANNEL_INFO));

        web.gameObject.AddComponent<www_ChannelInfo>().SendMsg(WebProc.E_URL_TYPE.CHANNEL_INFO);
        Assert.True(Until(() => app.channel1Count == 5));
        Assert.Equal(17, app.channel2Count);
        // Each label reads "count / 3000", with the numeric 0 handled like the string counts.
        Assert.Equal(new[] { "5 / 3000", "17 / 3000", "0 / 3000" }, refs.selectSpotActivity.spotStates.Select(l => l.text));
    }

    [Fact]
    public void MembershipInfoRoundTripsAndRefusesAMissingField()
    {
        var stream = new MemoryStream();
        // A round trip of both fields through an in-memory binary protocol.
        new MembershipInfo(2, 1234567890123L).Write(new TBinaryProtocol(new TStreamTransport(null, stream)));
        stream.Position = 0;
        var back = new MembershipInfo();
        back.Read(new TBinaryProtocol(new TStreamTransport(stream, null)));
        Assert.Equal((2, 1234567890123L), (back.Type, back.Id));

        // A hand-written message: field 1 type, an unknown field 9, and field 2 as I32, although
        // Id was written above as a 64-bit value beyond the I32 range.
        stream = new MemoryStream();
        var w = new TBinaryProtocol(new TStreamTransport(null, stream));
        w.WriteFieldBegin(new TField("type", TType.I32, 1)); w.WriteI32(7);
        w.WriteFieldBegin(new TField("note", TType.String, 9)); w.WriteString("skipped");
        w.WriteFieldBegin(new TField("id", TType.I32, 2)); w.WriteI32(5);
        w.WriteFieldStop();
        stream.Position = 0;
        // Reading ends without a usable id and throws INVALID_DATA.
        var e = Assert.Throws<TProtocolException>(() => new MembershipInfo().Read(new TBinaryProtocol(new TStreamTransport(stream, null))));
        Assert.Equal(TProtocolException.INVALID_DATA, e.Type);
        // The position at the end shows that all fields up to the stop were consumed before the
        // throw.
        Assert.Equal(stream.Length, stream.Position);
    }

    /// <summary>
    /// Six relative moves of -1.5 take the reel from y = 2 to 2 - 9 = -7: the first move, four more
    /// OutSine steps started by callbacks, and a final 0.4 s linear one. The last move's callback
    /// runs once.
    /// </summary>
    [Fact]
    public void ChainedRelativeReelStepsLandExactlyAndCompleteOnce()
    {
        Engine.Reset();
        var reel = Obj("Reel").transform;
        reel.localPosition = new Vector3(0, 2, 0);
        int steps = 0, stopped = 0;
        TweenCallback next = null;
        next = () =>
        {
            // Calls 1 to 4 each start another 0.1 s step, and call 5 starts the final move
            // instead, so steps ends at 5 after 5 × 0.1 + 0.4 = 0.9 s.
            if (++steps < 5) reel.DOLocalMoveY(-1.5f, 0.1f).SetRelative(true).SetEase(Ease.OutSine).OnComplete(next);
            else reel.DOLocalMoveY(-1.5f, 0.4f).SetRelative(true).SetEase(Ease.Linear).OnComplete(() => stopped++);
        };
        reel.DOLocalMoveY(-1.5f, 0.1f).SetRelative(true).SetEase(Ease.OutSine).OnComplete(next);

        // At 0.3 s the chain is mid-way, between the start and -7, and not yet stopped.
        Run(0.3f);
        Assert.True(reel.localPosition.y < 2f && reel.localPosition.y > -7f && stopped == 0);
        Run(1.5f);
        Assert.Equal((5, 1), (steps, stopped));
        Assert.Equal(-7f, reel.localPosition.y, 4);
    }

    [Fact]
    public void FishHidesAtItsPathEndAndRunsAgainFromTheStartWhenReused()
    {
        Engine.Reset();
        // The fish starts inactive under an active Fishes object inside Module0.
        var fish = Obj("Fish", false, Obj("Fishes", true, Obj("Module0").transform).transform).AddComponent<DmFish>();
        fish.transform.position = new Vector3(-7.6f, 0, 0);
        var path = fish.gameObject.AddComponent<DOTweenPath>();
        path.wps = new List<Vector3> { new Vector3(0, 1, 0), new Vector3(7.6f, 0, 0) };
        path.duration = 1;
        // OnPathStepComplete runs when the path finishes and hides the fish.
        path.onStepComplete.Add(new EventDelegate(fish, "OnPathStepComplete"));

        // Two runs show that a reused fish rewinds to its start and finishes again.
        for (int run = 0; run < 2; run++)
        {
            fish.gameObject.SetActive(true);
            path.DORewind();
            path.DOPlay();
            Assert.True(fish.transform.position == new Vector3(-7.6f, 0, 0));
            // Halfway through the 1 s path the fish is visible between the ends; after 1.1 s it is
            // hidden at the end point.
            Run(0.5f);
            Assert.True(fish.gameObject.activeSelf && fish.transform.position.x > -7.6f && fish.transform.position.x < 7.6f);
            Run(0.6f);
            Assert.False(fish.gameObject.activeSelf);
            Assert.True(fish.transform.position == new Vector3(7.6f, 0, 0));
        }
    }

    [Fact]
    public void FacebookLoginReachesTheCallbackWithTheUserId()
    {
        Engine.Reset();
        string old = Environment.GetEnvironmentVariable("DM_FACEBOOK_USER_ID");
        // The environment variable supplies the user id, and the finally block restores the old
        // value.
        Environment.SetEnvironmentVariable("DM_FACEBOOK_USER_ID", "fb-4242");
        try
        {
            var app = Add<DmAppMgr>("App", false);
            // The callback's captured id is checked only if FB was not yet initialized when the
            // test began; the callback count and resultDictionaryUserId are checked either way.
            bool fresh = !FB.IsInitialized;
            var seen = new List<string>();
            app.LoginFacebook(() => seen.Add(app.resultDictionaryUserId));
            Run(0.1f);
            Assert.Single(seen);
            Assert.Equal("fb-4242", app.resultDictionaryUserId);
            if (fresh) Assert.Equal("fb-4242", seen[0]);
        }
        finally { Environment.SetEnvironmentVariable("DM_FACEBOOK_USER_ID", old); }
    }
}
