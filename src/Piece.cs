/*
 * Represents one checker. Init gives it an owner and a texture, and GotoRowID or SimpleGotoRowID
 * choose a target slot, reparent the piece under it at once, then animate it there. The animation
 * is either a per-frame lerp in Update or a Bezier move queued with BezierController. Row ids 0–23
 * index RowList; -2 and -3 pick winnerPos keepers, -4, 24 and -5 pick FinePos keepers, and -1
 * returns to initpos. Moving onto a row owned by the other player first sends that row's slot-0
 * piece to a FinePos keeper. GotoRowID also writes into the last record of
 * ListOfMovementcontroller; SimpleGotoRowID does not, and always uses Bezier.
 */
using BezierSolution;
using Photon.Pun;
using UnityEngine;

public class Piece : MonoBehaviour
{
    /// <summary>
    /// Row id the piece is counted in; set by each move and by PieceKeeper.SetAllPieceRowID.
    /// </summary>
    public int belongRow;
    public Vector3 targetPos;
    public Vector3 targetRot;
    /// <summary>
    /// Position recorded at Init and after every finished move; a move to row -1 returns here.
    /// </summary>
    public Vector3 initpos;
    public bool goToTargetPosition;
    public bool goToTargetPositionByBezier;
    public int playerID;
    /// <summary>
    /// Only one pending completion callback exists. A new move replaces one that has not fired yet,
    /// and it is cleared after running.
    /// </summary>
    System.Action _onFinished;
    Material mat;
    public int id;

    void Start()
    {
        
    }



    public void Init(int PlayerID,int textureID)
    {
        initpos = transform.position;
        // Reading .material gives this renderer its own material instance, so the texture change
        // affects only this piece.
        mat = GetComponent<MeshRenderer>().material;
        mat.mainTexture = RowController.instance.playerTextures[textureID];
        playerID = PlayerID;
    }

