/*
 * Forwards each match-start call to GameController.instance. The one-argument startOnlineGame
 * passes its bet value on to startOnlineGameWithBet.
 */
using UnityEngine;

public class RunMatchController : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void StartOfflineGame()
    {
        GameController.instance.StartOfflineGame();
    }

    public void StartLocal2Player()
    {
        GameController.instance.StartLocal2Player();
    }

    public void startOnlineGame()
    {
        GameController.instance.startOnlineGame();
    }

    public void startOnlineGame(int betvalue)
    {
        GameController.instance.startOnlineGameWithBet(betvalue);
    }
}
