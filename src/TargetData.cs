/*
 * Describes one possible move: destination row, die value spent, category, score, the piece, and
 * the keeper to light.
 */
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

    /// <summary>
    /// Only row and die become -1; category, score, piece and keeper keep their values.
    /// </summary>
    public void Reset()
    {
        FinalRowID = -1;
        DiceNumberUsed = -1;
    }
    public void Copy(TargetData source)
    {
        FinalRowID = source.FinalRowID;
        DiceNumberUsed = source.DiceNumberUsed;
        category = source.category;
        score = source.score;
        this.piece = source.piece;
        this.lightPieceKeeper = source.lightPieceKeeper;

    }

}
