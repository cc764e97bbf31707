/// <summary>
/// Categories a piece move falls into, including NotDetected and UnDo.
/// </summary>
public enum MovementCategory
{
    NotDetected,
    ExitingPiece,
    GotoSameColor1Piece,
    GotoSameColorLotPiece,
    GotoDiffColor1Piece,
    GotoEmptyRow,
    UnDo
}
