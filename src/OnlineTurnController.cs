/*
 * Keeps the last room name in PlayerPrefs so that a later launch can rejoin it, and coordinates
 * the online match through Photon. At start it either shows the opponent search or, when a room is
 * saved, marks the game as a resume and rejoins. Matchmaking callbacks spawn the player prefab
 * after joining. When the other player enters, they make the master client start
 * OnlineGameManager, which either resyncs the turn of an already initialised room or waits for
 * both players and their server IDs. It then broadcasts the start, fills the board and names the
 * master as first player. Move, turn-finished and turn-name RPCs keep both boards in step.
 */
using System.Collections;

using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
/// <summary>
/// Stores the room name under the "roomId" key; GetLastRoom returns an empty string when nothing is
/// saved.
/// </summary>
public class RoomDataKeep
{
    public static void SaveRoom()
    {
        PlayerPrefs.SetString("roomId", PhotonNetwork.CurrentRoom.Name);
    }
    public static void RemoveRoomFromPlayerPrefs()
    {
        PlayerPrefs.DeleteKey("roomId");
    }
    public static string GetLastRoom()
    {
        return PlayerPrefs.GetString("roomId","");
       

    }

}



public class OnlineTurnController : MonoBehaviour
{
    public static OnlineTurnController Instance;
    /// <summary>
    /// Static, so the instance methods that send RPCs depend on Start having run first.
    /// </summary>
    public static PhotonView pv;

    public GameObject onLineAgentPrefab;

    public bool inOnlineGame;


    /// <summary>
    /// The nickname of the player whose turn it is; IsMyturn compares it with the local nickname.
    /// </summary>
    public string currentTurnName;

    public GameObject SarchforOpponent;
    public bool IsResumeGame;
    public GameObject matchMakingPanelObj;

    public bool IsMatchStarted;

    /// <summary>
    /// A saved room alone decides whether this is a resumed game. In that case the callbacks are
    /// registered before JoinRoom so the join callback is in place when the join completes.
    /// </summary>
    void Start()
    {
        Debug.Log("OnlineTurnController start");
        inOnlineGame = false;
        pv = GetComponent<PhotonView>();
        Instance = this;



        if (string.IsNullOrEmpty(RoomDataKeep.GetLastRoom()))
        {
            IsResumeGame = false;
            SarchforOpponent.SetActive(GameController.instance.isOnlineGame);
            return;
        }
        IsResumeGame = true;
        PhotonMatchmakingCallbacksInit();

        PhotonHandlerBackgammon.instance.JoinRoom(RoomDataKeep.GetLastRoom());




    }

    public void InitOnlineGame()
    {

        // Photon instantiates the prefab by name on every client in group 0, giving each client
        // its own networked player object.
        PhotonNetwork.Instantiate(onLineAgentPrefab.name, Vector3.zero, Quaternion.identity, 0);
    }

