using Photon.Pun;
using UnityEngine;

/// <summary>
/// The match screen's player panels: playerUI[0] is the local player (or the first local player),
/// playerUI[1] the opponent.
/// </summary>
public class GamePlayUiController : MonoBehaviour
{
    public static GamePlayUiController instance;
    public UIPlayer[] playerUI;
    public Winpanel winpanel;
    public GameObject ServerFinishMatch;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The panel of the player whose turn it is (the first one before any turn).
    /// </summary>
    public static UIPlayer GetPlayerUI()
    {
        int id = MovePieces.instance.roundData.currentPlayerID;
        return instance.playerUI[id < 0 ? 0 : id];
    }

    public void SetRollDiceButton(bool state)
    {
        GetPlayerUI().SetRollButton(state);
    }

    public UIDice GetDiceUI()
    {
        return GetPlayerUI().uiDice;
    }

    public void HideDiceUI()
    {
        foreach (UIPlayer ui in playerUI)
        {
            ui.uiDice.HideAll();
        }
    }

    /// <summary>
    /// The local player gives up: the opponent wins. In a room the relay answers with the finish
    /// event, which shows the win panel on both sides; without one it shows here.
    /// </summary>
    public void GameResign()
    {
        MovePieces.instance.winner.SetOpponentAsWinner();
        if (PhotonNetwork.InRoom)
        {
            PhotonHandlerBackgammon.instance.WinnerApiCaller(MovePieces.instance.winner.GetWinnerServerID());
            return;
        }
        winpanel.Setup(playerUI[0].userName.text, playerUI[1].userName.text, playerUI[0].AvatarId, playerUI[1].AvatarId, false, "GameResign");
        winpanel.gameObject.SetActive(true);
    }
}
