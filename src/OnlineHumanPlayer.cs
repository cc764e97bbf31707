/*
 * Runs one networked backgammon player for each PhotonView. The instance this client owns takes
 * slot 0 of MovePieces.instance.Players and the remote one takes slot 1, and each binds to the
 * player UI panel with the same index. The owning client stores its profile as JSON in a room
 * custom property: the master client uses the first slot and the other client the second. Both the
 * profile display and the colour lookup read those properties back. Turns are polled:
 * WaitForGetTurn waits until the room's PlayerTurn property names this owner, then TurnControl
 * runs dice, timer and drag input until roundData.turnFinished, sends ChangePlayer and returns to
 * waiting. Dragged moves are applied locally and mirrored to the other client through
 * OnlineTurnController RPCs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

using Photon.Pun;
using Photon.Realtime;
using Newtonsoft.Json;

public class OnlineHumanPlayer : Player, IMatchmakingCallbacks
{
    public bool isLocal;

    /// <summary>
    /// Targets for the piece being dragged; filled when a piece is picked and cleared by LeavePiece
    /// on every release.
    /// </summary>
    public List<TargetData> possiblemoves;
    Vector3 pos;

    public GameObject selectedPiece;
    /// <summary>
    /// Starting value of MovePieces' _finalDistance in lightAllPossibleRow; if that value is
    /// unchanged after the IsNear checks, the code treats it as no row being close enough.
    /// </summary>
    public const float maxDistToRow = 1.8f;
    /// <summary>
    /// Gate checked first in IsPickable; set by AllowPlay once the dice are tossed and cleared by
    /// EndRound.
    /// </summary>
    public bool allowPlay;
    public Vector3 initpos;
    public PhotonView pv;

    public int avatarID;

    public bool hasTurn;
    public int flagId;
    /// <summary>
    /// Stays 0 until a profile is loaded; OnlineTurnController.OnlineGameManager waits while either
    /// player's ServerID is 0.
    /// </summary>
    public int ServerID;

    /// <summary>
    /// Assigned only on the owned instance. A resumed game invokes it at once in Start; a new game
    /// relies on OnlineGameManager invoking it on Players[0].
    /// </summary>
    public Action OnMatchStart;
    HUDMessagesEnum message;
    /// <summary>
    /// Seconds spent polling in WaitForGetTurn; reset to 0 once the turn arrives.
    /// </summary>
    public float WaitTurn;
    public bool UiUpdated;

    /// <summary>
    /// Ownership decides the slot: the local player is always ID 0 and the remote one ID 1. ID must
    /// be set before UI is looked up by that index.
    /// </summary>
    public void Start()
    {
        Debug.Log("OnlineHumanPlayer");
        if (pv.IsMine)
        {

            MovePieces.instance.Players[0] = this;
            ID = 0;
        }
        else
        {
            MovePieces.instance.Players[1] = this;
            ID = 1;
        }


        gameObject.name = "op" + pv.Owner.NickName + (pv.IsMine ? "mine" : "") + (pv.Owner.IsMasterClient ? "Master" : "");

        isLocal = pv.IsMine;


        UI = GamePlayUiController.instance.playerUI[ID];
        UI.UIofPlayer = this;


        if (pv.IsMine)
        {
            // A new game lays out the default board, while a resumed game rebuilds the stored
            // board oriented to this client's colour.
            OnMatchStart = () =>
            {
                if (!OnlineTurnController.Instance.IsResumeGame)
                {
                    //from new game
                    RowController.FillBoard();
                }
                else
                {
                    //from resume game
                    RowController.instance.FillPreviousBoard(AmIWhite());
                }
            };
            if (OnlineTurnController.Instance.IsResumeGame) OnMatchStart();
            // Back in its own turn, which starts again: the board that waited drops that turn's moves.
            if (OnlineTurnController.Instance.IsResumeGame && PhotonHandlerBackgammon.instance.GetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.PlayerTurn) == pv.Owner.NickName)
                pv.RPC("RefillBoardRPC", RpcTarget.Others);

            // Own server id, display name, level and flag come from GetownDataApi; the avatar
            // comes from PlayerPrefs and defaults to 0.
            ServerID = ServerHandler.GetClass<GetownDataApi>().id;

            UserNameUI = ServerHandler.GetClass<GetownDataApi>().usernameUI;


            UI.SetPlayerName(UserNameUI, ServerHandler.GetClass<GetownDataApi>().level.ToString());
            avatarID = PlayerPrefs.GetInt("AvatarId", 0);

            UI.SetAvatar(avatarID);
            flagId = ServerHandler.GetClass<GetownDataApi>().FlagId;

            UI.SetFlag(flagId);

            // The profile is published only for a new game; a resumed game keeps the properties
            // written on first join. isWite is true for the master client, so the room's creator
            // plays white.
            if (!OnlineTurnController.Instance.IsResumeGame)
            {
                var pud = new PhotonUserData()
                {
                    UserID = PlayerPrefs.GetInt("userID", -1),
                    Username = pv.Owner.NickName,
                    AvatarID = avatarID,
                    FlagId = flagId,
                    UsernameUI = UserNameUI,
                    isWite = PhotonNetwork.IsMasterClient,
                    serverID = ServerID,
                    Level=ServerHandler.GetClass<GetownDataApi>().level
                };

                //save on room
                if (PhotonNetwork.IsMasterClient)
                {
                    PhotonHandlerBackgammon.instance.SetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.PhotonUserData1, JsonConvert.SerializeObject(pud));

                }
                else
                {
                    PhotonHandlerBackgammon.instance.SetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.PhotonUserData2, JsonConvert.SerializeObject(pud));

                }

            }
            if (matchMakingPanel.instance != null)
            {
                matchMakingPanel.instance.user1Name.text = UserNameUI;

                matchMakingPanel.instance.User1Image.sprite = ServerHandler.GetClass<GetownDataApi>().GetMyAvatar();


            }
        }

        // Both coroutines start on every instance, but WaitForGetTurn returns after one frame for
        // a remote instance.
        StartCoroutine(UpdateProfile());
        StartCoroutine(WaitForGetTurn());


    }

    /// <summary>
    /// Finds this owner's profile by matching Owner.NickName against the first profile slot and
    /// then the second, and returns its isWite flag. It logs an error and returns false if neither
    /// slot matches. Both slots must already be stored.
    /// </summary>
    public bool AmIWhite()
    {
        var pud = JsonConvert.DeserializeObject<PhotonUserData>(PhotonHandlerBackgammon.instance.GetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.PhotonUserData1));


        if (pud.Username == pv.Owner.NickName)
        {

            return pud.isWite;
        }
        pud = JsonConvert.DeserializeObject<PhotonUserData>(PhotonHandlerBackgammon.instance.GetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.PhotonUserData2));


        if (pud.Username == pv.Owner.NickName)
        {
            return pud.isWite;
        }
        Debug.LogError("AmIWhite can not find me");
        return false;
    }
    
    /// <summary>
    /// After a 0.5 s wait, checks each profile slot once and applies whichever one names this
    /// remote owner. The owned instance never takes data from here, and an empty slot is skipped
    /// without a retry.
    /// </summary>
    IEnumerator UpdateProfile()
    {
        yield return new WaitForSeconds(.5f);

        var pudStr = PhotonHandlerBackgammon.instance.GetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.PhotonUserData1);

        if (!string.IsNullOrEmpty(pudStr))
        {
            PhotonUserData pud = JsonConvert.DeserializeObject<PhotonUserData>(pudStr);

            if (!pv.IsMine && pv.Owner.NickName == pud.Username)
            {
                UpdateUserData(pud);

            }
        }
        pudStr = PhotonHandlerBackgammon.instance.GetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.PhotonUserData2);

        if (!string.IsNullOrEmpty(pudStr))
        {
            PhotonUserData pud = JsonConvert.DeserializeObject<PhotonUserData>(pudStr);

            if (!pv.IsMine && pv.Owner.NickName == pud.Username)
            {
                UpdateUserData(pud);
            }
        }


    }

    /// <summary>
    /// Handles input only on the owned instance during its own turn. The first frame of a press
    /// picks a piece, computes its targets and starts a fresh temporary movement record. Later
    /// frames drag it and update the highlights.
    /// </summary>
    void Update()
    {
        if (!pv.IsMine)
        {
            return;
        }
        if (MovePieces.instance.roundData.currentPlayerID != ID)
        {
            return;
        }
        if (Input.GetMouseButton(0))
        {
            if (selectedPiece == null)
            {
                selectedPiece = SelectPiece();
                if (selectedPiece != null)
                {

                    possiblemoves = MovePieces.instance.AvailableTargetForPiece(selectedPiece, MovePieces.instance.roundData);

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
        // A release or a stopped turn timer both drop the piece. The move goes to whatever
        // MovePieces.targetData holds at that moment, and the opponent is told only when
        // FinalRowID is not -1.
        if (Input.GetMouseButtonUp(0) || !GamePlayUiController.GetPlayerUI().IsTimerEnable())
        {

            if (selectedPiece != null)
            {
                // Both values are read before MoveToTarget runs, so the RPC carries the row the
                // piece left and the row chosen during the drag.
                var fromRowid = selectedPiece.GetComponent<Piece>().belongRow;
                var finalRow=MovePieces.instance.targetData.FinalRowID;
                MovePieces.instance.MoveToTarget(selectedPiece, MovePieces.instance.targetData, false);
                if (finalRow != -1)
                {
                    OnlineTurnController.Instance.RPCMoveToTargetCaller(fromRowid, finalRow);
                }

            }

            LeavePiece();
        }
    }

    /// <summary>
    /// Casts a ray from the main camera through the mouse position and returns the hit object only
    /// if it is pickable, recording its start position in initpos.
    /// </summary>
    public GameObject SelectPiece()
    {

        RaycastHit hit;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
        {
            if (IsPickable(hit.collider.gameObject))
            {
                initpos = hit.collider.gameObject.transform.position;
                return hit.collider.gameObject;
            }

        }
        return null;
    }
    /// <summary>
    /// The piece must belong to the current player and must not sit in rows -2 or -3. If
    /// RowController reports a fine piece, only that piece qualifies. On board rows 0–23, only the
    /// keeper's playable piece (normally the top one) can be taken.
    /// </summary>
    public bool IsPickable(GameObject go)
    {
        if (!allowPlay)
        {
            return false;
        }
        Piece target = go.GetComponent<Piece>();
        if (target == null)
        {
            return false;
        }

        if (target.playerID != MovePieces.instance.roundData.currentPlayerID)
        {
            return false;
        }
        if (target.belongRow == -2 || target.belongRow == -3)
        {
            return false;
        }
        var finePiece = RowController.instance.GetFinePiece(target.playerID);
        if (finePiece != null)
        {
            if (finePiece.GetInstanceID() != go.GetInstanceID())
            {
                return false;
            }

        }
        if (target.belongRow >= 0 && target.belongRow < 24)
        {
            PieceKeeper pk = RowController.instance.RowList[target.belongRow];
            if (go.GetInstanceID() != pk.GetPlayablePiece(target.playerID).GetInstanceID())
            {
                return false;
            }

        }
        return true;
    }

    /// <summary>
    /// Projects the mouse into the world at the screen depth of this player's object, then pins y
    /// to 1 so the dragged piece moves at a fixed height.
    /// </summary>
    public void MovingPiece()
    {
        float dist = Camera.main.WorldToScreenPoint(gameObject.transform.position).z;



        pos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, dist));




        pos.y = 1;

        selectedPiece.transform.position = pos;
    }

    public void LeavePiece()
    {
        RowController.HideAllLights();
        foreach (PieceKeeper pk in RowController.instance.winnerPos)
        {
            pk.TurnLight(false);
        }
        selectedPiece = null;
        possiblemoves.Clear();

    }
    /// <summary>
    /// Clears the old highlights, lights every target keeper and lets IsNear pick the closest
    /// within maxDistToRow. The chosen light is scaled to 1.2. If _finalDistance is still exactly
    /// maxDistToRow, targetData is reset so releasing does not move the piece.
    /// </summary>
    public void lightAllPossibleRow()
    {
        ResetHighlightedRow();
        MovePieces.instance._finalDistance = maxDistToRow;

        foreach (TargetData item in possiblemoves)
        {
            item.lightPieceKeeper.TurnLight(true);
            MovePieces.instance.IsNear(
                item);
        }

        if (MovePieces.instance._lightPosObject != null)
            MovePieces.instance._lightPosObject.transform.localScale = 1.2f * Vector3.one;

        if (MovePieces.instance._finalDistance == maxDistToRow)
            MovePieces.instance.targetData.Reset();
    }
    /// <summary>
    /// Returns the winner positions and every row light to scale 1 and clears _lightPosObject. This
    /// must run before new highlights are applied so that a stale choice does not linger.
    /// </summary>
    public void ResetHighlightedRow()
    {
        PieceKeeper.ResetAllPieceLightsAndScale();
        RowController.instance.winnerPos[0].LightPos.transform.localScale = Vector3.one;
        RowController.instance.winnerPos[1].LightPos.transform.localScale = Vector3.one;
        foreach (PieceKeeper pk in RowController.instance.RowList)
        {
            pk.LightPos.transform.localScale = Vector3.one;
        }
        foreach (PieceKeeper pk2 in RowController.instance.winnerPos)
        {
            pk2.TurnLight(false);
        }
        MovePieces.instance._lightPosObject = null;
    }
    public void AllowPlay()
    {
        allowPlay = true;

    }
    public void EndRound()
    {
        allowPlay = false;
        UI.StopTimer();
    }

    /// <summary>
    /// Waits one frame, stops for remote instances, then polls the PlayerTurn property once a
    /// second until it names this owner.
    /// </summary>
    public IEnumerator WaitForGetTurn()
    {
        yield return null;

        if (!pv.IsMine)
        {
            yield break;

        }

        while (PhotonHandlerBackgammon.instance.GetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.PlayerTurn) != pv.Owner.NickName)
        {

            yield return new WaitForSeconds(1);
            WaitTurn++;


        }
        StartCoroutine(TurnControl());
        WaitTurn = 0;
    }
    /// <summary>
    /// Waits for the matchmaking panel to close, announces the turn to both clients and starts the
    /// countdown on both screens. It then waits for both dice. The owner plays after the toss, and
    /// a roll with no legal moves finishes itself after 1 s. When turnFinished is set it checks for
    /// a win, or hands the turn over and goes back to waiting.
    /// </summary>
    public override IEnumerator TurnControl()
    {
        while (OnlineTurnController.Instance.matchMakingPanelObj.activeInHierarchy)
            yield return null;
        MovePieces.instance.dicesTosteFinished = false;


        hasTurn = true;
        Debug.Log("TurnControl Player " + ID + "  " + pv.Owner.NickName);

        ShowPlayersTurn();




        //roll dice UI
        GamePlayUiController.instance.SetRollDiceButton(true);

        Debug.Log("StartTimer TurnControl");

        StartTimer();

        // Running out of time loses the match: on the owning client the opponent is set as winner
        // and reported to the server.
        GamePlayUiController.GetPlayerUI().StartTimer(()=> { 
        
            if (pv.IsMine)
            {
               
                GamePlayUiController.GetPlayerUI().OnFinishButton();
                MovePieces.instance.dicesTosteFinished = true;
                MovePieces.instance.roundData.TurnFinished();
                MovePieces.instance.winner.SetOpponentAsWinner();
                PhotonHandlerBackgammon.instance.WinnerApiCaller(MovePieces.instance.winner.GetWinnerServerID());
                Debug.Log("player " + pv.Owner.NickName + "time finish");
            }

        },
            MovePieces.instance.maxTime);



        while (DiceController.instance.Dices[0] == null || DiceController.instance.Dices[1] == null)
        {
            yield return null;

        }

        if (!pv.IsMine)
            DiceController.WaitforToastDicesForOpponent();

        playing = true;
        if (pv.IsMine)
        {
            while (!MovePieces.instance.dicesTosteFinished)
            {
                yield return null;

            }

            AllowPlay();



            if (MovePieces.instance.MovementCount() == 0)
            {
                 
                yield return new WaitForSeconds(1);
                GamePlayUiController.GetPlayerUI().OnFinishButton();
                MovePieces.instance.roundData.TurnFinished();
                Debug.Log("TurnControl Player " + ID + " finished cause:  MovementCount= " + MovePieces.instance.MovementCount());
            }
        }
        else
        {
            Debug.Log(pv.Owner.NickName+" wait for movement");
        }
        while (!MovePieces.instance.roundData.turnFinished)
        {
            yield return null;
        }
        Debug.Log("TurnControl Player " + pv.Owner.NickName + "   turnFinished");

        hasTurn = false;
        EndRound();
        EndTimer();
        ListOfMovementcontroller.Getmovement().ClearList();

        // A win ends the loop here, so ChangePlayer is never sent and the turn does not pass.
        if (MovePieces.instance.WinConditionforPlayer(ID))
        {

            Debug.Log("player "+ID+" win condition");
            MovePieces.instance.winner.SetPlayerAsWinner();

            PhotonHandlerBackgammon.instance.WinnerApiCaller(ServerID);

            yield break;
        }

        playing = false;

        pv.RPC("ChangePlayer", RpcTarget.All);

        yield return null;

        // The PlayerTurn change is written by ChangePlayer through a room property, so it can
        // still read the old name just after the RPC. Waiting here stops WaitForGetTurn from
        // restarting this player's turn at once.
        while (PhotonHandlerBackgammon.instance.GetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.PlayerTurn) == pv.Owner.NickName)
        {
            yield return new WaitForSeconds(1);
            Debug.Log("=======Wait for changing plater ",gameObject);
        }
        StartCoroutine(WaitForGetTurn());

    }
    /// <summary>
    /// On the receiving client this player is the remote one and so sits at index 1, which is why
    /// the RPC handlers drive playerUI[1].
    /// </summary>
    public void StartTimer()
    {
        pv.RPC("StartTimerRPC", RpcTarget.Others);




    }
    [PunRPC]
    public void StartTimerRPC()
    {
       
        GamePlayUiController.instance.playerUI[1].StartTimer(null, MovePieces.instance.maxTime);
    }
    public void EndTimer()
    {  
        pv.RPC("EndTimerRPC", RpcTarget.Others);
    }
    [PunRPC]
    public void EndTimerRPC()
    {

        GamePlayUiController.instance.playerUI[1].StopTimer();
    }
    /// <summary>
    /// Runs on every client: each flips currentPlayerID and writes the new owner's nickname to
    /// PlayerTurn, so both clients write the same value.
    /// </summary>
    [PunRPC]
    public void ChangePlayer()
    {
        
        Debug.Log("PunRPCChangePlayer");
        MovePieces.instance.roundData.ChangePlayer();


        OnlineTurnController.Instance.currentTurnName = MovePieces.instance.Players[MovePieces.instance.roundData.currentPlayerID].photonView.Owner.NickName;
       

        PhotonHandlerBackgammon.instance.SetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.PlayerTurn, OnlineTurnController.Instance.currentTurnName);



    }

    /// <summary>
    /// Runs on the receiving client and uses that client's own local player (slot 0) to choose the
    /// colour orientation.
    /// </summary>
    [PunRPC]
    public void RefillBoardRPC()
    {
        RowController.instance.FillPreviousBoard(((OnlineHumanPlayer)MovePieces.instance.Players[0]).AmIWhite());
    }

    public void ShowPlayersTurn()
    {
        pv.RPC("ShowPlayersTurnRPC", RpcTarget.All);
    }
    /// <summary>
    /// pv.IsMine is evaluated on each receiver, so the mover sees the player message and the other
    /// client sees the opponent message. On turn 0 the colour-choice messages are shown instead,
    /// and only the mover's client marks the match as started.
    /// </summary>
    [PunRPC]
    public void ShowPlayersTurnRPC()
    {
        if (pv.IsMine)
        {
            message = MovePieces.instance.turncount == 0 ? HUDMessagesEnum.PlayerChooseColorBlack : HUDMessagesEnum.PlayerIsThinking;


            OnlineTurnController.Instance.IsMatchStarted = true;
        }
        else
        {
            message = MovePieces.instance.turncount == 0 ? HUDMessagesEnum.OpponentChooseColorBlack : HUDMessagesEnum.OpponentIsThinking;
        }

        HUDMessages.instance.ShowMessage(message);
    }


    public override void _OnAllDicesUsed()
    {
        GamePlayUiController.instance.playerUI[ID].SetFinishButton(true);
    }

    public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }

    public override void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
    }

    /// <summary>
    /// Copies a remote profile into this instance and its UI panel, looking the panel up if Start
    /// has not yet done so. It also keeps the opponent's name and avatar in PlayerPrefs.
    /// </summary>
    public void UpdateUserData(PhotonUserData pud)
    {
        UiUpdated = true;
        avatarID = pud.AvatarID;
        if (UI == null)
        {
            UI = GamePlayUiController.instance.playerUI[ID];

        }
        UI.SetAvatar(pud.AvatarID);
        UserNameUI = pud.UsernameUI;



        flagId = pud.FlagId;

        ServerID = pud.serverID;

        UI.SetPlayerName(pud.UsernameUI,pud.Level.ToString());

        UI.SetFlag(flagId);

        PlayerPrefs.SetString("Oppusername", pud.UsernameUI);
        PlayerPrefs.SetInt("OppAvatarID", avatarID);

        if (matchMakingPanel.instance != null)
        {

            matchMakingPanel.instance.UpdatePanel(UserNameUI, ServerHandler.GetClass<GetownDataApi>().GetAvatar(avatarID));
        }

    }
}
