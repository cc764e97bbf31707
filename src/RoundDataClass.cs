/*
 * Shared state of the current turn: the dice slots, whose turn it is, the play direction and
 * whether the turn has finished. A roll fills the slots through FillDiceNumber and moves mark dice
 * used or unused again. TurnFinished ends the turn and also tells the other client when online.
 * ChangePlayer resets the dice and hands over to the other player.
 */
using UnityEngine;

[System.Serializable]
public class RoundDataClass
{

    public DiceData[] Dices;
    public bool isClockwise;
    public bool turnFinished;
    public int currentPlayerID;
    public string currentPlayerName;

    public void Reset()
    {
        foreach (DiceData dice in Dices)
        {
            dice.Reset();
        }
    }

    public void FillDiceNumber(int[] diceNumbers)
    {
        // A double fills every slot, so 4 and 4 gives four 4s with four slots; otherwise only the
        // first two slots are set.
        if (diceNumbers[0] == diceNumbers[1])
        {
            for (int i = 0; i < Dices.Length; i++)
            {
                Dices[i].dicenumbers = diceNumbers[0];
            }
        }
        else
        {
            for (int i = 0; i < 2; i++)
            {
                Dices[i].dicenumbers = diceNumbers[i];
            }
        }
        // Slots still at -1 count as used, which relies on Reset having cleared them, so only
        // rolled dice stay playable.
        for (int i = 0; i < Dices.Length; i++)
        {
            Dices[i].isUsed = Dices[i].dicenumbers == -1;
        }
        for (int i = 0; i < Dices.Length; i++)
        {
            GamePlayUiController.instance.GetDiceUI().Set(i, Dices[i].dicenumbers);
        }
        turnFinished = false;
    }

    public void SetDiceNumberUsed(int DiceNumberUsed)
    {
        for (int i = 0; i < Dices.Length; i++)
        {
            // Only the first unused die with that value is consumed, so one move spends one die of
            // a double.
            if (Dices[i].dicenumbers == DiceNumberUsed && Dices[i].isUsed == false)
            {

                Dices[i].isUsed = true;
                GamePlayUiController.instance.GetDiceUI().Hide(i);
                break;

            }
        }

    }

    public void SetDiceNumberUnUsed(int DiceNumberUsed)
    {

        for (int i = 0; i < Dices.Length; i++)
        {
            if (Dices[i].dicenumbers == DiceNumberUsed && Dices[i].isUsed == true)
            {
                Dices[i].isUsed = false;
                GamePlayUiController.instance.GetDiceUI().Show(i);
                Debug.Log(Dices[i] + " set as unused");
                break;


            }
        }
    }

    public bool UnusedDiceExist()
    {
        for (int i = 0; i < Dices.Length; i++)
        {
            if (!Dices[i].isUsed)
            {

                return true;
            }
        }
        return false;
    }

    public void TurnFinished()
    {

        // TurnControl loops wait on this flag.
        turnFinished = true;

        GamePlayUiController.instance.HideDiceUI();
        if (OnlineTurnController.Instance.inOnlineGame)
            OnlineTurnController.pv.RPC("RPCOnlineTurnFinished", Photon.Pun.RpcTarget.Others);
    }

    public void ChangePlayer()
    {
        turnFinished = false;
        Reset();
        // Player IDs alternate between 0 and 1, and player 1 always moves clockwise.
        currentPlayerID = currentPlayerID == 0 ? 1 : 0;
        isClockwise = currentPlayerID == 1;
        Debug.Log($"ChangePlayer currentPlayerID={currentPlayerID}   isClockWise={isClockwise}");
        MovePieces.instance.turncount++;
        currentPlayerName = MovePieces.instance.Players[currentPlayerID].UserNameUI;
    }

}
