/*
 * Runs a computer player's turn on a shared board. TurnControl calls PlayAI, which drops the dice
 * and waits for the toss to end. It then loops until the round reports the turn finished: it
 * rebuilds the list of legal moves, plays the highest-scoring one with a one-second pause before
 * and after, and presses the finish button when no move is left. TurnControl waits on aiTurn and
 * turnFinished, stops the timer, clears the movement list and, after three seconds, checks whether
 * player 1 has won. The static GetScore reads category scores through the shared instance.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// One difficulty level, holding a table that pairs movement categories with the scores GetScore
/// returns.
/// </summary>
[System.Serializable]
public class AIDifficultyClass
{
    public AIDifficultyEnum difficulty;
    public string Description;
    public ScoreDictionaryClass[] score;
}

/// <summary>
/// GetScore returns the score of the first entry whose category matches, so a duplicated category
/// after it is never read.
/// </summary>
[System.Serializable]
public class ScoreDictionaryClass
{
    public MovementCategory category;
    public int score;
}

public class AIController : Player
{
    /// <summary>
    /// Set in Start, so with several AIControllers the one whose Start runs last is used by
    /// GetScore and TurnControl.
    /// </summary>
    public static AIController instance;
    /// <summary>
    /// Index into difficulty, where -1 asks Start to pick a random level.
    /// </summary>
    public int difficultyLevel;
    public AIDifficultyClass[] difficulty;
    public int bestMove;
    public List<TargetData> allMoves;
    /// <summary>
    /// True from PlayAI until PlayAIIE finishes, and TurnControl polls it every frame.
    /// </summary>
    public bool aiTurn;

    void Start()
    {
        instance = this;
        if (difficultyLevel == -1)
        {
            // The integer Range excludes its upper bound, so with 3 levels this yields 0, 1 or 2.
            difficultyLevel = UnityEngine.Random.Range(0, difficulty.Length);
        }

        UI = GamePlayUiController.instance.playerUI[ID];
        UI.UIofPlayer = this;
        // The level shown comes from the GetownDataApi data held by ServerHandler.
        UI.SetPlayerName(UserNameUI, ServerHandler.GetClass<GetownDataApi>().level.ToString());
    }

    void Update()
    {

    }

    public void PlayAI()
    {
        aiTurn = true;
        StartCoroutine(PlayAIIE());
    }

    IEnumerator PlayAIIE()
    {
        Debug.Log("PlayAIIE");
        MovePieces.instance.DropDice();

        while (!MovePieces.instance.dicesTosteFinished)
        {
            yield return null;
        }

        // Polled each frame, and the move list is rebuilt on every pass because each move changes
        // the board and the remaining dice.
        while (!MovePieces.instance.roundData.turnFinished)
        {
            yield return null;
            ListAllPlayablePieces();

            if (allMoves.Count > 0)
            {
                // allMoves is not empty here, so GetBestMove cannot return -1.
                bestMove = GetBestMove();
                yield return new WaitForSeconds(1);
                MovePieces.instance.MoveToTarget(allMoves[bestMove].piece.gameObject, allMoves[bestMove], true);
                // ListAllPlayablePieces clears and refills the list on the next pass.
                allMoves.RemoveAt(bestMove);
                yield return new WaitForSeconds(1);
            }
            else
            {
                Debug.Log("AI No More movement");
                // The loop keeps polling after this until turnFinished is set.
                GamePlayUiController.GetPlayerUI().OnFinishButton();
            }
        }

        aiTurn = false;
        Debug.Log("PlayAIIE AI turn is finished");
    }

    /// <summary>
    /// Collects every target of every playable piece of the current player into allMoves, clearing
    /// earlier results first.
    /// </summary>
    public void ListAllPlayablePieces()
    {
        List<Piece> targetPieces = new List<Piece>();

        allMoves.Clear();

        // When the current player has a playable piece at its FinePos entry, only that piece is
        // considered and the rows are not scanned.
        GameObject firstPiece = RowController.instance.FinePos[0].GetPlayablePiece(0);
        GameObject secondPiece = RowController.instance.FinePos[1].GetPlayablePiece(1);

        if (MovePieces.instance.roundData.currentPlayerID == 0 && firstPiece != null)
        {
            targetPieces.Add(firstPiece.GetComponent<Piece>());
        }
        else if (MovePieces.instance.roundData.currentPlayerID == 1 && secondPiece != null)
        {
            targetPieces.Add(secondPiece.GetComponent<Piece>());
        }
        else
        {
            for (int i = 0; i < RowController.instance.RowList.Count; i++)
            {
                // Only unowned rows (-1) or rows already owned by the current player are searched.
                if (RowController.instance.RowList[i].GetRowPlayerID() == -1 || RowController.instance.RowList[i].GetRowPlayerID() == MovePieces.instance.roundData.currentPlayerID)
                {
                    GameObject temp = RowController.instance.RowList[i].GetPlayablePiece(MovePieces.instance.roundData.currentPlayerID);
                    if (temp != null)
                    {
                        targetPieces.Add(temp.GetComponent<Piece>());
                    }
                }
            }
        }

        TargetData[] aiTarget;
        for (int i = 0; i < targetPieces.Count; i++)
        {
            aiTarget = MovePieces.instance.AvailableTargetForPiece(targetPieces[i].gameObject, MovePieces.instance.roundData).ToArray();

            for (int j = 0; j < aiTarget.Length; j++)
            {
                allMoves.Add(aiTarget[j]);
            }
        }
    }

    public int GetBestMove()
    {
        // Any move beats no move, whatever its score. The result is -1 only when the list is empty.
        // On a tie the strict > keeps the earliest move.
        int score = int.MinValue;
        int tempBestMove = -1;

        for (int i = 0; i < allMoves.Count; i++)
        {
            if (allMoves[i].score > score)
            {
                score = allMoves[i].score;
                tempBestMove = i;
            }
        }

        return tempBestMove;
    }

    /// <summary>
    /// Classifies a target by FinalRowID: -1 is NotDetected, -2 or -3 is ExitingPiece, and any
    /// other value indexes RowList. For example, a row owned by the piece's player with 3 children
    /// gives GotoSameColorLotPiece. A row owned by another player with 2 or more children matches
    /// no branch and ends as NotDetected.
    /// </summary>
    public MovementCategory DetectMovementCategory(TargetData targetData, Piece piece)
    {
        if (piece == null)
        {
            Debug.LogError("piece is null");
            return MovementCategory.NotDetected;
        }

        if (targetData.FinalRowID == -1)
        {
            return MovementCategory.NotDetected;
        }

        if (targetData.FinalRowID == -2 || targetData.FinalRowID == -3)
        {
            return MovementCategory.ExitingPiece;
        }
        else
        {
            if (RowController.instance.RowList[targetData.FinalRowID].GetRowPlayerID() == piece.playerID && RowController.instance.RowList[targetData.FinalRowID].GetChildCount() == 1)
            {
                return MovementCategory.GotoSameColor1Piece;
            }
            else if (RowController.instance.RowList[targetData.FinalRowID].GetRowPlayerID() == piece.playerID && RowController.instance.RowList[targetData.FinalRowID].GetChildCount() > 1)
            {
                return MovementCategory.GotoSameColorLotPiece;
            }
            else if (RowController.instance.RowList[targetData.FinalRowID].GetRowPlayerID() != piece.playerID && RowController.instance.RowList[targetData.FinalRowID].GetChildCount() == 1)
            {
                return MovementCategory.GotoDiffColor1Piece;
            }
            else if (RowController.instance.RowList[targetData.FinalRowID].GetChildCount() == 0)
            {
                return MovementCategory.GotoEmptyRow;
            }

        }

        return MovementCategory.NotDetected;
    }

    /// <summary>
    /// An out-of-range aiDifficulty throws on the array index. When the level has no entry for the
    /// category, 0 is returned.
    /// </summary>
    public static int GetScore(MovementCategory category, int aiDifficulty)
    {
        foreach (ScoreDictionaryClass scoreCategory in instance.difficulty[aiDifficulty].score)
        {
            if (scoreCategory.category == category)
            {
                return scoreCategory.score;
            }
        }

        return 0;
    }

    public override IEnumerator TurnControl()
    {
        Debug.Log("TurnControl AI");
        playing = true;
        instance.PlayAI();

        // If maxTime runs out, the callback presses the finish button, which ends the turn even
        // while PlayAIIE is still looping.
        GamePlayUiController.GetPlayerUI().StartTimer(delegate
        {
            GamePlayUiController.GetPlayerUI().OnFinishButton();
            
        }, MovePieces.instance.maxTime);
        while (instance.aiTurn)
        {
            yield return null;
        }

        // Both waits are needed, because the turn can end through the timer or the finish button,
        // separately from aiTurn.
        while (!MovePieces.instance.roundData.turnFinished)
        {
            yield return null;
        }

        GamePlayUiController.GetPlayerUI().StopTimer();

        Debug.Log("AI turn is finished");
        ListOfMovementcontroller.Getmovement().ClearList();
        yield return new WaitForSeconds(3);

        // Only player 1 is tested here.
        if (MovePieces.instance.WinConditionforPlayer(1))
        {
            MovePieces.instance.winner.SetAIAsWinner();
        }

        playing = false;
    }

    public override void _OnAllDicesUsed()
    {
    }

    public override void OnPhotonSerializeView(Photon.Pun.PhotonStream stream, Photon.Pun.PhotonMessageInfo info)
    {
    }
}
