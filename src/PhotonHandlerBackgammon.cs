/*
 * Wraps Photon PUN networking for the backgammon match as one persistent object. Start keeps the
 * first instance across scene loads, takes the nickname and user id from the server's own-user
 * data, and connects with StandardSetting if not already connected. Most Photon callbacks are
 * forwarded to static Action hooks that other game code subscribes to. Some callbacks act on the
 * game UI directly: a failed join, a master-client switch, and the finish, shutdown and start
 * events handled in OnEvent. Random matchmaking falls back to creating a two-player room, and
 * shared room state is kept as string custom properties keyed by RoomKeys.
 */
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonHandlerBackgammon : MonoBehaviourPunCallbacks, IInRoomCallbacks, IMatchmakingCallbacks, ILobbyCallbacks, IOnEventCallback
{
    /// <summary>
    /// Set by the first copy to run Start; any later copy destroys itself, so this always points at
    /// the surviving object.
    /// </summary>
    public static PhotonHandlerBackgammon instance;
    /// <summary>
    /// Set to false while a connection is started from Start and to true in OnConnectedToMaster;
    /// OnDisconnected does not change it.
    /// </summary>
    public bool isConected = false;
    public string nickName;
    /// <summary>
    /// Static hooks raised from the matching callbacks below. They are invoked through ?. or a null
    /// check, so having no subscriber does nothing.
    /// </summary>
    public static Action onJoinedRoom;
    public static Action onCreatedRoom;
    public static Action onDisconnected;
    public static Action onLeft;
    public static Action onjoinedLobby;
    public static Action onConnectedToMaster;
    public static Action<Photon.Realtime.Player> onPlayerLeftRoom;
    public static Action<List<TypedLobbyInfo>> onLobbyStatistic ;
    public static Action<Photon.Realtime.Player> onPlayerEnteredRoom;

    public AppSettings StandardSetting;
    public AppSettings WebGlSetting;
    public AppSettings WebGlSettingOnCloud;
    public List<TypedLobbyInfo> CurrrentlobbyStatistics;

    void Start()
    {
        // A duplicate is destroyed and returns before any Photon setup, so reloading a scene that
        // contains another copy neither reconfigures nor reconnects.
        if (instance != null)
        {
            Debug.Log("PhotonHandlerBackgammon  Destroy(gameObject)", gameObject);
            DestroyImmediate(gameObject);
            return;
        }
        else
        {
            Debug.Log("PhotonHandlerBackgammon start", gameObject);
            DontDestroyOnLoad(gameObject);
            instance = this;
        }

        // The Photon user id is set to the same username as the nickname. It must be set before
        // ConnectToServer, because authentication values are sent when connecting.
        PhotonNetwork.NickName = ServerHandler.GetClass<GetownDataApi>().username;
        PhotonNetwork.AuthValues = new AuthenticationValues();
        PhotonNetwork.AuthValues.UserId = PhotonNetwork.NickName;

        if (!PhotonNetwork.IsConnected)
        {
            // The loading overlay receives a callback that reloads scene index 0;
            // OnConnectedToMaster hides it again.
            Loading.Show(() => { SceneManager.LoadScene(0); });
            isConected = false;
            ConnectToServer();
        }

        
    }

    public void ConnectToServer()
    {
        Debug.Log("PhotonHandlerBackgammon ConnectToServer");
        Debug.Log("Connecting.....");

        PhotonNetwork.ConnectUsingSettings(StandardSetting);
        // Records which settings object was used for the connection.
        usingappsetting = "standard";

    }

  

    public override void OnConnectedToMaster()
    {
        Debug.Log("OnConnectedToServer");
        Loading.Hide();
        isConected = true;
        onConnectedToMaster?.Invoke();
        // A room name stored by RoomDataKeep means a match was in progress, so online play
        // restarts as soon as the master connection is up.
        if (!string.IsNullOrEmpty(RoomDataKeep.GetLastRoom()))
        {
            GameController.instance.startOnlineGame();
        }
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        Debug.LogError("Disconnected cause=" + cause);
        // This if guards only the log line; the hook is invoked by the next line either way.
        if(onDisconnected!=null)
        Debug.LogError("calling ondisconnected");
        onDisconnected?.Invoke();
    }

   

    private void Update()
    {
    }

    public void JoinRandomRoom()
    {
        Debug.Log("JoinRandomRoom");
        PhotonNetwork.JoinRandomRoom();
    }

    public void JoinRoom(string roomName)
    {
        Debug.Log("JoinRoom roomName="+ roomName);
        PhotonNetwork.JoinRoom(roomName);
    }

   

    public override void OnPlayerEnteredRoom(Photon.Realtime.Player newPlayer)
    {
        Debug.Log("OnPlayerEnteredRoom " + newPlayer.NickName);
        if(onPlayerEnteredRoom != null)
        {
            onPlayerEnteredRoom(newPlayer);
        }
    }

    public override void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
    {
        Debug.Log("OnPlayerLeftRoom IsMasterClient=" + PhotonNetwork.IsMasterClient);

        if (onPlayerLeftRoom != null)
        {
            onPlayerLeftRoom(otherPlayer);
        }
    }

    public override void OnPlayerPropertiesUpdate(Photon.Realtime.Player targetPlayer, Hashtable changedProps)
    {
        Debug.Log("OnPlayerPropertiesUpdate");
    }

    /// <summary>
    /// A master-client switch during a match means the other client left the room. The turn timer
    /// is paused and an opponent-disconnected message is shown, with an empty close action. Once a
    /// winner is set, the method returns early so the result screen is left alone.
    /// </summary>
    public override void OnMasterClientSwitched(Photon.Realtime.Player newMasterClient)
    {
        Debug.Log("OnMasterClientSwitched WinnerNickName=" + MovePieces.instance.winner.GetWinner());
        if (MovePieces.instance.winner.HasWinner())
        {
            return;
        }
        UIPlayer.timerPaused = true;

        HUDMessages.instance.ShowMessage(HUDMessagesEnum.OpponentDisconnected, () =>
        {
        }) ;
    }

    public override void OnCreatedRoom()
    {
        Debug.Log("OnCreatedRoom");
        onCreatedRoom?.Invoke();
    }

    public override void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom");
        onJoinedRoom?.Invoke();
    }

    /// <summary>
    /// A failed join to a specific room clears the stored room and shows the result panel as not
    /// won. It uses the local user's name and avatar plus the opponent's values saved in
    /// PlayerPrefs, which default to "" and 0.
    /// </summary>
    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        Debug.Log("OnJoinRoomFailed");

        RoomDataKeep.RemoveRoomFromPlayerPrefs();
        GamePlayUiController.instance.winpanel.Setup(ServerHandler.GetClass<GetownDataApi>().usernameUI,
                PlayerPrefs.GetString("Oppusername", ""), ServerHandler.GetClass<GetownDataApi>().avatarId,
                PlayerPrefs.GetInt("OppAvatarID", 0), false, "OnJoinRoomFailed");
        GamePlayUiController.instance.winpanel.gameObject.SetActive(true);
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        Debug.Log("OnJoinRandomFailed   returnCode=" + returnCode + "    message=" + message);

       

        // A null room name lets the server assign one. PlayerTtl of 30 * 1000 ms keeps a dropped
        // player's slot for 30 seconds, so that player can rejoin the same two-player room.
        RoomOptions roomOptions = new RoomOptions();

        roomOptions.MaxPlayers = 2;
        roomOptions.PlayerTtl = 30 * 1000;

        PhotonNetwork.CreateRoom(null, roomOptions, null, null);
    }

    public override void OnLeftRoom()
    {
        Debug.Log("OnLeftRoom");
        onLeft?.Invoke();

    }

    public override void OnJoinedLobby()
    {
        Debug.Log("OnJoinedLobby");
        onjoinedLobby?.Invoke();
    }

    public enum RoomKeys
    {
        boardData,
        PhotonUserData1,
        PhotonUserData2,
        RoomInitialized,
        PlayerTurn,
        BetValue,
    }

    /// <summary>
    /// The enum member's name becomes the property key, so every client reading with the same
    /// RoomKeys value finds it. The call needs an active room, because CurrentRoom is used
    /// directly.
    /// </summary>
    public void SetRoomCustomProperty(RoomKeys key,string Value)
    {
        var hash = new Hashtable { { key.ToString(), Value } };
        PhotonNetwork.CurrentRoom.SetCustomProperties(hash);

    }

    /// <summary>
    /// Returns "" when the key has never been set; stored values come back through ToString.
    /// </summary>
    public string GetRoomCustomProperty(RoomKeys key)
    {
        if (PhotonNetwork.CurrentRoom.CustomProperties.ContainsKey(key.ToString()))
        {
            return PhotonNetwork.CurrentRoom.CustomProperties[key.ToString()].ToString();
        }
        return "";
    }

    [ContextMenu("ClearPlayerPrefs")]
    public void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Registers this object so OnEvent and the callback interfaces receive calls while it is
    /// enabled; OnDisable removes the registration.
    /// </summary>
    void OnEnable()
    {
        PhotonNetwork.AddCallbackTarget(this);
    }

    void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
    }

    /// <summary>
    /// ReceiverGroup.Others means the sender never gets its own event. SendReliable makes Photon
    /// resend the event until it arrives.
    /// </summary>
    public void RaiseEvent(byte code, object[] content)
    {
        Debug.Log("RaiseEvent "+ code);
        RaiseEventOptions options = new RaiseEventOptions();
        options.Receivers = ReceiverGroup.Others;
        PhotonNetwork.RaiseEvent(code, content, options, SendOptions.SendReliable);
    }

    /// <summary>
    /// Event codes compared in OnEvent. Both clients must use the same numbers for an event to be
    /// recognised.
    /// </summary>
    public const byte PhotonEvent_SendStartGame = 1;
    public const byte PhotonEvent_FinishGame = 2;
    public const byte ShutDown = 3;
    public const byte PhotonEvent_StartGame = 4;


    /// <summary>
    /// Photon delivers every event to this method. Each known code is tested in its own if, and
    /// unmatched codes fall through without effect.
    /// </summary>
    public void OnEvent(ExitGames.Client.Photon.EventData photonEvent)
    {
        byte eventcode = photonEvent.Code;
        if (eventcode == ShutDown)
        {
            Debug.Log("OnEvent ShutDown");
            // The ShutDown payload is expected to be an object[] of strings, which are only logged
            // before the server-finish panel is shown.
            foreach (string item in (object[])photonEvent.CustomData)
            {
                Debug.Log("----OnEvent ShutDown=" + item);
            }
            GamePlayUiController.instance.ServerFinishMatch.SetActive(true);
        }

        if (eventcode == PhotonEvent_FinishGame)
        {
            Debug.Log("OnEvent PhotonEvent_FinishGame");

            // The finish payload is an object[] whose element at index 2 is read as the winner's
            // server id string.
            object[] datas = (object[])photonEvent.CustomData;
            for (int i = 0; i < datas.Length; i++)
            {
                Debug.Log("----OnEvent PhotonEvent_FinishGame[" + i + "]=" + datas[i]);
            }
            MovePieces.instance.winner.SetWinnerServerID( (string)datas[2]);
            RoomDataKeep.RemoveRoomFromPlayerPrefs();

            // Names and avatars come from the two player UI slots, and IsMe decides whether the
            // panel shows a win. The room is left afterwards.
            GamePlayUiController.instance.winpanel.Setup(GamePlayUiController.instance.playerUI[0].userName.text,
                 GamePlayUiController.instance.playerUI[1].userName.text, GamePlayUiController.instance.playerUI[0].AvatarId, GamePlayUiController.instance.playerUI[1].AvatarId, MovePieces.instance.winner.IsMe(),"PhotonEvent_FinishGame");
            GamePlayUiController.instance.winpanel.gameObject.SetActive(true);
            LeaveRoom("server shutdown");
        }

        // Match start is signalled through the OnMatchStart action of the player in slot 0, cast
        // to OnlineHumanPlayer.
        if (eventcode == PhotonEvent_StartGame)
        {
            Debug.Log("--------------------------OnEvent PhotonEvent_StartGame");
            (MovePieces.instance.Players[0] as OnlineHumanPlayer).OnMatchStart?.Invoke();
        }
    }

    /// <summary>
    /// The description is only logged. Passing true leaves the room as an inactive player, which
    /// the room's PlayerTtl allows to rejoin.
    /// </summary>
    public void LeaveRoom(string description)
    {
        Debug.Log("LeaveRoom desc:" + description);
        PhotonNetwork.LeaveRoom(true);
    }
    

    /// <summary>
    /// Sends the winner id as a one-element string array under the finish code to the other clients
    /// only.
    /// </summary>
    public void WinnerApiCaller(int winnerServerID)
    {
        object[] content = new object[] { winnerServerID.ToString() };

        RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        PhotonNetwork.RaiseEvent(PhotonEvent_FinishGame, content, raiseEventOptions, SendOptions.SendReliable);
    }


    /// <summary>
    /// Set to "standard" by ConnectToServer.
    /// </summary>
    public string usingappsetting = "";
}
