/*
 * Each public starter goes through StartMatch, which stores the match kind, derives isOnlineGame
 * from it and stores the bet, then loads scene 2. Only startOnlineGameWithBet passes a bet; the
 * others pass 0. instance is assigned in Start rather than Awake, so it stays null until that
 * object's Start has run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Kept across scenes (its object carries dontdestroy): holds what kind of match scene 2 plays.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController instance;
    public bool isOnlineGame;
    public MatchType matchType;
    public int bet;

    void Start()
    {
        instance = this;
    }

    public void StartOfflineGame()
    {
        StartMatch(MatchType.Offline_VSComputer, 0);
    }

    public void StartLocal2Player()
    {
        StartMatch(MatchType.Offline_VSPlayer, 0);
    }

    public void startOnlineGame()
    {
        StartMatch(MatchType.Online, 0);
    }

    public void startOnlineGameWithBet(int betValue)
    {
        StartMatch(MatchType.Online, betValue);
    }

    void StartMatch(MatchType type, int betValue)
    {
        matchType = type;
        isOnlineGame = type == MatchType.Online;
        bet = betValue;
        SceneManager.LoadScene(2);
    }
}
