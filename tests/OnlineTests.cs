/*
 * Runs two or three game hosts as separate processes against the shared test server and relay, to
 * check online play. It covers matchmaking, mirrored boards, turn passing, time-outs, leaving and
 * coming back, lost connections, and resuming a room stored by a relay. Players logs in two
 * accounts and opens the online screen on both. Search then pairs them into a match. PlayTurn and
 * PlayDice play a roll from fixed rows, and Board cuts a host's screen text down to the board part
 * for comparison. MirrorTests checks, in this process, how an opponent's move lands on the local
 * board.
 */
using Newtonsoft.Json;
using Server;
using UnityEngine;
using Xunit;

public class OnlineTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture server;
    public OnlineTests(ServerFixture server) { this.server = server; }

    (HostProcess, HostProcess) Players()
    {
        var a = new HostProcess(server);
        var b = new HostProcess(server);
        a.LogIn("tester@example.com", "password");
        b.LogIn("alice@example.com", "alice-pass");
        // Both runs the same commands on both hosts and returns both screens.
        HostProcess.Both(a, b, "click startOnlineGame", "wait 1");
        return (a, b);
    }

    static void Search(HostProcess a, HostProcess b)
    {
        a.Run("click search");
        b.Run("click search", "wait 0.5");
        // Five seconds let the match start on both hosts.
        HostProcess.Both(a, b, "wait 5");
    }

    /// <summary>
    /// Keeps the text from the board line to the end, so menu text is left out of comparisons.
    /// </summary>
    static string Board(string shown) => shown.Substring(shown.IndexOf("board:"));

    /// <summary>Rolls, plays every die (from row 12, or 5 for a 1, which has pieces for a double) and finishes the turn.</summary>
    static void PlayTurn(HostProcess host)
    {
        // Reads the dice line from the screen, where the numbers are separated by spaces.
        PlayDice(host, host.Run("click RollButon", "wait 4", "show").Split("dice: ")[1].Split('\n')[0]);
        host.Run("click playerUI0/finishTurn", "wait 1");
    }

    static void PlayDice(HostProcess host, string dice)
    {
        var numbers = dice.Split(' ').Select(int.Parse).ToList();
        // A double is played four times: "3 3" becomes 3, 3, 3, 3.
        if (numbers.Count == 2 && numbers[0] == numbers[1]) numbers.AddRange(numbers);
        // A 1 is played from row 5 to 4, because 12 to 11 would land on the opponent's five pieces
        // on row 11 in the opening layout.
        foreach (int d in numbers) host.Run(d == 1 ? "drag 5 4" : "drag 12 " + (12 - d), "wait 3");
    }

    [Fact]
    public void MatchmakingPairsTwoPlayersAndCancelGoesBack()
    {
        var (a, b) = Players();
        using (a) using (b)
        {
            string shown = a.Run("wait 1", "show");
            Assert.Contains("user1Name: tester", shown);
            Assert.Contains("matchMakingPanel/User1Image: [avatar0]", shown);
            Assert.Contains("CurrentUsersCount: 1  other User(s) is connected", shown);
            // The first host searches for 8 s before the second one starts.
            a.Run("click search", "wait 8");
            b.Run("click search", "wait 0.5");
            var (sa, sb) = HostProcess.Both(a, b, "wait 1", "show");
            Assert.Contains("user2Name: alice", sa);
            Assert.Contains("user2Name: tester", sb);
            // 10 s after the search began, the opponent found keeps it locked.
            Assert.Contains("button search (cannot be pressed)", a.Run("wait 1.5", "show"));
            (sa, sb) = HostProcess.Both(a, b, "wait 4", "show");
            // After the further wait both hosts have left the matchmaking panel for the match.
            Assert.DoesNotContain("user1Name", sa);
            Assert.DoesNotContain("user1Name", sb);
        }
        using var c = new HostProcess(server);
        c.LogIn("bob@example.com", "bob-pass");
        string searching = c.Run("click startOnlineGame", "wait 1", "click search", "wait 1", "show");
        Assert.Contains("button Cancel\n", searching);
        // Cancel while searching goes back to menu scene 1.
        Assert.Contains("scene 1", c.Run("click Cancel", "wait 0.5", "show"));
    }

    [Fact]
    public void TurnShowsMirroredOnTheOtherBoardAndPasses()
    {
        var (a, b) = Players();
        using (a) using (b)
        {
            Search(a, b);
            var (sa, sb) = HostProcess.Both(a, b, "show");
            // Each host shows itself as player 0, so the same turn reads player 0 on one side and
            // player 1 on the other.
            Assert.Contains("turn: player 0", sa);
            Assert.Contains("turn: player 1", sb);
            Assert.Contains("messageText: You play first.", sa);
            Assert.Contains("messageText: Your opponent plays first.", sb);
            // Because each side sees the board from its own place, both board texts match up to
            // the turn line.
            Assert.Equal(Board(sa).Split("turn:")[0], Board(sb).Split("turn:")[0]);
            Assert.Contains("row 12: 5 of player 0", sa);

            a.Run("click RollButon");
            (sa, sb) = HostProcess.Both(a, b, "wait 4", "show");
            string dice = sa.Split("dice: ")[1].Split('\n')[0];
            Assert.Equal(dice, sb.Split("dice: ")[1].Split('\n')[0]);
            Assert.Contains("timer playerUI1:", sb);
            int first = int.Parse(dice.Split(' ')[0]);
            // A row r on this side is row 23 - r on the other: 12 becomes 11 and 5 becomes 18.
            string from = first == 1 ? "5" : "12", mirrored = first == 1 ? "18" : "11";
            a.Run("drag " + from + " " + (int.Parse(from) - first), "wait 3");
            sb = b.Run("wait 1", "show");
            Assert.Matches("row " + mirrored + ": [24] of player 1", sb);
            // The piece lands on 23 - (from - first) = mirrored + first. For example, from 12 with
            // a 3 it lands on 9 here and on 14 on the other host.
            Assert.Contains($"row {int.Parse(mirrored) + first}: ", sb);
            // The undo is also sent to the other host, which puts the row back.
            a.Run("click playerUI0/undo", "wait 3");
            sb = b.Run("wait 1", "show");
            Assert.Matches("row " + mirrored + ": [35] of player 1", sb);

            // The whole roll is played, then the finish passes the turn, and the timer now runs
            // for the other player on both screens.
            PlayDice(a, dice);
            a.Run("click playerUI0/finishTurn");
            (sa, sb) = HostProcess.Both(a, b, "wait 3", "show");
            Assert.Contains("turn: player 1", sa);
            Assert.Contains("button playerUI0/RollButon", sb);
            Assert.Contains("timer playerUI1:", sa);
            Assert.DoesNotContain("timer playerUI0:", sa);
        }
    }

    [Fact]
    public void RunningOutOfTimeLosesOnBothSides()
    {
        var (a, b) = Players();
        using (a) using (b)
        {
            Search(a, b);
            // Sixty-two seconds without a roll makes the first player lose on time. The crown sits
            // on opposite sides because each host lists itself first.
            var (sa, sb) = HostProcess.Both(a, b, "wait 62", "show");
            Assert.Contains("WinnerTitle: alice Wins", sa);
            Assert.Contains("WinnerTitle: alice Wins", sb);
            Assert.Contains("Crown2: [crown]", sa);
            Assert.Contains("Crown1: [crown]", sb);
        }
    }

    [Fact]
    public void OpponentWhoLeavesLosesUnlessBackInTime()
    {
        var (a, b) = Players();
        using (a) using (b)
        {
            Search(a, b);
            b.Quit();
            Assert.Contains("messageText: Your opponent has left the game.", a.Run("wait 1", "show"));
            // A new host on the leaver's prefs joins the match again within 9 s. The message on
            // the other side clears, and the rejoined host shows the board.
            using var back = new HostProcess(server, b.Prefs);
            back.Run("wait 9");
            Assert.DoesNotContain("messageText", a.Run("wait 1", "show"));
            Assert.Contains("row 12: 5 of player 0", back.Run("show"));

            // The second time the host does not come back, and after 31 more seconds the player
            // who stayed wins.
            back.Quit();
            Assert.Contains("messageText: Your opponent has left the game.", a.Run("wait 1", "show"));
            Assert.Contains("WinnerTitle: tester Wins", a.Run("wait 31", "show"));
        }
    }

    [Fact]
    public void OwnConnectionLostOffersReconnectOrGivesUp()
    {
        var (a, b) = Players();
        using (a) using (b)
        {
            Search(a, b);
            server.Relay.Stop();
            var (sa, sb) = HostProcess.Both(a, b, "wait 0.5", "show");
            Assert.Contains("ServerFinishMatchText: The server has finished the match.", sa);
            // Once the relay stops, one host shows the server's end message with a 30-second
            // countdown and the other offers to reconnect.
            Assert.Contains("disconnectedCountdown: 30", sa);
            Assert.Contains("button reconnectButton", sb);
            server.StartRelay();
            // After the relay is started again, the first host reconnects and gets the board and
            // opponent back. The host that never reconnects shows the first account as the winner
            // after 31 s.
            sa = a.Run("click reconnectButton", "wait 3", "show");
            Assert.DoesNotContain("disconnectedCountdown", sa);
            Assert.Contains("row 12: 5 of player 0", sa);
            Assert.Contains("playerUI1/userName: alice", sa);
            Assert.Contains("WinnerTitle: tester Wins", b.Run("wait 31", "show"));
        }
    }

    [Fact]
    public void RestartedHostResumesTheStoredRoom()
    {
        var (a, b) = Players();
        using (a) using (b)
        {
            Search(a, b);
            PlayTurn(a);
            b.Run("wait 2");
            PlayTurn(b);
            // The board at the start of the first host's second turn is the state a resume must
            // bring back.
            string turnStart = a.Run("wait 3", "show"), before = Board(turnStart).Split("turn:")[0];
            Assert.DoesNotContain("undo", turnStart);
            string waiting = Board(b.Run("show")).Split("turn:")[0];
            int first = int.Parse(a.Run("click RollButon", "wait 4", "show").Split("dice: ")[1].Split(' ')[0]);
            a.Run(first == 1 ? "drag 5 4" : "drag 12 " + (12 - first), "wait 3");
            // The half-played move has reached the other host before the first host quits.
            Assert.NotEqual(waiting, Board(b.Run("wait 1", "show")).Split("turn:")[0]);
            a.Quit();
            // A new host on the same prefs goes back to match scene 2. The half-played move is
            // dropped on both sides, and the roll button is offered again.
            using var again = new HostProcess(server, a.Prefs);
            string shown = again.Run("wait 9", "show");
            Assert.Equal(2, EngineHostScene(shown));
            Assert.Equal(before, Board(shown).Split("turn:")[0]);
            Assert.Equal(waiting, Board(b.Run("wait 1", "show")).Split("turn:")[0]);
            Assert.Contains("button playerUI0/RollButon", again.Run("wait 3", "show"));
        }
    }

    [Fact]
    public void ResumeRebuildsTheBarsAndBorneOffPiecesOnTheRightSide()
    {
        // alice stored the board as she finished her turn: on her side she is player 0. After the
        // 24 rows come player 0's bar, player 1's bar, player 0's pieces borne off, player 1's.
        var places = Enumerable.Range(0, 28).Select(_ => new List<object>()).ToList();
        int id = 0;
        // Every piece gets an increasing id from 1. Places 24 to 27 hold the stored bars and
        // borne-off pieces in the order given above.
        foreach (var (place, pid, count) in new[] { (5, 0, 12), (24, 0, 1), (26, 0, 2), (20, 1, 12), (25, 1, 2), (27, 1, 1) })
            for (int k = 0; k < count; k++) places[place].Add(new { pid, ID = ++id });
        // Wraps each value as {"s": text}, turning values that are not strings into JSON first, so
        // every room property holds a string.
        string S(object value) => JsonConvert.SerializeObject(new { s = value is string text ? text : JsonConvert.SerializeObject(value) });
        string board = JsonConvert.SerializeObject(new { rowData = places.Select(p => new { pieceData = p }) });
        string state = Path.Combine(Path.GetTempPath(), "relay-" + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(state, $$"""
            [{"name": "R", "max": 2, "ttl": 30000, "master": 2, "nextActor": 3, "visible": false,
              "members": [{"actor": 1, "nick": "tester", "user": "tester"}, {"actor": 2, "nick": "alice", "user": "alice"}],
              "props": {"boardData": {{S(board)}}, "PlayerTurn": {{S("tester")}}, "RoomInitialized": {{S("true")}},
                "PhotonUserData1": {{S(new { Username = "tester", isWite = true })}}, "PhotonUserData2": {{S(new { Username = "alice", isWite = false })}} } }]
            """);
        // A separate relay is started from this state file, so the stored room R exists before the
        // game connects.
        var relay = new Relay(ServerFixture.FreePort(), state);
        relay.Start();
        try
        {
            var settings = TestGame.Settings(server);
            settings.RelayPort = relay.Port;
            // The prefs name the room, so the game goes to the match on start.
            File.WriteAllText(settings.Prefs, "{\"token\": \"tester-token\", \"roomId\": \"R\"}");
            TestGame.Start(settings);
            TestGame.Run("wait 9");
            // The board was stored from the other member's side, so here sides swap and rows
            // mirror. Stored row 20 of player 1 shows as row 3 of player 0 (23 - 20), and stored
            // row 5 shows as row 18. The stored player 1 bar of 2 and borne-off 1 become this
            // host's own.
            Assert.Equal((12, 12), (Match.Count(3, 0), Match.Count(18, 1)));
            Assert.Equal((2, 1, 1, 2), (Match.Bar(0), Match.Off(0), Match.Bar(1), Match.Off(1)));
            // Every piece on this host's own bar carries row 24.
            Assert.All(RowController.instance.FinePos[0].GetAllChild(), p => Assert.Equal(24, p.GetComponent<Piece>().belongRow));

            var gone = TestGame.Settings(server);
            // These prefs also hold the opponent's name and avatar, which the second start shows
            // on the win panel.
            File.WriteAllText(gone.Prefs, "{\"token\": \"tester-token\", \"roomId\": \"R\", \"Oppusername\": \"alice\", \"OppAvatarID\": 3}");
            TestGame.Start(gone);
            string shown = TestGame.Run("wait 9", "show");
            Assert.Contains("User2Name: alice", shown);
            Assert.Contains("Winpanel/User2Image: [avatar3]", shown);
        }
        finally
        {
            relay.Stop();
            PhotonHandlerBackgammon.onDisconnected = null; // a static of the match: later tests in this process run without it
        }
    }

    /// <summary>
    /// Reads N from the "scene N" line of a host's screen text.
    /// </summary>
    static int EngineHostScene(string shown) => int.Parse(shown.Split("scene ")[1].Split('\n')[0]);
}

public class MirrorTests
{
    [Fact]
    public void OpponentMovesArriveMirrored()
    {
        Match.Start("StartLocal2Player", (12, 2, 0), (9, 1, 0), (5, 2, 0), (2, 2, 1), (20, 1, 1));
        // The opponent's rows are mirrored: 21 to 14 arrives as 2 to 9, which hits player 0's
        // single piece on row 9.
        MovePieces.instance.SimpleMoveToTargetforOpponent(21, 14);
        TestGame.Run("wait 2");
        Assert.Equal(1, Match.Count(9, 1));
        Assert.Equal(1, Match.Bar(0));
        // Target 24 puts that piece on player 1's bar.
        MovePieces.instance.SimpleMoveToTargetforOpponent(14, 24);
        TestGame.Run("wait 2");
        Assert.Equal((0, 1), (Match.Count(9, 1), Match.Bar(1)));
        // Target -2 bears off the piece that arrives from row 20 (23 - 3).
        MovePieces.instance.SimpleMoveToTargetforOpponent(3, -2);
        TestGame.Run("wait 2");
        Assert.Equal(0, Match.Count(20, 1));
        Assert.Equal(1, Match.Off(1));
    }
}
