/*
 * Drives the matchmaking screen: the local player's name and avatar, a spinning search icon while
 * looking, and the opponent's name and picture once UpdatePanel is called. SearchAgain first
 * leaves any current Photon room, chaining reconnect and SearchAgainReady through
 * PhotonHandlerBackgammon's static callbacks. SearchAgainReady then registers matchmaking
 * callbacks and joins a random room. CancelSearch clears those callbacks and loads scene 1, either
 * at once or after the room is left. A coroutine refreshes the count of other connected players
 * every half second.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;

public class matchMakingPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Start to the panel that ran it last; UpdatePanel reaches User2Image through it.
    /// </summary>
    public static matchMakingPanel instance;
    public GameObject searchingSprite;
    public GameObject QuestionMark;

    public Vector3 rotatingSpeed;
    public TextMeshProUGUI user1Name;
    public TextMeshProUGUI user2Name;
    public Image User1Image;
    public Image User2Image;
    public TextMeshProUGUI CurrentUsersCount;
    public Button search;
    public Button Cancel;
    public List<Sprite> BGs;
    public Image BackGrounds;
    public Button AI, close;
    private void Start()
    {
        instance = this;
        user1Name.text = ServerHandler.GetClass<GetownDataApi>().usernameUI;
        searchingSprite.gameObject.SetActive(false);
        QuestionMark.gameObject.SetActive(true);

        User2Image.gameObject.SetActive(false);
        StartCoroutine(UpdateUserCount());
        User1Image.sprite = ServerHandler.GetClass<GetownDataApi>().GetMyAvatar();

        search.interactable = true;
        Cancel.interactable = false;
        // Random.Range with int arguments excludes the maximum, so any index from 0 to Count - 1
        // can be picked.
        BackGrounds.sprite = BGs[Random.Range(0, BGs.Count)];
    }

    // Update is called once per frame
    void Update()
    {
        // Turns by rotatingSpeed degrees per second on each axis whatever the frame rate, even
        // while the sprite is hidden.
        searchingSprite.transform.eulerAngles += rotatingSpeed * Time.deltaTime;
    }
    public void UpdatePanel(string user2name, Sprite user2Image)
    {
        user2Name.text = user2name;
        searchingSprite.gameObject.SetActive(false);
        QuestionMark.gameObject.SetActive(false);
        User2Image.gameObject.SetActive(true);
        // Once an opponent is shown, search, cancel and close are all locked.
        search.interactable = false;
        Cancel.interactable = false;


        instance.User2Image.sprite = user2Image;
        close.interactable = false;

    }
    public void SearchAgain()
    {
        RoomDataKeep.RemoveRoomFromPlayerPrefs();
        search.interactable = false;
        if (PhotonNetwork.InRoom)
        {
            //Handles Player Already In Room;
            Debug.Log("SearchAgain InRoom=" + PhotonNetwork.InRoom);




            PhotonHandlerBackgammon.instance.LeaveRoom("SearchAgain");
            // Once the room is left and the client is back on the master server, the search
            // restarts. If a disconnect comes instead, the handler below reconnects, which leads
            // back to this one.
            PhotonHandlerBackgammon.onConnectedToMaster = () =>
            {

                SearchAgainReady();
            };

            //Triming For Disconnected.
            PhotonHandlerBackgammon.onDisconnected = () =>
            {
                PhotonHandlerBackgammon.instance.ConnectToServer();
            };

        }
        else
        {
            SearchAgainReady();
        }

    }
    /// <summary>
    /// Cancel opens at once, but search stays locked for 10 seconds, then unlocks unless an
    /// opponent was found.
    /// </summary>
    public void SearchAgainReady()
    {
        Debug.Log("SearchAgainReady");

        //Register Callbacks
        OnlineTurnController.Instance.PhotonMatchmakingCallbacksInit();


        //Join Existing or Create new Room
        PhotonHandlerBackgammon.instance.JoinRandomRoom();
        // The spinner shows and cancel unlocks at once, while search was already locked by
        // SearchAgain.
        searchingSprite.gameObject.SetActive(true);
        QuestionMark.gameObject.SetActive(false);
        Cancel.interactable = true;
        // The delay runs as a coroutine on this component, so the check is lost if the panel's
        // GameObject is deactivated or destroyed within the 10 seconds.
        InvokeDelegate(() =>
        {
            // Invoked 10 seconds later
            search.interactable = !User2Image.gameObject.activeSelf;

        }, 10);
    }

    IEnumerator _InvokeDelegate(System.Action aAction, float aDelay)
    {
        yield return new WaitForSeconds(aDelay);
        aAction();
    }
    /// <summary>
    /// Runs aAction once after aDelay seconds of scaled game time.
    /// </summary>
    public void InvokeDelegate(System.Action aAction, float aDelay)
    {
        StartCoroutine(_InvokeDelegate(aAction, aDelay));
    }

    public void CancelSearch()
    {
        RoomDataKeep.RemoveRoomFromPlayerPrefs();

        // Clearing these handlers keeps a pending join or reconnect from restarting the search.
        // onLeft is set so scene 1 loads only after the room has been left.
        PhotonHandlerBackgammon.onJoinedRoom = null;
        PhotonHandlerBackgammon.onCreatedRoom = null;
        PhotonHandlerBackgammon.onDisconnected = null;
        PhotonHandlerBackgammon.onConnectedToMaster = null;
        PhotonHandlerBackgammon.onLeft = () =>
        {
            OnlineTurnController.Instance.inOnlineGame = false;
            Debug.Log(" SceneManager.LoadScene(1);");
            UnityEngine.SceneManagement.SceneManager.LoadScene(1);
        };
        PhotonHandlerBackgammon.onPlayerEnteredRoom = null;
        PhotonHandlerBackgammon.onPlayerLeftRoom = null;
        // With no current room there is nothing to leave, so the scene loads straight away.
        if (PhotonNetwork.CurrentRoom != null)
        {
            PhotonHandlerBackgammon.instance.LeaveRoom("CancelSearch");
        }
        else
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(1);
        }


    }

    IEnumerator UpdateUserCount()
    {
        // Checked after each wait, so the loop stops once the component is disabled.
        while (enabled)
        {
            yield return new WaitForSeconds(.5f);
            // CountOfPlayers includes this client, so 3 connected players shows 2.
            CurrentUsersCount.text = (PhotonNetwork.CountOfPlayers - 1) + "  other User(s) is connected";
        }
    }
}
