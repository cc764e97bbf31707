/*
 * Main menu header and page navigation. It shows the avatar, flag and two wallet balances, updates
 * a ping icon every five seconds, and counts down to a daily reward time kept in PlayerPrefs. Left
 * and right arrows move a SimpleScrollSnap between panels.
 */
using DanielLochner.Assets.SimpleScrollSnap;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMneuPanel : MonoBehaviour
{

    public TextMeshProUGUI teterCoin;
    public TextMeshProUGUI ecgCoin;
    public TextMeshProUGUI leftTime;
    public DateTime nextDailyReward;

    public SimpleScrollSnap scroll;
    public Image networkstate;
    public Sprite[] NetworkStateSprites;
    public Image Avatar;
    public Image flag;
    public GameObject leftButton;
    public GameObject rightButton;

    [SerializeField]
    private int pingvalue;


    public List<GameObject> MenuPages;
    void Start()
    {
        Avatar.sprite = ServerHandler.GetClass<GetownDataApi>().GetMyAvatar();

        // Index 4 is the icon used when disconnected or slow, shown until the first check, which
        // runs after 1 second and then every 5.
        networkstate.sprite = NetworkStateSprites[4];
        InvokeRepeating("SetNetworkState", 1, 5);
        if (PlayerPrefs.HasKey("NexrDailyReward"))
        {
            // The stored value is the DateTime string written below, parsed back with
            // DateTime.Parse.
            nextDailyReward = DateTime.Parse(PlayerPrefs.GetString("NexrDailyReward"));
        }
        else
        {
            nextDailyReward = DateTime.Now + new TimeSpan(24, 0, 0);
            PlayerPrefs.SetString("NexrDailyReward", nextDailyReward.ToString());

        }

        // Balance texts follow the wallet events; UpdateUI is called only after both handlers are
        // attached.
        ServerHandler.GetClass<GetUserWalletAPI>().OnTALDAVIOUpdate += (str) =>
        {
            ecgCoin.text = str;

        };
        ServerHandler.GetClass<GetUserWalletAPI>().OnUSDTUpdate += (str) =>
        {
            teterCoin.text = str;

        };
        ServerHandler.GetClass<GetUserWalletAPI>().UpdateUI();
        flag.sprite = ServerHandler.GetClass<GetownDataApi>().GetMyFlag();
    }

    void Update()
    {
        var rt = nextDailyReward - DateTime.Now;
        // When less than one second remains, the next reward is moved 24 hours ahead and saved;
        // this frame still shows the old remaining time.
        if (rt.TotalSeconds < 1)
        {
            Debug.Log("nextDailyReward is ready Please get it");
            nextDailyReward = DateTime.Now + new TimeSpan(24, 0, 0);
            PlayerPrefs.SetString("NexrDailyReward", nextDailyReward.ToString());

        }
        // Fields are not zero padded; for example, 5 hours 3 minutes 9 seconds shows as 5:3:9.
        leftTime.text = rt.Hours + ":" + rt.Minutes + ":" + rt.Seconds;

    }

    public void test(string id)
    {
        Debug.Log(id + "   " + scroll.CurrentPanel);
    }
    public void SetNetworkState()
    {
        if (Photon.Pun.PhotonNetwork.IsConnectedAndReady)
        {
            pingvalue = Photon.Pun.PhotonNetwork.GetPing();
            // Pings below 150 ms pick a sprite in 50 ms steps: 0 to 49 gives 0 and 120 gives 2;
            // slower pings give 4.
            if (pingvalue < 150)
            {
                networkstate.sprite = NetworkStateSprites[pingvalue / 50];
            }
            else
            {
                networkstate.sprite = NetworkStateSprites[4];

            }

        }
        else
        {
            networkstate.sprite = NetworkStateSprites[4];
        }

    }


    public void gotonextPannel()
    {

        foreach (GameObject go in MenuPages)
        {
            go.SetActive(true);
        }
        scroll.GoToNextPanel();
        // The new panel is taken as CurrentPanel plus one, read right after the scroll call. The
        // right arrow shows below 2 and the left above 0, so arriving at 2 hides the right arrow.
        int currentPanel = scroll.CurrentPanel + 1;

        rightButton.SetActive(currentPanel < 2);
        leftButton.SetActive(currentPanel > 0);
    }
    public void gotoprevPannel()
    {

        foreach (GameObject go in MenuPages)
        {
            go.SetActive(true);
        }
        scroll.GoToPreviousPanel();
        int currentPanel = scroll.CurrentPanel - 1;

        rightButton.SetActive(currentPanel < 2);
        leftButton.SetActive(currentPanel > 0);
    }
    public void hideotherpages()
    {

    }
}
