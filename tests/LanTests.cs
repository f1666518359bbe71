/*
 * Checks LAN play at three levels. A real service and clients meet over sockets on loopback
 * addresses. UDP room announcements are written and parsed. NetWorkManager's SEED handshake is
 * driven by placing protobuf events directly in socketless players' queues. Until polls shared
 * state that network threads change, Bytes and Event round-trip a MazeEvent through protobuf-net,
 * and LocalGame with Receive stands in for the network: a request is read from the own player's
 * queue, and a reply is pushed into the other player's responses and processed by one engine step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using com.vector.NetworkData;
using ProtoBuf;
using UnityEngine;
using Xunit;

public class LanTests
{
    /// <summary>Waits up to five seconds for the condition.</summary>
    static bool Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.ElapsedMilliseconds < 5000) Thread.Sleep(5);
        // Checked once more after the loop, so a condition met right at the 5 s limit still counts
        // as done.
        return done();
    }

    static byte[] Bytes(MazeEvent ev)
    {
        var ms = new MemoryStream();
        Serializer.Serialize(ms, ev);
        return ms.ToArray();
    }

    static MazeEvent Event(LocalEvent local)
    {
        return Serializer.Deserialize<MazeEvent>(new MemoryStream(local.playerEvent));
    }

    /// <summary>The first PLAYER_EVENT waiting in the player's queue (JOIN answers are queued there too), or null.</summary>
    static LocalEvent NextPlayerEvent(LANSPlayer p)
    {
        // Every non-PLAYER_EVENT entry is dequeued and dropped on the way, so a second call will
        // not see it again.
        while (p.CountResponseEvent() > 0)
        {
            var ev = p.DequeueResponseEvent();
            if (ev.msgType == LocalMsgType.PLAYER_EVENT) return ev;
        }
        return null;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]   // a player who goes in game is kept disabled: one LEAVE, no room error
    public void TwoClientsMeetInOneRoomPassAnEventAndSeeALeave(bool inGame)
    {
        TestHost.Begin();
        var roomErrors = new List<string>();
        // Callbacks come from network threads, so the list is locked on every add.
        ErrorData.OnErrorOccur roomError = e => { lock (roomErrors) roomErrors.Add(e); };
        ErrorData.OnErrorOccur ignored = e => { };   // both clients search on UDP 1901, one of them cannot bind it
        var service = new LANSService();
        var a = new LANSClient();
        var b = new LANSClient();
        var c = new LANSClient();
        var silent = new System.Net.Sockets.TcpClient();
        string challenger = null;
        int leaves = 0;
        // Interlocked, because the leave callback also runs off the test thread.
        service.onPlayerLeave = () => Interlocked.Increment(ref leaves);
        var log = new List<string>();
        EngineHost.Output = line => { lock (log) log.Add(line); };
        Func<string, bool> logged = line => { lock (log) return log.Contains(line); };
        try
        {
            // Each startup reads the current address, so it is set just before each one: the host
            // 1, Ann 2, Bob 3, the turned-away client 4.
            EngineHost.IpAddress = "127.0.0.1";
            GameUser.Instance().name = "Host";
            service.EventStartUp(new LANSHost("Host", "", 0, 0, 0), roomError, roomError, roomError, roomError, n => challenger = n);
            // A nonzero port means the service is listening and can be joined.
            Assert.True(Until(() => service.ServiceLHost.m_iPort != 0));

            EngineHost.IpAddress = "127.0.0.2";   // player ids are the last part of the address
            GameUser.Instance().name = "Ann";
            a.EventStartUp(ignored, ignored);
            Assert.True(a.EventJoinHost(service.ServiceLHost));
            // Bob joins only after the service has added Ann, which fixes the join order; the
            // challenger reported below is Bob, the second to join.
            Assert.True(Until(() => logged("[NET] LANS-Service-Add-NewClient:2")));
            EngineHost.IpAddress = "127.0.0.3";
            GameUser.Instance().name = "Bob";
            b.EventStartUp(ignored, roomError);
            Assert.True(b.EventJoinHost(service.ServiceLHost));

            Assert.True(Until(() => a.m_aPlayers.Count == 2 && b.m_aPlayers.Count == 2));
            // Each client's slot 1 holds the other player: Ann sees Bob's id 3, Bob sees Ann's 2.
            Assert.Equal(3ul, ((LANSPlayer)a.m_aPlayers[1]).id);
            Assert.Equal(2ul, ((LANSPlayer)b.m_aPlayers[1]).id);
            Assert.True(Until(() => challenger != null));
            Assert.Equal("Bob", challenger);
            // Two players make the room ready.
            Assert.True(service.IsReadyGame);

            // a third player is turned away from the ready room: its connection is closed, not left open
            string turnedAway = null;
            EngineHost.IpAddress = "127.0.0.4";
            c.EventStartUp(ignored, e => turnedAway = e);
            Assert.True(c.EventJoinHost(service.ServiceLHost));
            Assert.True(Until(() => turnedAway != null));
            Assert.Contains("online Lost connected", turnedAway);

            var me = (LANSPlayer)a.m_aPlayers[0];
            // Ann's own player (slot 0) sends a PLAY_EVENT at row 4, column 9.
            a.EventAddRequest(me.BuildEvent(LocalMsgType.PLAYER_EVENT, Bytes(new MazeEvent { type = MazeEventType.PLAY_EVENT, m_Row = 4, m_Col = 9 })));
            LocalEvent got = null;
            // `got ?? ...` keeps the first event found, so later polls do not dequeue past it.
            Assert.True(Until(() => (got = got ?? NextPlayerEvent((LANSPlayer)b.m_aPlayers[1])) != null));
            Assert.Equal(2ul, got.id);
            // It reaches Bob under Ann's id 2 with its fields intact.
            Assert.Equal((MazeEventType.PLAY_EVENT, 4, 9), (Event(got).type, Event(got).m_Row, Event(got).m_Col));

            // Answering the challenge puts the room in game, and it stays ready after the leave;
            // otherwise the leave clears it.
            if (inGame) service.OnChallengeReply(true);
            a.EventShutDown();
            Assert.True(Until(() => b.m_aPlayers.Count == 1));
            // The short pause gives a second, unwanted leave time to be counted before the check.
            Thread.Sleep(50);
            Assert.Equal(1, leaves);
            Assert.Equal(inGame, service.IsReadyGame);
            Assert.Empty(roomErrors);

            // a connection that sends nothing holds up no one in the room: the other leave is seen too
            silent.Connect(service.ServiceLHost.GetEndPoint());
            b.EventShutDown();
            Assert.True(Until(() => leaves == 2));
            Assert.Empty(roomErrors);
        }
        finally
        {
            // Every endpoint is shut down even if an assertion failed.
            silent.Close();
            a.EventShutDown();
            b.EventShutDown();
            c.EventShutDown();
            service.EventShutDown();
        }
    }

    [Fact]
    public void AnInRoomErrorOfTheServiceRestartsTheLocalNetworkPage()
    {
        TestHost.Begin();
        UIManager.showPanel = null;
        Hands.Load("MazeGame");
        Hands.Play("press LANSGameMgr EventEnterBroadcastPage");
        LANSGameMgr mgr = NetWorkManager.s_pLANSGameMgr;
        try
        {
            // The error clears the local service at once.
            mgr.OnServiceInRoomError("LANS-Service-RoomMgr-ERROR :lost");   // as the room manager reports it
            Assert.Null(mgr.m_pLocalService);
            Thread.Sleep(300);   // the closed room's threads end, as they do in the 6 s before the restart
            Hands.Play("wait 7");   // past the restart period of 300 frames
            Assert.NotNull(mgr.m_pLocalService);
            // The restart brings back a service and clears the room-error state.
            Assert.False(mgr.IsRoomError);
        }
        finally
        {
            mgr.EventShutDownLocalGame();
        }
    }

    [Fact]
    public void RoomAnnouncementIsParsedFromItsDashedFields()
    {
        // Ann's announcement is written and read back; the address comes from the second argument,
        // not from the text.
        var sent = new LANSHost("Ann", "http://img", 5, 2, 3) { m_iPort = 40123, m_iVersion = InitScript.versionCode };
        var host = LANSHost.ParseUDPData(sent.ToUDPString(), "127.0.0.9");
        Assert.Equal(("127.0.0.9", 40123, InitScript.versionCode), (host.m_sIpAddress, host.m_iPort, host.m_iVersion));
        Assert.Equal(("Ann", "http://img", 5, 2, 3), (host.m_sName, host.m_sHeadUrl, host.m_iWinCount, host.m_iLostCount, host.m_iEnvIndex));

        // Dashes inside the name and URL must not shift the fields after them.
        var dashed = new LANSHost("Ann-Marie 100%", "http://img/a-b.png", 5, 2, 3) { m_iPort = 40123, m_iVersion = InitScript.versionCode };
        host = LANSHost.ParseUDPData(dashed.ToUDPString(), "127.0.0.9");
        Assert.Equal(("Ann-Marie 100%", "http://img/a-b.png", 40123, InitScript.versionCode, 5, 2, 3),
            (host.m_sName, host.m_sHeadUrl, host.m_iPort, host.m_iVersion, host.m_iWinCount, host.m_iLostCount, host.m_iEnvIndex));

        // The short form carries only name, version and port; the URL is empty and the counts are
        // zero.
        var shortOne = LANSHost.ParseUDPData("vectorservicestart-Bob-14-5000", "127.0.0.1");
        Assert.Equal(("Bob", 14, 5000, "", 0, 0, 0), (shortOne.m_sName, shortOne.m_iVersion, shortOne.m_iPort, shortOne.m_sHeadUrl, shortOne.m_iWinCount, shortOne.m_iLostCount, shortOne.m_iEnvIndex));

        // A wrong prefix or fewer than three fields gives null.
        Assert.Null(LANSHost.ParseUDPData("otherservice-Bob-14-5000", "127.0.0.1"));
        Assert.Null(LANSHost.ParseUDPData("vectorservicestart-Bob-14", "127.0.0.1"));
    }

    /// <summary>A NetWorkManager in a local game whose client holds this side (slot 0) and the other (slot 1)
    /// without sockets: what this side sends waits in slot 0's requests, what the other sends is put in slot 1's responses.</summary>
    static NetWorkManager LocalGame(bool isHost, List<bool> matches, out LANSPlayer mine, out LANSPlayer other)
    {
        TestHost.Begin();
        GameUser.Instance().name = isHost ? "Host" : "Guest";
        // Six wins, which become the "6" field in this side's SEED.
        GameUser.Instance().winCount = 6;
        GameUser.Instance().imgUrl = "";
        GameUser.Instance().CurUseRole = isHost ? "roleA" : "roleB";
        // Sent as the host's theme field "1".
        UI3DEnv.curIndex = 1;   // the host's theme
        var nwm = new GameObject("NetWorkManager").AddComponent<NetWorkManager>();
        nwm.onResponse += (type, ok) => { if (type == NetWorkManager.ResponseType.MATCH) matches.Add(ok); };
        var client = new LANSClient();
        // Host 1 and guest 2, as the ids the LAN addresses give.
        mine = new LANSPlayer(isHost ? 1ul : 2ul);
        other = new LANSPlayer(isHost ? 2ul : 1ul);
        client.m_aPlayers.Add(mine);
        client.m_aPlayers.Add(other);
        NetWorkManager.s_pLANSGameMgr.m_pLocalClient = client;
        // Connecting as host queues the host's SEED at once; as guest it queues nothing.
        nwm.LocalConnectFinished(isHost, mine.id, other.id, 2);
        return nwm;
    }

    static void Receive(LANSPlayer from, MazeEvent ev)
    {
        from.EnqueueResponseEvent(from.BuildEvent(LocalMsgType.PLAYER_EVENT, Bytes(ev)));
        // One engine step lets NetWorkManager take the event from the queue and handle it.
        EngineHost.Step();
    }

    [Fact]
    public void HostSendsTheSeedAndChecksTheGuestsVersion()
    {
        var matches = new List<bool>();
        LocalGame(true, matches, out var mine, out var other);

        var seed = Event(mine.DequeueRequestEvent());
        Assert.Equal(MazeEventType.SEED, seed.type);
        // The host's SEED carries id 0, its random seed, and name|role|img|wins|theme|version.
        Assert.Equal(0ul, seed.id);
        Assert.Equal(NetWorkManager.m_iHosterRandSeed, seed.extraInt);
        Assert.Equal(new[] { "Host", "roleA", "", "6", "1", InitScript.versionCode.ToString() }, seed.extraStr.Split('|'));

        Receive(other, new MazeEvent { type = MazeEventType.SEED, extraStr = "Guest|roleB|img|9|" + InitScript.versionCode });
        Assert.Equal(new[] { true }, matches);
        Assert.Equal(("Guest", "roleB", "img"), (NetWorkManager.s_aPlayers[1].name, NetWorkManager.s_aPlayers[1].rolePath, NetWorkManager.s_aPlayers[1].imgUrl));
        // The average of both sides' wins with integer division: (6 + 9) / 2 = 7.
        Assert.Equal(7, NetWorkManager.averagePlayTimes);

        Receive(other, new MazeEvent { type = MazeEventType.SEED, extraStr = "Guest|roleB|img|9|" + (InitScript.versionCode + 1) });
        // A different version, or a win count that is not a number, reports a failed match.
        Receive(other, new MazeEvent { type = MazeEventType.SEED, extraStr = "Guest|roleB|img|many|" + InitScript.versionCode });
        Assert.Equal(new[] { true, false, false }, matches);
    }

    [Fact]
    public void GuestTakesTheHostsSeedAndThemeRepliesThenChecksTheVersion()
    {
        var matches = new List<bool>();
        LocalGame(false, matches, out var mine, out var other);
        Assert.Equal(0, mine.CountRequestEvent());   // the guest waits for the host's SEED
        // The guest's own entry is in slot 1; slot 0 waits for the host.
        Assert.Equal("Guest", NetWorkManager.s_aPlayers[1].name);

        Receive(other, new MazeEvent { type = MazeEventType.SEED, extraInt = 12345, extraStr = "Host|roleA|imgA|8|2|" + InitScript.versionCode });
        Assert.Equal(new[] { true }, matches);
        Assert.Equal(12345, NetWorkManager.m_iHosterRandSeed);
        // Taken from the host's theme field "2".
        Assert.Equal(2, MazeGame.themeIndex);
        Assert.Equal(("Host", "roleA", "imgA"), (NetWorkManager.s_aPlayers[0].name, NetWorkManager.s_aPlayers[0].rolePath, NetWorkManager.s_aPlayers[0].imgUrl));
        // (8 + 6) / 2 = 7, the same average the host computes.
        Assert.Equal(7, NetWorkManager.averagePlayTimes);
        var reply = Event(mine.DequeueRequestEvent());
        Assert.Equal((MazeEventType.SEED, 1ul), (reply.type, reply.id));
        // The guest's reply has id 1 and no theme field: name|role|img|wins|version.
        Assert.Equal(new[] { "Guest", "roleB", "", "6", InitScript.versionCode.ToString() }, reply.extraStr.Split('|'));

        // another version: the reply still goes out so the host fails too; too few fields: no reply
        Receive(other, new MazeEvent { type = MazeEventType.SEED, extraInt = 1, extraStr = "Host|roleA|imgA|8|2|" + (InitScript.versionCode + 1) });
        // The earlier reply was dequeued above, so the one request queued is this new reply.
        Assert.Equal(1, mine.CountRequestEvent());
        Receive(other, new MazeEvent { type = MazeEventType.SEED, extraInt = 1, extraStr = "Host|roleA|imgA|8|2" });
        Assert.Equal(1, mine.CountRequestEvent());
        Assert.Equal(new[] { true, false, false }, matches);
    }
}
