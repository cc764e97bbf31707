/*
 * Reads and drives the 24-row match board through the game's singletons. Show lists every
 * non-empty row, each player's bar and off trays, whose turn it is, the rolled dice and any
 * running player timer as text for the show command. Drag imitates a mouse press, move and release
 * by setting Input fields and running Game.Frame between them. It reports which drop lights were
 * on just before the release. Both return early when there is no 24-row board, so outside a match
 * they print nothing or answer "no board".
 */
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>The board in a match: what show prints of it, and the mouse drag of a piece.</summary>
public static class Board
{
    /// <summary>
    /// A match counts as running only once the row controller exists and holds exactly 24 rows.
    /// </summary>
    static bool InMatch => RowController.instance != null && RowController.instance.RowList.Count == 24;

    static string Pieces(PieceKeeper keeper)
    {
        // Collects the owner ID of every child piece, in stacking order, and keeps the list so
        // that each distinct owner can be counted.
        var pieces = keeper.GetAllChild().Select(p => p.GetComponent<Piece>().playerID).ToList();
        // Owners are listed in ascending ID order. For example, children owned 1, 1, 0 print as "1
        // of player 0, 2 of player 1".
        return string.Join(", ", pieces.Distinct().OrderBy(p => p).Select(p => pieces.Count(x => x == p) + " of player " + p));
    }

    public static string Show()
    {
        if (!InMatch) return "";
        var rows = RowController.instance;
        var round = MovePieces.instance.roundData;
        var sb = new StringBuilder("board:\n");
        for (int i = 0; i < 24; i++)
            if (rows.RowList[i].GetChildCount() > 0) sb.Append($"  row {i}: {Pieces(rows.RowList[i])}\n");
        for (int p = 0; p < 2; p++)
            sb.Append($"  player {p}: bar {rows.FinePos[p].GetChildCount()}, off {rows.winnerPos[p].GetChildCount()}\n");
        sb.Append($"  turn: player {round.currentPlayerID}\n");
        // Dice whose number is 0 or below are left out, so unrolled dice print nothing. The scene
        // starts every die at -1.
        sb.Append("  dice: " + string.Join(" ", round.Dices.Where(d => d.dicenumbers > 0).Select(d => d.dicenumbers + (d.isUsed ? " (used)" : ""))) + "\n");
        foreach (var ui in GamePlayUiController.instance.playerUI)
            if (ui.IsTimerEnable())
                sb.Append($"  timer {ui.name}: {(float)typeof(UIPlayer).GetField("remainTime", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui):0.0} s\n");
        return sb.ToString();
    }

    /// <summary>The player who holds the mouse: online the local one, offline the one whose turn it is.</summary>
    static int MouseSide() =>
        MovePieces.instance.Players[0] is OnlineHumanPlayer ? 0 : Mathf.Clamp(MovePieces.instance.roundData.currentPlayerID, 0, 1);

    /// <summary>
    /// The selected piece lives on whichever player type holds the mouse side. A null result means
    /// the press picked nothing.
    /// </summary>
    static GameObject Selected()
    {
        var player = MovePieces.instance.Players[MouseSide()];
        return player is HumanPlayer human ? human.selectedPiece : (player as OnlineHumanPlayer)?.selectedPiece;
    }

    /// <summary>Mouse down on the top piece of FROM (a row or "bar"), moved over TO's drop point
    /// (a row or "off") over a few frames, then up.</summary>
    public static string Drag(string from, string to)
    {
        if (!InMatch) return "no board";
        var rows = RowController.instance;
        int player = MouseSide();
        // "bar" picks the mouse side's FinePos tray. Any other text goes through int.Parse, which
        // throws if the text is not a number.
        var source = from == "bar" ? rows.FinePos[player] : rows.RowList[int.Parse(from)];
        // The last child is the top of the stack.
        var top = source.GetAllChild().LastOrDefault();
        if (top == null) return "no piece on " + from;
        // The cursor aims at the destination's rowPieceGetter point, not at the keeper's own
        // position.
        var target = (to == "off" ? rows.winnerPos[player] : rows.RowList[int.Parse(to)]).rowPieceGetter.transform.position;
        var start = top.transform.position;
        // World x and z become mouse x and y.
        Input.mousePosition = new Vector3(start.x, start.z, 0);
        Input.mouseButton = true;
        Game.Frame();
        // The press needs one frame to be seen. If nothing is selected after it, the button is let
        // go so that no press stays held.
        if (Selected() == null)
        {
            Input.mouseButton = false;
            return "cannot pick the top piece of " + from;
        }
        // Five moves, at 20%, 40%, 60%, 80% and 100% of the way, each followed by a frame.
        for (int step = 1; step <= 5; step++)
        {
            var p = Vector3.Lerp(start, target, step / 5f);
            Input.mousePosition = new Vector3(p.x, p.z, 0);
            Game.Frame();
        }
        // The lights are read while the piece is still held, before the release frame. Any lit
        // tray prints as "off" rather than its ID.
        var lit = rows.RowList.Where(r => r.LightIndicators.activeSelf).Select(r => r.RowId.ToString())
            .Concat(rows.winnerPos.Where(r => r.LightIndicators.activeSelf).Select(r => "off"));
        string result = "lit: " + string.Join(" ", lit);
        Input.mouseButton = false;
        // The up flag is set for exactly one frame and then cleared, so it reads as a single
        // release.
        Input.mouseButtonUp = true;
        Game.Frame();
        Input.mouseButtonUp = false;
        return result;
    }
}
