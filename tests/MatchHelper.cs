/*
 * Drives a match from the test side. Start launches the game offline with a new prefs file and
 * seed 5, clicks a menu button, and can replace the starting rows before waiting for the board.
 * Dice then puts a chosen roll into the round instead of a thrown one. The other members count
 * pieces on rows, bars and borne-off areas.
 */
using UnityEngine;
using Xunit;

/// <summary>Starts a match from the menu (offline, no relay) and arranges boards and dice.</summary>
public static class Match
{
    public static void Start(string button, params (int row, int count, int player)[] layout)
    {
        var settings = new HostSettings
        {
            Offline = true, RelayPort = ServerFixture.FreePort(), Seed = 5,
            Prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json")
        };
        TestGame.Start(settings);
        TestGame.Run("wait 6", "click " + button);
        if (layout.Length > 0)
        {
            // Every row is zeroed first, so rows that are not in the layout start empty instead of
            // keeping their default pieces.
            foreach (var d in RowController.instance.rowInitData) d.count = 0;
            foreach (var (row, count, player) in layout) RowController.instance.rowInitData[row] = new RowInitData { count = count, PlayerID = player };
        }
        TestGame.Run("wait 2");
    }

    /// <summary>The roll's result, as the dice hand it to the round.</summary>
    public static void Dice(int first, int second)
    {
        // The roll button is switched off so the roll cannot also be clicked while these fixed
        // numbers are used.
        GamePlayUiController.instance.SetRollDiceButton(false);
        MovePieces.instance.roundData.FillDiceNumber(new[] { first, second });
        // Setting the finished flag stands in for the end of the dice animation, so play can go on
        // with the numbers filled in above.
        MovePieces.instance.dicesTosteFinished = true;
        TestGame.Run("wait 0.1");
    }

    public static int Count(int row, int player) => Keeper(row).GetAllChild().Count(p => p.GetComponent<Piece>().playerID == player);
    public static PieceKeeper Keeper(int row) => RowController.instance.RowList[row];
    public static int Bar(int player) => RowController.instance.FinePos[player].GetChildCount();
    public static int Off(int player) => RowController.instance.winnerPos[player].GetChildCount();
    public static RoundDataClass Round => MovePieces.instance.roundData;
}
