/*
 * Records the winner as a nickname. The Set methods fill it from Photon owner nicknames online or
 * from display names offline, and IsMe, HasWinner and GetWinnerServerID read it back. The setters
 * call GetWinner but ignore its result.
 */
using Photon.Pun;
using UnityEngine;

[System.Serializable]
public class Winner
{
    [SerializeField]
    private string _winnerNickName;
    [SerializeField]
    private string WinnerUIName;
    [SerializeField]

    private string WinnerServerID;

    public void SetPlayerAsWinner()
    {
        Debug.Log("SetPlayerAsWinner");
        _winnerNickName = PhotonNetwork.NickName;
        GetWinner();
    }

    public void SetOpponentAsWinner()
    {
        // Online, the opponent is whichever of players 0 and 1 has an owner nickname different
        // from the local one; offline it is the name shown in UI slot 1.
        if (OnlineTurnController.Instance.inOnlineGame)
        {
            if (MovePieces.instance.Players[0].photonView.Owner.NickName != PhotonNetwork.NickName)
                _winnerNickName = MovePieces.instance.Players[0].photonView.Owner.NickName;
            else
                _winnerNickName = MovePieces.instance.Players[1].photonView.Owner.NickName;
        }
        else
            _winnerNickName = GamePlayUiController.instance.playerUI[1].userName.text;
        GetWinner();

    }

    public void SetAIAsWinner()
    {

        Debug.Log("SetAIAsWinner");
        _winnerNickName = MovePieces.instance.Players[1].name;
        GetWinner();
    }
    public string GetWinner()
    {
        return _winnerNickName;
    }

    public bool HasWinner()
    {
        return !(string.IsNullOrEmpty(_winnerNickName));
    }

    public void ClearWinnerName()
    {
        _winnerNickName = "";
    }

    public bool IsMe()
    {
        Debug.Log($"_winnerNickName={_winnerNickName}    PhotonNetwork.NickName={PhotonNetwork.NickName}");
        // Online the local player is matched by Photon nickname, offline by player 0's display
        // name.
        if (OnlineTurnController.Instance.inOnlineGame)
            return _winnerNickName == PhotonNetwork.NickName;
        else
            return _winnerNickName == MovePieces.instance.Players[0].UserNameUI;
    }

    public void SetPlayerIDAsWinner(int id)
    {

        Debug.Log("SetPlayerIDAsWinner " + id);
        if (OnlineTurnController.Instance.inOnlineGame)
            _winnerNickName = MovePieces.instance.Players[id].photonView.Owner.NickName;
        else
            _winnerNickName = MovePieces.instance.Players[id].UserNameUI;
        GetWinner();

    }

    public void SetWinnerServerID(string ID)
    {
        Debug.Log("SetWinnerServerID " + ID);

        foreach (var item in MovePieces.instance.Players)
        {
            // ID is parsed as an int for each player, and every player is cast to
            // OnlineHumanPlayer; with no match the name stays as it was.
            if (((OnlineHumanPlayer)item).ServerID == int.Parse(ID))
            {
                _winnerNickName = ((OnlineHumanPlayer)item).pv.Owner.NickName;

            }
        }
        GetWinner();

    }
    public int GetWinnerServerID()
    {
        int serverID = -1;
        // Reads the name from MovePieces.instance.winner. If it is not player 0's owner nickname,
        // player 1's ServerID is returned, even when no winner is set, and the result is also
        // stored as text in WinnerServerID.
        if (MovePieces.instance.Players[0].photonView.Owner.NickName == MovePieces.instance.winner.GetWinner())
        {
            serverID = ((OnlineHumanPlayer)MovePieces.instance.Players[0]).ServerID;
        }
        else
        {
            serverID = ((OnlineHumanPlayer)MovePieces.instance.Players[1]).ServerID;
        }

        WinnerServerID = serverID.ToString();
        Debug.Log($"GetWinnerServerID={serverID}");

        return serverID;
    }
}
