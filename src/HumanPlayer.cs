/*
 * Drives the local mouse player's turn. While the mouse is held, it picks one of the current
 * player's movable pieces with a raycast, drags it over the board and lights every row it may
 * reach; on release it asks MovePieces to move it to the chosen target. TurnControl is the
 * coroutine that frames a turn: it starts the timer, waits for the dice, then waits for the turn
 * to finish, and input is allowed only in between through allowPlay. A temporary movement record
 * in ListOfMovementcontroller is started each time a piece is picked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HumanPlayer : Player
{
    public List<TargetData> possiblemoves;
    Vector3 pos;
    public GameObject selectedPiece;
    /// <summary>
    /// Starting distance for each highlighting pass; if it is still this value after the pass, the
    /// drop has no target.
    /// </summary>
    public const float maxDistToRow = 1.8f;
    public bool allowPlay;

    public Vector3 initpos;
    void Start()
    {
        
        UI = GamePlayUiController.instance.playerUI[ID];
        UI.UIofPlayer = this;
        UI.SetPlayerName(UserNameUI, ServerHandler.GetClass<GetownDataApi>().level.ToString());
    }


    void Update()
    {
        // Input is ignored unless this player owns the round.
        if (MovePieces.instance.roundData.currentPlayerID != ID)
            return;

        if (Input.GetMouseButton(0))
        {
            // The first held frame tries to pick and later frames drag, so a piece is picked once
            // per press.
            if (selectedPiece == null)
            {
                selectedPiece = SelectPiece();

                if (selectedPiece != null)
                {
                    // Legal targets are computed once per pick and reused for highlighting on
                    // every frame of the drag.
                    possiblemoves = MovePieces.instance.AvailableTargetForPiece(selectedPiece, MovePieces.instance.roundData);

                    // A fresh temporary record is started for this pick, holding the piece and the
                    // row it came from.
                    ListOfMovementcontroller.Getmovement().TempmovingDatas = new ListOfMovement.MovingData();


                    ListOfMovementcontroller.GetTemp().targetDataToMove = new TargetData();
                    ListOfMovementcontroller.GetTemp().targetDataToMove.piece = selectedPiece.GetComponent<Piece>();
                    ListOfMovementcontroller.GetTemp().initRowID = selectedPiece.GetComponent<Piece>().belongRow;
                }

            }
            else
            {
                MovingPiece();
                lightAllPossibleRow();
            }
        }
        // A drop happens on mouse release, or as soon as the turn timer is not running, so a piece
        // still being dragged when time runs out is dropped too.
        if (Input.GetMouseButtonUp(0) || !GamePlayUiController.GetPlayerUI().IsTimerEnable())
        {
            if (selectedPiece != null)
            {
                // targetData is whatever the last highlighting pass left; after a pass with no
                // target in range it holds -1 for row and die.
                MovePieces.instance.MoveToTarget(selectedPiece, MovePieces.instance.targetData, false);
            }
            LeavePiece();

        }
    }

    public GameObject SelectPiece()
    {
        // Casts a ray from the cursor through the main camera and returns the hit object only if
        // IsPickable accepts it, remembering the position it stood at.
        RaycastHit ray;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out ray, Mathf.Infinity))
        {
            if (IsPickable(ray.collider.gameObject))
            {
                initpos = ray.collider.gameObject.transform.position;
                return ray.collider.gameObject;
            }
        }
        return null;

    }

    /// <summary>
    /// Checked in order: input allowed, object has a Piece, it belongs to the current player, and
    /// its row is not -2 or -3. If GetFinePiece returns a piece for that player, only that exact
    /// object may be picked.
    /// </summary>
    public bool IsPickable(GameObject go)
    {
        if (!allowPlay)
            return false;

        Piece piece = go.GetComponent<Piece>();
        if (piece == null)
            return false;
        if (piece.playerID != MovePieces.instance.roundData.currentPlayerID)
            return false;
        if (piece.belongRow == -2 || piece.belongRow == -3)
            return false;

        GameObject FinePiece = RowController.instance.GetFinePiece(piece.playerID);
        if (FinePiece != null)
        {
            if (FinePiece.GetInstanceID() != go.GetInstanceID())
            {
                return false;

            }

        }

        // On board rows 0 to 23, only the piece that the row's keeper reports as playable for this
        // player can be picked.
        if (piece.belongRow >= 0 && piece.belongRow < 24)
        {
            PieceKeeper keeper = RowController.instance.RowList[piece.belongRow];


            if (go.GetInstanceID() != keeper.GetPlayablePiece(piece.playerID).GetInstanceID())
            {

                return false;
            }
        }
       




        return true;
    }
    public void MovingPiece()
    {

        // Projects the mouse into the world at the screen depth of this player's own object, then
        // pins the height to 1 before placing the selected piece there.
        var posZ = Camera.main.WorldToScreenPoint(gameObject.transform.position).z;
        pos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, posZ));

        pos.y = 1;
        selectedPiece.transform.position = pos;
    }

    public void LeavePiece()
    {
        RowController.HideAllLights();
        foreach (PieceKeeper keeper in RowController.instance.winnerPos)
        {
            keeper.TurnLight(false);
        }
        selectedPiece = null;
        possiblemoves.Clear();
    }

    /// <summary>
    /// Each frame all legal targets are lit and IsNear runs for each against the shared
    /// _finalDistance; whatever _lightPosObject it leaves is scaled to 1.2.
    /// </summary>
    public void lightAllPossibleRow()
    {
        ResetHighlightedRow();
        MovePieces.instance._finalDistance = maxDistToRow;

        foreach (TargetData res in possiblemoves)
        {
            res.lightPieceKeeper.TurnLight(true);

            MovePieces.instance.IsNear(res);

        }
        if (MovePieces.instance._lightPosObject != null)
        {
            MovePieces.instance._lightPosObject.transform.localScale = 1.2f * Vector3.one;
        }
        // An unchanged _finalDistance is treated as no target in range, so the stored target is
        // cleared to -1.
        if (MovePieces.instance._finalDistance == maxDistToRow)
        {
            MovePieces.instance.targetData.Reset();
        }
    }
    /// <summary>
    /// Runs before each highlighting pass: it returns every row and both winner spots to scale 1,
    /// turns the winner lights off and forgets the previously enlarged light.
    /// </summary>
    public void ResetHighlightedRow()
    {
        PieceKeeper.ResetAllPieceLightsAndScale();

        RowController.instance.winnerPos[0].LightPos.transform.localScale = Vector3.one;
        RowController.instance.winnerPos[1].LightPos.transform.localScale = Vector3.one;
        foreach (PieceKeeper keeper in RowController.instance.RowList)
        {
            keeper.LightPos.transform.localScale = Vector3.one;
        }
        foreach (PieceKeeper keeper in RowController.instance.winnerPos)
        {
            keeper.TurnLight(false);
        }
        MovePieces.instance._lightPosObject = null;
    }
    public void AllowPlay()
    {
        allowPlay = true;

    }
    /// <summary>
    /// Stops input and the turn timer once TurnControl sees the turn end.
    /// </summary>
    public void EndRound()
    {
        allowPlay = false;
        UI.StopTimer();

    }

    public override IEnumerator TurnControl()
    {
        Debug.Log($"TurnControl Player {ID}");
        GamePlayUiController.instance.SetRollDiceButton(true);
        playing = true;

        // On timeout the turn is forced to end and the side that timed out loses: player 0 timing
        // out makes the opponent the winner, and any other ID makes player 0 the winner.
        GamePlayUiController.GetPlayerUI().StartTimer(() =>
        {
            GamePlayUiController.GetPlayerUI().OnFinishButton();
            MovePieces.instance.dicesTosteFinished = true;
            MovePieces.instance.roundData.TurnFinished();
            if (ID == 0)
            {
                MovePieces.instance.winner.SetOpponentAsWinner();
            }
            else
            {
                MovePieces.instance.winner.SetPlayerIDAsWinner(0);
            }
        }
        , MovePieces.instance.maxTime);



        while (!MovePieces.instance.dicesTosteFinished)
        {

            yield return null;
        }

        AllowPlay();
        // With no legal movement after the roll, the turn ends by itself after one second instead
        // of waiting for the player.
        if (MovePieces.instance.MovementCount() == 0)
        {
            yield return new WaitForSeconds(1);
            GamePlayUiController.GetPlayerUI().OnFinishButton();
            MovePieces.instance.roundData.TurnFinished();
            Debug.Log($"TurnControl Player {ID} finished cause:  MovementCount= {MovePieces.instance.MovementCount()}");

        }
        else
            while (!MovePieces.instance.roundData.turnFinished)
                yield return null;
        Debug.Log($"TurnControl Player {ID}   finished ");

        EndRound();
        // The movement history is cleared at the end of every turn, before the win check.
        ListOfMovementcontroller.Getmovement().ClearList();
        if (MovePieces.instance.WinConditionforPlayer(ID))
        {
            Debug.Log($"player {ID} win condition");
            MovePieces.instance.winner.SetPlayerIDAsWinner(ID);
        }

        playing = false;
    }

    /// <summary>
    /// Using every die only enables the finish button; the player still confirms the turn.
    /// </summary>
    public override void _OnAllDicesUsed()
    {
        GamePlayUiController.instance.playerUI[ID].SetFinishButton(true);

    }

    public override void OnPhotonSerializeView(Photon.Pun.PhotonStream stream, Photon.Pun.PhotonMessageInfo info)
    {
    }
}