    void Update()
    {
        if (goToTargetPosition)
        {
            // Each frame covers 5% of the remaining distance, so the piece slows as it approaches,
            // and the 0.5 threshold snaps it into place. Starting 10 units away, 10·0.95^n drops
            // below 0.5 after 59 frames.
            transform.position = Vector3.Lerp(transform.position, targetPos, 0.05f);
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(targetRot), 0.5f);
            if (Vector3.Distance(transform.position, targetPos) < 0.5f)
            {
                transform.position = targetPos;
                goToTargetPosition = false;
                initpos = targetPos;
                SoundDatabase.instance.PieceHitBoard();
                _onFinished?.Invoke();
                _onFinished = null;
            }
        }
    }

    public void SimpleGotoRowID(int rowid,bool autoMovement, System.Action finished = null)
    {
        Debug.Log("SimpleGotoRowID" + rowid);
        // The target rotation is read before MoveTo, because MoveTo sets only position, row and
        // parent. The -4 and -5 branches keep whatever targetRot was last set.
        if (rowid == -2)
        {
            targetRot = RowController.instance.winnerPos[0].GetNextFreeRotation();
            MoveTo(RowController.instance.winnerPos[0], -2);
        }
        else if (rowid == -3)
        {
            targetRot = RowController.instance.winnerPos[1].GetNextFreeRotation();
            MoveTo(RowController.instance.winnerPos[1], -3);
        }
        else if (rowid == -4 || rowid == 24)
        {
            // -4 and 24 both lead to FinePos[0] with belongRow 24; -5 leads to FinePos[1] with
            // belongRow -1.
            MoveTo(RowController.instance.FinePos[0], 24);
        }
        else if (rowid == -5)
        {
            MoveTo(RowController.instance.FinePos[1], -1);
        }
        else if (rowid == -1)
        {
            // Only the target changes; the parent and belongRow stay as they were.
            targetPos = initpos;
        }
        else
        {
            int rowPlayerID = RowController.instance.RowList[rowid].GetRowPlayerID();
            // A row owned by another player (owner not -1) is a hit. That row's slot-0 piece goes
            // to FinePos[0] for player 0 or FinePos[1] for player 1, and it goes through the
            // recording GotoRowID.
            if (rowPlayerID != playerID&& rowPlayerID != -1)
            {
                Debug.Log("********* hit");
                Piece piece = RowController.instance.RowList[rowid].getLastPiece();
                if(piece.playerID==0)
                    piece.GotoRowID(-4, true, null);
                else if (piece.playerID == 1)
                    piece.GotoRowID(-5, true, null);
            }
            
            // This runs after the hit piece was reparented away, so the freed slot 0 is the one
            // picked here.
            targetPos = RowController.instance.RowList[rowid].GetNextFreePosition();
            targetRot = RowController.instance.RowList[rowid].GetNextFreeRotation();
            belongRow = rowid;

            int posid= RowController.instance.RowList[rowid].GetNextFreePositionId();
            // Reparenting right away marks the slot as taken, so a second move to this row during
            // the animation picks the next slot.
            transform.SetParent(RowController.instance.RowList[rowid].positions[posid].transform);

        }


        _onFinished = finished;

        // The undo button is disabled as soon as an animated move starts.
        GamePlayUiController.GetPlayerUI().SetUndoButton(false);



        // On arrival the caller's callback runs first, then the piece snaps to the target and
        // initpos is updated.
        BezierController.instance.bezierMovingData.Add(
            new BezierController.BezierMovingData(transform.position, targetPos, gameObject,
            () =>
            {
                _onFinished?.Invoke();
                _onFinished = null;
                transform.position = targetPos;
                initpos = targetPos;
                goToTargetPositionByBezier = false;
                SoundDatabase.instance.PieceHitBoard();
            }, transform.eulerAngles,targetRot));

    }


    public void GotoRowID(int rowid,bool autoMovement, System.Action finished = null)
    {
        if (rowid == -2)
        {
            targetRot = RowController.instance.winnerPos[0].GetNextFreeRotation();
            // Keeps the target rotation in the last movement record alongside the move itself.
            ListOfMovementcontroller.Getmovement().GetLastMovingRecord().targetRot = targetRot;
            MoveTo(RowController.instance.winnerPos[0],-2);
        }
        else if (rowid == -3)
        {
            targetRot = RowController.instance.winnerPos[1].GetNextFreeRotation();
            ListOfMovementcontroller.Getmovement().GetLastMovingRecord().targetRot = targetRot;
            MoveTo(RowController.instance.winnerPos[1], -3);
        }
        else if (rowid == -4 || rowid == 24)
        {
            MoveTo(RowController.instance.FinePos[0], 24);
        }
        else if (rowid == -5)
        {
            MoveTo(RowController.instance.FinePos[1], -1);
        }
        else if (rowid == -1)
        {
            targetPos = initpos;
        }
        else
        {
            int rowPlayerID = RowController.instance.RowList[rowid].GetRowPlayerID();
            if (rowPlayerID != playerID && rowPlayerID != -1)
            {
                Debug.Log("********* hit");
                Piece piece = RowController.instance.RowList[rowid].getLastPiece();
                // The hit is chained onto the last movement record as a follow-up movement.
                // DiceNumberUsed is -1, initRowID is the hit piece's current row, and FinalRowID
                // is -4 or -5 to match where the piece is sent.
                ListOfMovement.MovingData nextAutomate = ListOfMovementcontroller.Getmovement().GetLastMovingRecord();
                nextAutomate.nextMovement = new ListOfMovement.MovingData();
                
                nextAutomate.hasNextMovement = true;
                nextAutomate.nextMovement.targetDataToMove = new TargetData();
                nextAutomate.nextMovement.targetDataToMove.piece = piece;
                nextAutomate.nextMovement.targetDataToMove.DiceNumberUsed = -1;
                nextAutomate.nextMovement.initRowID = piece.belongRow;
                if (piece.playerID == 0)
                {
                    nextAutomate.nextMovement.targetDataToMove.FinalRowID = -4;
                    piece.GotoRowID(-4, true, null);
                }
                else if (piece.playerID == 1)
                {
                    nextAutomate.nextMovement.targetDataToMove.FinalRowID = -5;
                    piece.GotoRowID(-5, true, null);
                }
            }

            targetPos = RowController.instance.RowList[rowid].GetNextFreePosition();
            targetRot = RowController.instance.RowList[rowid].GetNextFreeRotation();
            ListOfMovementcontroller.Getmovement().GetLastMovingRecord().targetRot = targetRot;
            belongRow = rowid;

            int posid = RowController.instance.RowList[rowid].GetNextFreePositionId();
            transform.SetParent(RowController.instance.RowList[rowid].positions[posid].transform);
        }


        _onFinished = finished;

        // Without autoMovement the lerp in Update drives the move. With it, the move is queued as
        // a Bezier animation and undo is disabled.
        if (!autoMovement)
        {
            goToTargetPosition = true;
        }
        else
        {
            GamePlayUiController.GetPlayerUI().SetUndoButton(false);

            BezierController.instance.bezierMovingData.Add( 
                new BezierController.BezierMovingData(transform.position, targetPos, gameObject,
                ()=>
                {
                    _onFinished?.Invoke();
                    _onFinished = null;
                    transform.position = targetPos;
                    initpos = targetPos;
                    goToTargetPositionByBezier = false;
                    SoundDatabase.instance.PieceHitBoard();
                }, transform.eulerAngles, targetRot));
        }
    }

   

    /// <summary>
    /// Fills the keeper's first free slot: sets position, row and parent but leaves targetRot
    /// unchanged.
    /// </summary>
    void MoveTo(PieceKeeper pieceKeeper,int row)
    {
        targetPos = pieceKeeper.GetNextFreePosition();
        belongRow = row;
        
       int posid= pieceKeeper.GetNextFreePositionId();
        transform.SetParent(pieceKeeper.positions[posid].transform);
    }
}
