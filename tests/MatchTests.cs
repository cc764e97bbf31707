/*
 * Plays whole matches through the test driver to check the game's rules and screens: the opening
 * layout, dice, dragging to lit targets, hits and bar entry, undo, bearing off, turn passing, the
 * computer opponent, the turn timer and the win panel. Each test gets a new game from Match.Start,
 * most with a small custom layout. Most tests then fix the roll with Match.Dice. Results are read
 * through the counting helpers and the screen text from Commands.Show. A drag returns either the
 * lit targets or the reason the pick was refused.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests
{
    [Fact]
    public void BoardStartsWithFifteenPiecesASideAndYouStart()
    {
        Match.Start("StartOfflineGame");
        for (int p = 0; p < 2; p++)
            Assert.Equal(15, Enumerable.Range(0, 24).Sum(r => Match.Count(r, p)));
        // Player 1's rows mirror player 0's, with row r matching 23 - r: player 0 has 2, 5, 3, 5
        // on rows 23, 12, 7, 5, and player 1 has the same counts on rows 0, 11, 16, 18.
        Assert.Equal(new[] { 2, 5, 3, 5 }, new[] { 23, 12, 7, 5 }.Select(r => Match.Count(r, 0)));
        Assert.Equal(new[] { 2, 5, 3, 5 }, new[] { 0, 11, 16, 18 }.Select(r => Match.Count(r, 1)));
        string shown = Commands.Show();
        Assert.Contains("messageText: You start.", shown);
        Assert.Contains("button playerUI0/RollButon", shown);
    }

    [Fact]
    public void RollShowsTwoDiceThatVaryAndFourOnADouble()
    {
        Match.Start("StartOfflineGame");
        // The four-second wait lets the thrown dice settle before the flag is checked.
        TestGame.Run("click RollButon", "wait 4");
        Assert.True(MovePieces.instance.dicesTosteFinished);
        var rolls = new List<int[]>();
        for (int i = 0; i < 8; i++)
        {
            // Dice entries not in play hold -1 and are filtered out, so a plain roll leaves two
            // numbers and a double leaves four.
            rolls.Add(Match.Round.Dices.Where(d => d.dicenumbers != -1).Select(d => d.dicenumbers).ToArray());
            // The screen must show one dice line for each number in play.
            Assert.Equal(rolls.Last().Length, Commands.Show().Split('\n').Count(l => l.Contains("uiDice/Dice")));
            MovePieces.instance.DropDice();
            TestGame.Run("wait 4");
        }
        Assert.All(rolls.SelectMany(r => r), n => Assert.InRange(n, 1, 6));
        // More than two distinct results among eight rolls shows that the rolls vary.
        Assert.True(rolls.Select(r => string.Join(",", r)).Distinct().Count() > 2);
        // First throws if none of the eight rolls was a double; the test relies on the fixed seed
        // giving one.
        var dbl = rolls.First(r => r.Length == 4);
        Assert.Single(dbl.Distinct());
    }

    [Fact]
    public void DragMovesToALitTargetAndPutsBackOtherwise()
    {
        Match.Start("StartOfflineGame");
        Match.Dice(6, 2);
        // In the opening layout row 11 holds player 1's pieces, so player 0 may not pick there.
        Assert.Equal("cannot pick the top piece of 11", TestGame.Run("drag 11 9"));
        // From row 12 a 6 and a 2 light rows 6 and 10. Row 20 is not lit, so the piece goes back
        // and no die is used.
        Assert.Equal("lit: 6 10", TestGame.Run("drag 12 20"));
        TestGame.Run("wait 3");
        Assert.Equal(5, Match.Count(12, 0));
        Assert.All(Match.Round.Dices.Take(2), d => Assert.False(d.isUsed));
        Assert.Equal("lit: 6 10", TestGame.Run("drag 12 6"));
        TestGame.Run("wait 3");
        Assert.Equal(1, Match.Count(6, 0));
        Assert.Equal(4, Match.Count(12, 0));
        Assert.True(Match.Round.Dices.Single(d => d.dicenumbers == 6).isUsed);
        // Only the 2 is left, so the piece on row 6 can reach row 4 and nothing else.
        Assert.Equal("lit: 4", TestGame.Run("drag 6 4"));
    }

    [Fact]
    public void HitSendsASinglePieceToTheBarWhichMustEnterFirst()
    {
        // Player 1 has a single piece on row 9, so the 3 taking row 12 to row 9 hits it and sends
        // it to player 1's bar.
        Match.Start("StartLocal2Player", (12, 2, 0), (9, 1, 1), (5, 2, 0), (2, 2, 1));
        Match.Dice(3, 1);
        TestGame.Run("drag 12 9", "wait 3");
        Assert.Equal(1, Match.Bar(1));
        Assert.Equal(1, Match.Count(9, 0));
        // The 1 moves the second piece from row 12 to row 11, which uses both dice before the turn
        // is finished.
        TestGame.Run("drag 12 11", "wait 3", "click playerUI0/finishTurn", "wait 2");
        Assert.Equal(1, Match.Round.currentPlayerID);
        Match.Dice(5, 3);
        // While player 1 has a piece on the bar, none of its pieces on the board can be picked.
        Assert.Equal("cannot pick the top piece of 2", TestGame.Run("drag 2 5"));
        // Entering from the bar, a 3 reaches row 2 and a 5 reaches row 4. Only the first output
        // line is the drag's own answer.
        Assert.Equal("lit: 2 4", TestGame.Run("drag bar 4", "wait 3").Split('\n')[0]);
        Assert.Equal(0, Match.Bar(1));
        Assert.Equal(1, Match.Count(4, 1));
    }

    [Fact]
    public void UndoOfAnEntryPutsThePieceBackOnItsBar()
    {
        Match.Start("StartLocal2Player", (12, 2, 0), (9, 1, 1), (5, 2, 0), (2, 2, 1));
        Match.Dice(3, 1);
        TestGame.Run("drag 12 9", "wait 3", "drag 12 11", "wait 3", "click playerUI0/finishTurn", "wait 2");
        Match.Dice(5, 3);
        // The undo is clicked on player 1's panel, because it is that player's turn.
        TestGame.Run("drag bar 4", "wait 3", "click playerUI1/undo", "wait 3");
        Assert.Equal(1, Match.Bar(1));
        Assert.Equal(0, Match.Count(4, 1));
        // After the undo no real die counts as used. Placeholder entries of -1 are left out of the
        // check.
        Assert.DoesNotContain(Match.Round.Dices, d => d.isUsed && d.dicenumbers != -1);
        // The 3 is still free, so the piece can enter on row 2 instead.
        Assert.Equal("lit: 2 4", TestGame.Run("drag bar 2", "wait 3").Split('\n')[0]);
        Assert.Equal(0, Match.Bar(1));
    }

    [Fact]
    public void BearingOffOnlyWithAllPiecesHome()
    {
        Match.Start("StartOfflineGame", (3, 2, 0), (8, 1, 0), (20, 2, 1));
        Match.Dice(6, 5);
        // Player 0 still has a piece on row 8, outside rows 0 to 5, so bearing off is not lit and
        // the pieces on row 3 stay.
        Assert.DoesNotContain("off", TestGame.Run("drag 3 off"));
        TestGame.Run("wait 3");
        Assert.Equal(2, Match.Count(3, 0));
        // The 6 brings the piece from row 8 to row 2, so every piece of player 0 is home and the
        // remaining 5 can bear one off from row 3.
        TestGame.Run("drag 8 2", "wait 3");
        Assert.Equal("lit: off", TestGame.Run("drag 3 off"));
        TestGame.Run("wait 3");
        Assert.Equal(1, Match.Off(0));
    }

    [Fact]
    public void UndoTakesBackTheMoveAndItsHit()
    {
        Match.Start("StartOfflineGame", (12, 2, 0), (9, 1, 1), (5, 2, 0), (2, 2, 1));
        Match.Dice(3, 1);
        TestGame.Run("drag 12 9", "wait 3");
        // The undo button appears only after a move has been made.
        Assert.Contains("button playerUI0/undo", Commands.Show());
        TestGame.Run("click playerUI0/undo", "wait 3");
        Assert.Equal(2, Match.Count(12, 0));
        Assert.Equal(1, Match.Count(9, 1));
        Assert.Equal(0, Match.Bar(1));
        // The die used for the undone move is free again.
        Assert.False(Match.Round.Dices.Single(d => d.dicenumbers == 3).isUsed);
        // With nothing left to undo, the button is hidden again.
        Assert.DoesNotContain("undo", Commands.Show());
    }

    [Fact]
    public void FinishShowsWhenDiceAreUsedAndTurnEndsWithNoMove()
    {
        Match.Start("StartOfflineGame", (12, 2, 0), (5, 2, 0), (2, 2, 1), (20, 2, 1));
        Match.Dice(3, 1);
        // The finish button stays hidden while dice are still unused.
        Assert.DoesNotContain("finishTurn", Commands.Show());
        TestGame.Run("drag 12 9", "wait 3", "drag 12 11", "wait 3");
        Assert.Contains("button playerUI0/finishTurn", Commands.Show());
        TestGame.Run("click playerUI0/finishTurn", "wait 1");
        Assert.Equal(1, Match.Round.currentPlayerID);

        // In this second layout player 1 holds rows 0 to 4. A double 6 has no move for player 0:
        // row 6 to row 0 is blocked, and row 5 cannot bear off while pieces sit on row 6. So the
        // turn passes without a finish click.
        Match.Start("StartOfflineGame", (6, 2, 0), (5, 2, 0), (0, 2, 1), (1, 2, 1), (2, 2, 1), (3, 2, 1), (4, 2, 1));
        Match.Dice(6, 6);
        TestGame.Run("wait 1.5");
        Assert.Equal(1, Match.Round.currentPlayerID);
    }

    [Fact]
    public void ComputerPlaysItsBestScoredMovesAndFinishes()
    {
        // With a double 6 player 0 cannot move, because row 6 is held by player 1 and nothing may
        // bear off. So the computer gets the turn after the 2.6-second wait.
        Match.Start("StartOfflineGame", (12, 2, 0), (5, 2, 0), (6, 2, 1), (0, 2, 1));
        Match.Dice(6, 6);
        TestGame.Run("wait 2.6");
        Assert.Equal(1, Match.Round.currentPlayerID);
        var ai = (AIController)MovePieces.instance.Players[1];
        Assert.InRange(ai.difficultyLevel, 0, 2);
        // Twenty seconds let the computer roll, move and finish, which gives the turn back to
        // player 0.
        TestGame.Run("wait 20");
        Assert.Equal(0, Match.Round.currentPlayerID);
        // At least one of the computer's two starting rows must have lost a piece. The four pieces
        // still on the board or bar show that none was borne off.
        Assert.True(Match.Count(6, 1) < 2 || Match.Count(0, 1) < 2);
        Assert.Equal(4, Enumerable.Range(0, 24).Sum(r => Match.Count(r, 1)) + Match.Bar(1));

        // A table that scores every move at -100 or lower still leaves the computer its moves.
        Match.Start("StartOfflineGame", (12, 2, 0), (5, 2, 0), (6, 2, 1), (0, 2, 1));
        // Every score entry in every difficulty level is overwritten.
        foreach (var entry in AIController.instance.difficulty.SelectMany(d => d.score)) entry.score = -100;
        Match.Dice(6, 6);
        // The wait covers both the turn passing and the computer's whole turn, because nothing is
        // checked in between.
        TestGame.Run("wait 22.6");
        Assert.Equal(0, Match.Round.currentPlayerID);
        Assert.True(Match.Count(6, 1) < 2 || Match.Count(0, 1) < 2);
    }

    [Fact]
    public void OnlyTheTopPieceOfARowCanBePicked()
    {
        Match.Start("StartOfflineGame", (0, 2, 0), (5, 2, 0), (20, 2, 1));
        Match.Dice(6, 5);
        var human = (HumanPlayer)MovePieces.instance.Players[0];
        // The row's children run from the bottom up, so the first one is buried and the last one,
        // on top, is the only one that can be picked.
        Assert.False(human.IsPickable(Match.Keeper(0).GetAllChild().First()));
        Assert.True(human.IsPickable(Match.Keeper(0).GetAllChild().Last()));
    }

    [Fact]
    public void TimerShowsLastSecondsAndRunningOutLoses()
    {
        Match.Start("StartOfflineGame");
        // After 48 seconds with no roll, the penalty timer shows a value from 10 to 12.
        TestGame.Run("wait 48");
        Assert.Matches("PenaltyTimer: 1[0-2]", Commands.Show());
        // After 64 seconds in all, the player has lost on time. The new prefs file from
        // Match.Start means the stored loss count is exactly 1.
        TestGame.Run("wait 16");
        string shown = Commands.Show();
        Assert.Contains("WinnerTitle: AI Wins", shown);
        Assert.Equal(1, PlayerPrefs.GetInt("loseCount"));
    }

    [Fact]
    public void EndShowsTheWinPanelAndCountsTheResult()
    {
        // Player 0's last piece is on row 2, so the 6 bears it off and wins the match.
        Match.Start("StartOfflineGame", (2, 1, 0), (20, 2, 1));
        Match.Dice(6, 5);
        // Three seconds cover the move and two more let the win panel open.
        TestGame.Run("drag 2 off", "wait 3", "wait 2");
        string shown = Commands.Show();
        Assert.Contains("WinnerTitle: Player Wins", shown);
        Assert.Contains("User1Name: Player", shown);
        Assert.Contains("User2Name: AI", shown);
        Assert.Contains("Crown1: [crown]", shown);
        // Only the winner's crown is shown.
        Assert.DoesNotContain("Crown2", shown);
        Assert.Contains("User1Image: [avatar0]", shown);
        Assert.Equal(1, PlayerPrefs.GetInt("wonCount"));
        // The restart loads match scene 2 again with the full 15 pieces, not the custom layout.
        TestGame.Run("click RestartButton", "wait 2");
        Assert.Equal(2, EngineHost.sceneIndex);
        Assert.Equal(15, Enumerable.Range(0, 24).Sum(r => Match.Count(r, 0)));
        MovePieces.instance.winner.SetPlayerIDAsWinner(1);
        TestGame.Run("wait 1");
    }

    [Fact]
    public void WinPanelCloseGoesBackToTheMenu()
    {
        Match.Start("StartOfflineGame", (2, 1, 0), (20, 2, 1));
        Match.Dice(6, 5);
        // Closing the win panel goes back to menu scene 1, which shows the win stored by this
        // match.
        TestGame.Run("drag 2 off", "wait 5", "click close", "wait 0.2");
        Assert.Equal(1, EngineHost.sceneIndex);
        Assert.Contains("gameWon: 1", Commands.Show());
    }

    [Fact]
    public void TwoLocalPlayersEachHaveTheirOwnButtons()
    {
        Match.Start("StartLocal2Player");
        Assert.Contains("button playerUI0/RollButon", Commands.Show());
        Match.Dice(6, 2);
        // Player 0 plays the 6 and the 2 from row 12, which uses both dice and shows the finish
        // button.
        TestGame.Run("drag 12 6", "wait 3", "drag 12 10", "wait 3");
        Assert.Contains("button playerUI0/finishTurn", Commands.Show());
        TestGame.Run("click playerUI0/finishTurn", "wait 2");
        string shown = Commands.Show();
        Assert.Contains("button playerUI1/RollButon", shown);
        // Only the player whose turn it is has a roll button.
        Assert.DoesNotContain("button playerUI0/RollButon", shown);
        Match.Dice(5, 3);
        // The 5 takes player 1 from row 11 to row 16, which goes from 3 pieces to 4.
        TestGame.Run("drag 11 16", "wait 3");
        Assert.Equal(4, Match.Count(16, 1));
        Assert.Contains("button playerUI1/undo", Commands.Show());
    }

    [Fact]
    public void PieceLandingAndDicePlayTheirSounds()
    {
        Match.Start("StartOfflineGame");
        // Stdout.During collects the console output of the commands, where sounds show as lines.
        string sounds = Stdout.During(() => TestGame.Run("click RollButon", "wait 4"));
        Assert.Matches("sound dice-roll-[01]", sounds);
        sounds = Stdout.During(() => TestGame.Run("drag 12 " + (12 - Match.Round.Dices[0].dicenumbers), "wait 3"));
        Assert.Matches("sound piece-hit-[01]", sounds);
    }

    [Fact]
    public void SecondPlayerWithoutMovesGetsItsOwnFinishButton()
    {
        // Player 1 has single pieces on rows 17 and 5, and player 0 holds rows 7, 11 and 23 among
        // others.
        Match.Start("StartLocal2Player", (12, 2, 0), (7, 2, 0), (11, 2, 0), (23, 2, 0), (17, 1, 1), (5, 1, 1));
        Match.Dice(1, 2);
        TestGame.Run("drag 12 11", "wait 3", "drag 12 10", "wait 3", "click playerUI0/finishTurn", "wait 2");
        Match.Dice(2, 6);
        // After 17 to 19 the 6 has no move. Rows 11 and 23 hold two of player 0's pieces, and
        // bearing off from 19 is closed while a piece sits on row 5. So player 1 gets its own
        // finish button.
        TestGame.Run("drag 17 19", "wait 3");
        string shown = Commands.Show();
        Assert.Contains("button playerUI1/finishTurn", shown);
        Assert.DoesNotContain("button playerUI0/finishTurn", shown);
    }

    [Fact]
    public void TwoPlayerEndsNameTheRightWinner()
    {
        Match.Start("StartLocal2Player", (2, 1, 0), (20, 2, 1));
        Match.Dice(6, 5);
        TestGame.Run("drag 2 off", "wait 5");
        Assert.Contains("WinnerTitle: Player1 Wins", Commands.Show());

        Match.Start("StartLocal2Player", (12, 2, 0), (20, 2, 1));
        Match.Dice(1, 2);
        // Player 1 never rolls, so its time runs out during the 64 seconds and player 0's side,
        // Player1, wins again.
        TestGame.Run("drag 12 11", "wait 3", "drag 12 10", "wait 3", "click playerUI0/finishTurn", "wait 64");
        Assert.Contains("WinnerTitle: Player1 Wins", Commands.Show());
    }

    [Fact]
    public void TargetsFollowTheDiceBlocksAndHitsAndTheComputerPrefersHelpfulMoves()
    {
        // Player 0 is on rows 12, 5 and 4, and player 1 is on rows 9 (one piece), 8 and 0. The
        // dice are 3 and 4.
        Match.Start("StartOfflineGame", (12, 2, 0), (5, 2, 0), (4, 1, 0), (9, 1, 1), (8, 2, 1), (0, 2, 1));
        Match.Dice(3, 4);
        var from12 = MovePieces.instance.AvailableTargetForPiece(Match.Keeper(12).GetPlayablePiece(0), Match.Round);
        // From row 12, the 3 reaches row 9, where player 1 has one piece. The 4 would reach row 8,
        // which player 1 holds with two.
        Assert.Equal(new[] { 9 }, from12.Select(t => t.FinalRowID));
        Assert.Equal(MovementCategory.GotoDiffColor1Piece, from12[0].category);
        var from5 = MovePieces.instance.AvailableTargetForPiece(Match.Keeper(5).GetPlayablePiece(0), Match.Round);
        // From row 5 the targets are listed in dice order: the 3 gives row 2 and the 4 gives row
        // 1, and both are empty.
        Assert.Equal(new[] { 2, 1 }, from5.Select(t => t.FinalRowID));
        Assert.All(from5, t => Assert.Equal(MovementCategory.GotoEmptyRow, t.category));
        // The same dice with a clockwise round move player 1's piece upward. 9 + 4 = 13 is open,
        // and 9 + 3 = 12 is held by player 0.
        var from9 = MovePieces.instance.AvailableTargetForPiece(Match.Keeper(9).GetPlayablePiece(1), new RoundDataClass { Dices = Match.Round.Dices, isClockwise = true });
        Assert.Equal(new[] { 13 }, from9.Select(t => t.FinalRowID));

        var ai = (AIController)MovePieces.instance.Players[1];
        ai.allMoves = from5.Concat(from12).ToList();
        // The two moves from row 5 come first in the list, so index 2 is the hit from row 12,
        // which the computer picks.
        Assert.Equal(2, ai.GetBestMove());
        // At every difficulty level, leaving, hitting and covering a single piece each score above
        // a move to an empty row.
        foreach (var level in Enumerable.Range(0, ai.difficulty.Length))
            foreach (var helpful in new[] { MovementCategory.ExitingPiece, MovementCategory.GotoDiffColor1Piece, MovementCategory.GotoSameColor1Piece })
                Assert.True(AIController.GetScore(helpful, level) > AIController.GetScore(MovementCategory.GotoEmptyRow, level));
    }
}
