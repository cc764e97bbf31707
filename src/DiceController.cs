using System.Collections;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Throws the two dice and hands their values to the round. In an online match the thrower sends
/// the values to the other side, which shows the same roll.
/// </summary>
public class DiceController : MonoBehaviour
{
    public static DiceController instance;
    public Throwball[] Dices = new Throwball[2];
    public PhotonView pv;

    void Awake()
    {
        instance = this;
    }

    public static void ToastDices()
    {
        instance.StartCoroutine(instance.ToastDicesIE());
    }

    IEnumerator ToastDicesIE()
    {
        foreach (Throwball dice in Dices)
        {
            dice.ToastDice();
        }
        while (Dices[0].state != Throwball.DiceStateEnum.finished || Dices[1].state != Throwball.DiceStateEnum.finished)
        {
            yield return null;
        }
        int[] numbers = { Dices[0].guessUpperSide.UpperSideNum, Dices[1].guessUpperSide.UpperSideNum };
        if (OnlineTurnController.Instance.inOnlineGame)
        {
            pv.RPC("OpponentDicesRPC", RpcTarget.Others, numbers[0], numbers[1]);
        }
        ShowDices(numbers);
    }

    void ShowDices(int[] numbers)
    {
        MovePieces.instance.roundData.FillDiceNumber(numbers);
        SoundDatabase.instance.DiceHitBoard();
        MovePieces.instance.dicesTosteFinished = true;
    }

    /// <summary>
    /// On the side that waits: the opponent's roll, shown as it comes.
    /// </summary>
    [PunRPC]
    public void OpponentDicesRPC(int first, int second)
    {
        ShowDices(new[] { first, second });
    }

    /// <summary>
    /// On the side that waits: the last roll is hidden until the opponent's new one comes.
    /// </summary>
    public static void WaitforToastDicesForOpponent()
    {
        GamePlayUiController.instance.HideDiceUI();
    }
}
