/*
 * Keeps a player's win and loss counts and a string of recent results, newest first as W or L.
 * These live in static fields saved to PlayerPrefs and are shown in TextMeshPro labels. SetState
 * records a game without needing an instance, while Start reloads the saved values and both Start
 * and OnEnable redraw the labels.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class UserDataStatus : MonoBehaviour
{
    public int TotalGames = 0;
    public TMP_Text last6Game, gameWon, gameLose, winRatio, totalGames;
    static string last6Games = "";
    static int wonCount = 0;
    static int loseCount = 0;
    public static float WinRatio;


    void Start()
    {
        // Load stored data from PlayerPrefs
        last6Games = PlayerPrefs.GetString("last6Games", "");
        wonCount = PlayerPrefs.GetInt("wonCount", 0);
        loseCount = PlayerPrefs.GetInt("loseCount", 0);

        // Update the UI
        UpdateUI();
    }

    public static void SetState(bool isWin)
    {
        if (isWin)
        {
            wonCount++;
            last6Games = "W" + last6Games;
        }
        else
        {
            loseCount++;
            last6Games = "L" + last6Games;
        }

        // Limit the string to the last 6 characters
        if (last6Games.Length > 6)
        {
            // Results are prepended, so keeping the first six characters keeps the newest six:
            // "LWWWWW" plus a win becomes "WLWWWWW", then "WLWWWW".
            last6Games = last6Games.Substring(0, 6);
        }

        // Save the new values to PlayerPrefs
        PlayerPrefs.SetString("last6Games", last6Games);
        PlayerPrefs.SetInt("wonCount", wonCount);
        PlayerPrefs.SetInt("loseCount", loseCount);
    }

    void Update()
    {

    }
    void OnEnable()
    {
        UpdateUI();
    }
    public void UpdateUI()
    {
        last6Game.text = last6Games;
        gameWon.text = wonCount.ToString();
        gameLose.text = loseCount.ToString();
        if (loseCount != 0)
        {
            // Wins are divided by losses, not by all games: 3 wins and 2 losses shows 1.5.
            winRatio.text = ((float)wonCount / loseCount).ToString();
        }
        else if (wonCount != 0)
        {
            // With wins but no losses the label shows 1 instead of dividing by zero.
            winRatio.text = "1";
        }
        else
        {
            winRatio.text = "";
        }
        totalGames.text = (wonCount + loseCount).ToString();
    }




}
