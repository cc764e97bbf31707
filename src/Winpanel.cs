/*
 * Shows the end-of-match result with both players' names and avatars and a crown on the winner,
 * and offers restart or close by loading scene 2 or scene 1. Setup also detaches the online
 * disconnect and connect callbacks, clears the saved room and records the outcome. On the master
 * client it also clears the online-game flag.
 */
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Winpanel : MonoBehaviour
{
    public TextMeshProUGUI WinnerTitle;

    public TextMeshProUGUI User1Name;
    public Image User1Image;
    public TextMeshProUGUI User2Name;
    public Image User2Image;
    public GameObject Crown1;
    public GameObject Crown2;

    public Button RestartButton;

    // Start is called before the first frame update
    void Start()
    {
        // Restart is offered only when not connected to Photon.
        RestartButton.interactable = !PhotonNetwork.IsConnected;
    }

    public void SetTitle(string str)
    {
        WinnerTitle.text = str + " Wins";
    }


    public void RestartGame()
    {
        SceneManager.LoadScene(2);

    }

    public void close()
    {
        SceneManager.LoadScene(1);

    }

    public void Setup(string localuser, string opp, int localuserAvatarId, int oppAvatarId, bool isMe,string from)
    {
        if (OnlineTurnController.Instance.inOnlineGame)
        {
            PhotonHandlerBackgammon.onDisconnected = null;
            PhotonHandlerBackgammon.onConnectedToMaster = null;
        }

        // Runs after the callback reset above, which needs the flag still set; only the master
        // client clears the flag.
        if(OnlineTurnController.Instance.inOnlineGame && PhotonNetwork.IsMasterClient)
        {
            OnlineTurnController.Instance.inOnlineGame = false;
        }


        User1Name.text = localuser;
        User1Image.sprite = ServerHandler.GetClass<GetownDataApi>().GetAvatar(localuserAvatarId);
        User2Name.text  = opp;
        User2Image.sprite = ServerHandler.GetClass<GetownDataApi>().GetAvatar(oppAvatarId);

        SetTitle(isMe ? localuser : opp);


        Crown1.SetActive(isMe);
        Crown2.SetActive(!isMe);

        RoomDataKeep.RemoveRoomFromPlayerPrefs();

        UserDataStatus.SetState(isMe);
    }
}