    [ContextMenu("Start Online Match")]
    public void PhotonMatchmakingCallbacksInit()
    {
        // Each join spawns this client's player, unpauses the timers and saves the room name, so a
        // later launch resumes this room.
        PhotonHandlerBackgammon.onJoinedRoom = () =>
        {
            Debug.Log("onJoinedRoom"+PhotonNetwork.CurrentRoom.PlayerCount);

            InitOnlineGame();
            inOnlineGame = true;
            RoomDataKeep.SaveRoom();
            UIPlayer.timerPaused = false;




        };
        PhotonHandlerBackgammon.onCreatedRoom = () =>
        {
        };
        // Pauses the timers and shows a 30-second prompt whose options either reconnect with the
        // stored settings or resign the game.
        PhotonHandlerBackgammon.onDisconnected = () =>
        {
            Debug.Log("onDisconnected");

            UIPlayer.timerPaused = true;
            inOnlineGame = false;
            HUDMessages.instance.ShowmyselfDisconnected(30, () =>
            {
                PhotonNetwork.ConnectUsingSettings();

            }, () =>
            {
                GamePlayUiController.instance.GameResign();
            });



        };
        PhotonHandlerBackgammon.onLeft = () =>
        {
            inOnlineGame = false;

        };
        // Also runs when an opponent comes back. The room is hidden from matchmaking, and only the
        // master client stores the bet and starts OnlineGameManager.
        PhotonHandlerBackgammon.onPlayerEnteredRoom = (player) =>
        {
            HUDMessages.instance.OpponentBackToGame();

            Debug.Log("onPlayerEnteredRoom " + player.NickName);
            UIPlayer.timerPaused = false;
  

            PhotonNetwork.CurrentRoom.IsVisible = false;

            inOnlineGame = true;

            if (PhotonNetwork.IsMasterClient)
            {


                PhotonHandlerBackgammon.instance.SetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.BetValue, GameController.instance.bet.ToString());

                StartCoroutine(OnlineGameManager());


            }


        };
        // Nothing happens if the win panel is already shown or a winner exists. Otherwise, after
        // the message, the player whose nickname matches this client is reported as winner by its
        // ServerID.
        PhotonHandlerBackgammon.onPlayerLeftRoom = (player) =>
        {
            if (GamePlayUiController.instance.winpanel.gameObject.activeInHierarchy) { return; }
            Debug.Log("onPlayerLeftRoom WinnerNickName=" + MovePieces.instance.winner.GetWinner());
            if (MovePieces.instance.winner.HasWinner()) { return; }
            UIPlayer.timerPaused = true;
            HUDMessages.instance.ShowMessage(HUDMessagesEnum.OpponentDisconnected,()=> {
                int serverID;
                if (MovePieces.instance.Players[0].photonView.Owner.NickName == PhotonNetwork.NickName)
                {
                    serverID = ((OnlineHumanPlayer)MovePieces.instance.Players[0]).ServerID;
                }
                else
                {
                    serverID = ((OnlineHumanPlayer)MovePieces.instance.Players[1]).ServerID;
                }

                PhotonHandlerBackgammon.instance.WinnerApiCaller(serverID);
                GamePlayUiController.instance.winpanel.gameObject.SetActive(true);
            });


        };

        
    }


    /// <summary>
    /// Every client maps the nickname to a player ID. Only the master writes PlayerTurn, which then
    /// starts WaitForGetTurn for that player.
    /// </summary>
    [PunRPC]
    public void SetFirstPlayer(string Nickname)
    {

        Debug.Log("PunRPCSetFirstPlayer "+ Nickname);
        foreach (Player p in MovePieces.instance.Players)
        {

            if (((OnlineHumanPlayer)p).pv.Owner.NickName== Nickname)
            {

                MovePieces.instance.roundData.currentPlayerID = p.ID;
            }
        }
        
        currentTurnName = Nickname;

        if (PhotonNetwork.IsMasterClient)
        {
            PhotonHandlerBackgammon.instance.SetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.PlayerTurn, currentTurnName);
        }



    }

    [PunRPC]
    public void MatchMakingHandler()
    {
        StartCoroutine(MatchMakingHandlerIE());

    }


    /// <summary>
    /// Sends the same RPC as a normal move, so the opponent applies the row pair exactly as given.
    /// </summary>
    public void UndoRpcCaller(int from,int toRowId)
    {
        pv.RPC("RPCMoveToTarget", RpcTarget.Others, from, toRowId);

    }
    public void RPCMoveToTargetCaller(int from,int toRowId)
    {
        Debug.Log("RPCMoveToTargetCaller " + from +"  "+ toRowId);
        pv.RPC("RPCMoveToTarget", RpcTarget.Others,from,toRowId);

    }
  

    [PunRPC]
    public void RPCMoveToTarget(int fromRow, int finalrow)
    {
        Debug.Log("RPCMoveToTarget " + fromRow + "  " + finalrow);
        MovePieces.instance.SimpleMoveToTargetforOpponent(fromRow, finalrow);

    }

    /// <summary>
    /// Ends the current turn on the receiving client; TurnControl's wait loop on turnFinished then
    /// proceeds.
    /// </summary>
    [PunRPC]
    public void RPCOnlineTurnFinished()
    {
        Debug.Log("  RPCOnlineTurnFinished ");
        MovePieces.instance.roundData.turnFinished = true;
        GamePlayUiController.instance.HideDiceUI();
    }

  

    public static bool IsMyturn()
    {
        return Instance.currentTurnName == PhotonNetwork.NickName;
    }

    public void UpdatecurrentTurnName()
    {
        
        pv.RPC("GetcurrentTurnNameRPC",RpcTarget.All);
    }
    /// <summary>
    /// Reads PlayerTurn from the room. Any value that does not match Players[0], including an empty
    /// one, gives the turn to Players[1].
    /// </summary>
    [PunRPC]
    public void GetcurrentTurnNameRPC()
    {
        Debug.Log("OnlineGameManager back to game");
        Debug.Log(" GetcurrentTurnNameRPC PlayerTurn=" + PhotonHandlerBackgammon.instance.GetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.PlayerTurn));
        currentTurnName = PhotonHandlerBackgammon.instance.GetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.PlayerTurn);


        if (MovePieces.instance.Players[0].photonView.Owner.NickName == currentTurnName)
        {
            MovePieces.instance.roundData.currentPlayerID = MovePieces.instance.Players[0].ID;
            Debug.Log("GetcurrentTurnNameRPC turn is for "+ MovePieces.instance.Players[0].photonView.Owner.NickName);

        }
        else
        {
            MovePieces.instance.roundData.currentPlayerID = MovePieces.instance.Players[1].ID;
            Debug.Log("GetcurrentTurnNameRPC turn is for " + MovePieces.instance.Players[1].photonView.Owner.NickName);

        }

    }

    /// <summary>
    /// Master-only. If RoomInitialized is already set, the room is being rejoined, so only the turn
    /// is resynced. Otherwise it waits for both players and their server IDs before sending the
    /// start event with bet, room name, and the server IDs of Players[0] and Players[1].
    /// RoomInitialized is set last.
    /// </summary>
    IEnumerator OnlineGameManager()
    {
        yield return null;

        while (!PhotonNetwork.IsConnected)
            yield return null;

        yield return new WaitForSeconds(.5f);

        if (PhotonHandlerBackgammon.instance.GetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.RoomInitialized) != "")
        {

            UpdatecurrentTurnName();
            yield break;

        }

        while(MovePieces.instance.Players[0] == null || MovePieces.instance.Players[1] == null)
        {
            Debug.Log("----------MovePieces.instance.Players"  );
            yield return null;
        }


        while( ((OnlineHumanPlayer) MovePieces.instance.Players[0]).ServerID==0 || ((OnlineHumanPlayer)MovePieces.instance.Players[1]).ServerID == 0)
        {
            Debug.Log("----------MovePieces.instance.Players.ServerID==0");
            yield return null;
        }

        object[] datacont = { GameController.instance.bet.ToString(), PhotonNetwork.CurrentRoom.Name,((OnlineHumanPlayer)MovePieces.instance.Players[0]).ServerID.ToString(), ((OnlineHumanPlayer)MovePieces.instance.Players[1]).ServerID.ToString() };

        RaiseEventOptions options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
        PhotonNetwork.RaiseEvent(PhotonHandlerBackgammon.PhotonEvent_SendStartGame, datacont, options, ExitGames.Client.Photon.SendOptions.SendReliable);








        Debug.Log("----------------startmatch");
        PhotonHandlerBackgammon.instance.RaiseEvent(PhotonHandlerBackgammon.PhotonEvent_StartGame, new object[] { "" });
        (MovePieces.instance.Players[0] as OnlineHumanPlayer).OnMatchStart?.Invoke();
        pv.RPC("MatchMakingHandler", RpcTarget.All);

        // The master's own nickname is sent, so the master client always moves first in a new
        // game.
        pv.RPC("SetFirstPlayer", RpcTarget.All, PhotonNetwork.NickName);

        MovePieces.instance.winner.ClearWinnerName();
        PhotonHandlerBackgammon.instance.SetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.RoomInitialized, "true");


        Debug.Log("GameManager started");

    }

    /// <summary>
    /// Uses realtime seconds, so the 3 s delay before hiding the search panel ignores
    /// Time.timeScale.
    /// </summary>
    IEnumerator MatchMakingHandlerIE()
    {
        yield return new WaitForSecondsRealtime(3f);

        SarchforOpponent.SetActive(false);


    }
}
