using UnityEngine;

[System.Serializable]
public class TargetData
{

    public int FinalRowID;
    public int DiceNumberUsed;
    public MovementCategory category;
    public int score;
    public Piece piece;

    /// <summary>
    /// this pieceKeeper is a target for possible moving for humanPlayer
    /// </summary>
    public PieceKeeper lightPieceKeeper;

    public void Reset()
    {
        FinalRowID = -1;
        DiceNumberUsed = -1;
    }
    public void Copy(TargetData dest)
    {
        FinalRowID = dest.FinalRowID;
        DiceNumberUsed = dest.DiceNumberUsed;
        category = dest.category;
        score = dest.score;
        this.piece = dest.piece;
        this.lightPieceKeeper = dest.lightPieceKeeper;

    }

}
