/*
 * Runs a backgammon-style match on a board of row objects. Start resets the shared round state
 * and, for offline games, launches OfflineGameManager one second later, which builds both players
 * and alternates their turns until a winner is recorded. AvailableTargetForPiece turns each unused
 * die into a destination row, and MovementCount sums those over the current player's pieces.
 * MoveToTarget commits a chosen move, records it for Undo, spends its die and decides whether the
 * turn ends. Undo walks the records back and reports each reversal by RPC in online games, while
 * SimpleMoveToTargetforOpponent applies an opponent's move with mirrored row numbers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
#region Class MovePieces
public class MovePieces : MonoBehaviour
{
	public static MovePieces instance;
    /// <summary>
    /// Index 0 is the human prefab and index 1 the computer opponent, as InitOfflineGame uses them.
    /// </summary>
    public GameObject[] offlineAgentPrefab;
    /// <summary>
    /// Needs at least two slots; OfflineGameManager always runs index 0 first and index 1 second.
    /// </summary>
    public Player[] Players;
    public RoundDataClass roundData;
	/// <summary>
	/// Holds the closest candidate found by IsNear; it is filled by Copy, not replaced.
	/// </summary>
	public TargetData targetData;
	public const int PieceCountInWinPos = 2;

	[SerializeField] public float maxTime;
	public GameObject _lightPosObject;
	/// <summary>
	/// Smallest distance IsNear has seen. It only shrinks, so it must be raised before a new search
	/// or an older result keeps winning.
	/// </summary>
	public float _finalDistance;


	public bool UndoBrea;
	public int turncount = 0;

	public Winner winner;
    public bool dicesTosteFinished = false;
    private void Start()
	{
		instance = this;
		// -1 means no player is current yet; OfflineGameManager calls ChangePlayer before the
		// first turn.
		roundData.currentPlayerID = -1;
		roundData.isClockwise = false;
		winner = new Winner();

        //if start offline mode do not wait online events
        if (!GameController.instance.isOnlineGame)
        {
            // Invoke looks the method up by name, so renaming StartMatchPayerFirst silently stops
            // the offline start.
            Invoke("StartMatchPayerFirst", 1f);

        }

    }
    public void InitOfflineGame()
    {
      
        Player p1 = Instantiate(offlineAgentPrefab[0]).GetComponent<Player>();
        p1.ID = 0;
        Players[0] = p1;
        p1.UserNameUI = "Player";
        Player p2 = null;
      

        // Two-human games reuse the human prefab and relabel player one; only the computer match
        // uses prefab index 1.
        if (GameController.instance.matchType == MatchType.Offline_VSPlayer)
        {
             p2 = Instantiate(offlineAgentPrefab[0]).GetComponent<Player>();
            p1.UserNameUI = "Player1";
            p2.UserNameUI = "Player2";
        }
        else if (GameController.instance.matchType == MatchType.Offline_VSComputer)
        {
             p2 = Instantiate(offlineAgentPrefab[1]).GetComponent<Player>();
            p2.UserNameUI = "AI";
        }

        p2.ID = 1;
        Players[1] = p2;

    }


    void Update()
	{

	}


    //Start Game In Offline Mode PlayerFirst
    [ContextMenu("Start Offline Match PlayerFirst")]
    public void StartMatchPayerFirst()
    {
        InitOfflineGame();
        StartCoroutine(OfflineGameManager());
    }

    public void SimpleMoveToTargetforOpponent(int fromRow,int toRowID)
    {
        // Opponent rows are numbered from the other side, so row r maps to 23 - r; for example,
        // fromRow 5 selects this board's row 18.
        GameObject _target = PieceKeeper.GetPlayablePieceinRowForOpponent(23 - fromRow);

        // -2 is the mover's exit below row 0, which on this side is the exit coded -3.
        if (toRowID == -2)
        {
            Debug.Log("SimpleMoveToTargetforOpponent "+(23-fromRow)+"  "+ -3 );

            _target.GetComponent<Piece>().SimpleGotoRowID(-3, true);
        }
        else if (toRowID == 24)
        {
            // the mover's bar (an undone entry) is the opponent's bar here
            _target.GetComponent<Piece>().SimpleGotoRowID(-5, true);
        }
        else
        {
            Debug.Log("SimpleMoveToTargetforOpponent " + (23 - fromRow) + "  " + (23-toRowID));
            _target.GetComponent<Piece>().SimpleGotoRowID(23 - toRowID, true);
        }


    }
	public void MoveToTarget(GameObject targetObject, TargetData targetDataToMove, bool autoMovement)
	{
		if (targetObject == null) return;

		// A FinalRowID of -1 is not recorded. Any other destination is saved from the temp record
		// so that Undo can reverse it.
		if (targetDataToMove.FinalRowID != -1)
		{

			ListOfMovementcontroller.GetTemp().initRot = targetObject.transform.eulerAngles;
			ListOfMovementcontroller.GetTemp().targetDataToMove.FinalRowID = targetDataToMove.FinalRowID;
			ListOfMovementcontroller.GetTemp().targetDataToMove.DiceNumberUsed = targetDataToMove.DiceNumberUsed;
			ListOfMovementcontroller.Getmovement().SaveTempRecord();

            //show undo button for player after moving
            GamePlayUiController.GetPlayerUI().SetUndoButton(true);

        }
		else
		{
			ListOfMovementcontroller.Getmovement().ClearTempData();

		}



        // The arrival callback ends the turn when player 0 has no playable pieces left, whichever
        // player moved.
        targetObject.GetComponent<Piece>().GotoRowID(targetDataToMove.FinalRowID, autoMovement,()=> { if (WinConditionforPlayer(0)) roundData.TurnFinished(); });
			//set dice number used
			if (targetDataToMove.DiceNumberUsed != -1)
			{
				roundData.SetDiceNumberUsed(targetDataToMove.DiceNumberUsed);
				// With every die spent, the current player is told through _OnAllDicesUsed.
				// Otherwise MovementCount decides whether the remaining dice can be played at all.
				if (!roundData.UnusedDiceExist())
				{
					Players[roundData.currentPlayerID]._OnAllDicesUsed();
				}
				else
				{
					if (MovementCount() == 0)
					{
						Debug.Log("sumOfAllMoveCount  is Zero.......TurnFinished");

						// With dice left but no legal move, the player has to press Finish, unless
						// player 0 has already won, in which case the turn ends at once.
						if (!WinConditionforPlayer(0))
						{
							GamePlayUiController.instance.playerUI[roundData.currentPlayerID].SetFinishButton(true);
						} else
					{
						roundData.TurnFinished();
					}
				}
				else
				{
					GamePlayUiController.instance.playerUI[roundData.currentPlayerID].SetFinishButton(false);
				}

				
			}
		}

		

	}
	#region Undo:
	public void Undo()
	{

		Debug.Log("Undo Start");
		if (UndoBrea)
		{
			Debug.Break();
		}
		GamePlayUiController.GetPlayerUI().SetFinishButton(false);
		

		ListOfMovement.MovingData Lastdata = ListOfMovementcontroller.Getmovement().GetLastMovingRecord();
		
		// A record whose initRowID is -1 is sent to row -5 instead; the die and the piece come
		// from the same last record.
		TargetData target = new TargetData { FinalRowID = Lastdata.initRowID == -1 ? -5 : Lastdata.initRowID, DiceNumberUsed = Lastdata.targetDataToMove.DiceNumberUsed, lightPieceKeeper = null, piece = Lastdata.targetDataToMove.piece, category = MovementCategory.UnDo, score = 0 };
		Piece piece = ListOfMovementcontroller.Getmovement().GetLastMovingRecord().targetDataToMove.piece;
		if (OnlineTurnController.Instance.inOnlineGame)
        {

            //undo parameters
            int fromRowId = piece.belongRow;
            // Read before GotoRowID moves the piece, so it is the row the piece is leaving.
            int toRowId = target.FinalRowID;
            OnlineTurnController.Instance.UndoRpcCaller(fromRowId, toRowId);
        }
        piece.GotoRowID(target.FinalRowID, true);
		roundData.SetDiceNumberUnUsed(target.DiceNumberUsed);

		// A record with a chained nextMovement reverses that move too, and UndoFinished then runs
		// from its arrival callback; otherwise it runs right away.
		if (Lastdata.nextMovement != null) UndoNextMove(Lastdata);

			else UndoFinished();
		
	}
	public void UndoFinished()
	{
		// Only after this removal does GetLastMovingRecord return the earlier move, which is why
		// UndoNextMove defers UndoFinished to its callback.
		ListOfMovementcontroller.Getmovement().RemoveLastRecord();
		if (ListOfMovementcontroller.Getmovement().GetLastMovingRecord() == null)
		{
			GamePlayUiController.GetPlayerUI().SetUndoButton(false);
		}
	}
	public void UndoNextMove(ListOfMovement.MovingData selectedMovement)
	{

		Debug.Log("UndoNextMove started");
        TargetData target = new TargetData { FinalRowID = selectedMovement.nextMovement.initRowID, DiceNumberUsed = selectedMovement.nextMovement.targetDataToMove.DiceNumberUsed, lightPieceKeeper = null, piece = selectedMovement.nextMovement.targetDataToMove.piece, category = MovementCategory.UnDo, score = 0 };
        // This is still the record Undo passed in, because UndoFinished only runs once this piece
        // arrives.
        Piece piece = ListOfMovementcontroller.Getmovement().GetLastMovingRecord().nextMovement.targetDataToMove.piece;


        if (OnlineTurnController.Instance.inOnlineGame)
        {
            //undo parameters
            int fromRowId = piece.belongRow;
            int toRowId = target.FinalRowID;
            OnlineTurnController.Instance.UndoRpcCaller(fromRowId, toRowId);
            Debug.Log("undo next move call rpc "+fromRowId + "  "+toRowId);
        }

		piece.GotoRowID(target.FinalRowID, true, UndoFinished);
	}
	#endregion
	//==========================AVailableMove===============
	public List<TargetData> AvailableTargetForPiece(GameObject _target, RoundDataClass currentRoundData)
	{
		// Produces one entry per usable die, so equal dice yield duplicate targets for the same
		// piece.
		List<TargetData> _targetDatas = new List<TargetData>();

		if (_target == null) return _targetDatas;

		PieceKeeper target = null;
		int rowID = _target.GetComponent<Piece>().belongRow;
		int row = 0;
		int diceNumber = 0;
		//search for a valid position
		for (int i = 0; i < currentRoundData.Dices.Length; i++)
		{
			target = null;
			if (!currentRoundData.Dices[i].isUsed && currentRoundData.Dices[i].dicenumbers != -1)
			{
				diceNumber = currentRoundData.Dices[i].dicenumbers;
				// Clockwise adds the die, otherwise it is subtracted: from row 20 a 3 gives 23
				// clockwise or 17 otherwise.
				row = rowID + ((currentRoundData.isClockwise ? 1 : -1) * diceNumber);
				//normal
				if (row < RowController.instance.RowList.Count && row >= 0)
				{
					//Get possible sign for can take
					int possibleSignID = RowController.instance.RowList[row].GetRowPlayerID();
					// A row is open when it has no owner, belongs to the mover, or holds exactly
					// one piece that the move can land on.
					if (possibleSignID == -1 || _target.GetComponent<Piece>().playerID == possibleSignID || RowController.instance.RowList[row].GetChildCount() == 1)
					{
						target = RowController.instance.RowList[row];
					}
				}
				else
				//Bearing Off  
				//target winner
				if (row > RowController.instance.RowList.Count - 1 && PieceKeeper.ReadyForExitPiece(_target.GetComponent<Piece>().playerID))
				{
					// Overshooting the last row bears the piece off to winnerPos[1], coded -3, but
					// only when PieceKeeper reports the player ready. On a 24-row board, row 22
					// with a 4 gives 26.
					target = RowController.instance.winnerPos[1];
					row = -3;
				}
				else
					//target trayais
					if (row < 0 && PieceKeeper.ReadyForExitPiece(_target.GetComponent<Piece>().playerID))
				{
					// Going below row 0 bears off to winnerPos[0], coded -2 whatever the
					// overshoot; row 2 with a 5 gives -3 and is stored as -2.
					target = RowController.instance.winnerPos[0];
					row = -2;
				}



				if (target != null)
				{
					TargetData _targetData = new TargetData { FinalRowID = row, DiceNumberUsed = diceNumber, lightPieceKeeper = target, piece = _target.GetComponent<Piece>() };
					//determine the category and score in ai
					if (AIController.instance != null)
					{
						_targetData.category = AIController.instance.DetectMovementCategory(_targetData, _target.GetComponent<Piece>());
						_targetData.score = AIController.GetScore(_targetData.category, AIController.instance.difficultyLevel);

					}

					_targetDatas.Add(_targetData);
				}
			}
		}
		return _targetDatas;
	}

	public void IsNear(TargetData targetdata)
	{
		float distance = Vector3.Distance(targetdata.piece.transform.position, targetdata.lightPieceKeeper.rowPieceGetter.transform.position);
		if (distance < _finalDistance)
		{
			_finalDistance = distance;
			_lightPosObject = targetdata.lightPieceKeeper.LightPos;
			// _lightPosObject and targetData always describe the same closest candidate.
			targetData.Copy(targetdata);
		}
	}
	//Check all positions of piece
	//moveCount equals to number of all available move
	#region Counting:
	public int MovementCount()
	{
        Debug.Log("-----MovementCount for roundData.currentPlayerID=" + roundData.currentPlayerID);
        int moveCount = 0;
		int sumOfAllMoveCount = 0;


		// When GetFinePiece returns a piece for the current player, only that piece is counted and
		// the rest of the board is ignored.
		if (RowController.instance.GetFinePiece(roundData.currentPlayerID) != null)
		{
			moveCount = AvailableTargetForPiece(RowController.instance.GetFinePiece(roundData.currentPlayerID), roundData).Count;
			Debug.Log("----MovementCount GetFinePiece" + moveCount);
			if (moveCount > 0)
				sumOfAllMoveCount += moveCount;

		}
		else
		{

			for (int i = 0; i < RowController.instance.RowList.Count; i++)
			{
				GameObject temp = RowController.instance.RowList[i].GetPlayablePiece(roundData.currentPlayerID);

				// Rows without a playable piece give null, and AvailableTargetForPiece returns an
				// empty list for null, so those rows add nothing.
				moveCount = AvailableTargetForPiece(temp, roundData).Count;
				if (temp != null) Debug.Log("search target for " + temp.name + moveCount, temp);
				if (moveCount > 0)
					sumOfAllMoveCount += moveCount;

			}
		}
		Debug.Log(String.Format("----CheckAllPieces sumOfAllMoveCount={0}", sumOfAllMoveCount));
		// The total counts dice, not pieces: one piece movable by both dice counts as 2.
		return sumOfAllMoveCount;
	}
    #endregion

    public bool WinConditionforPlayer(int i)
    {
        // Player i has won when PieceKeeper counts none of its pieces as playable.
        return PieceKeeper.GetCountOfPlayablePieces(i) == 0;
    }


    IEnumerator OfflineGameManager()
    {
        winner.ClearWinnerName();
        Debug.Log("OfflineGameManager started");
        RowController.FillBoard();

        if (Players[0] is AIController)
            HUDMessages.instance.ShowMessage(HUDMessagesEnum.OpponentStart);
        else
            HUDMessages.instance.ShowMessage(HUDMessagesEnum.YouStart);

        while (instance.winner.HasWinner() == false)
		{
            yield return null;
            // Each turn begins with one ChangePlayer call and a dice-state reset. The player's
            // TurnControl coroutine then runs to completion before the loop continues.
            roundData.ChangePlayer();
            dicesTosteFinished = false;
            yield return StartCoroutine(Players[0].TurnControl());
       

          // The winner is checked after each turn, so the second player never moves after the
          // first has won.
          if (winner.HasWinner()) 
			{
				break;
			}

            Debug.Log("GameManager player turn is finished");

            roundData.ChangePlayer();
            dicesTosteFinished = false;
            yield return new WaitForSeconds(1.5f);
            yield return StartCoroutine(Players[1].TurnControl());

            if (winner.HasWinner()) {
				break;
			}
            Debug.Log("GameManager Loop");

            HUDMessages.instance.ShowMessage(HUDMessagesEnum.YourTurn);

        }
        
        Debug.Log("*************************winner id is " + winner.GetWinner());
        GamePlayUiController.instance.winpanel.Setup(GamePlayUiController.instance.playerUI[0].userName.text, GamePlayUiController.instance.playerUI[1].userName.text, GamePlayUiController.instance.playerUI[0].AvatarId, GamePlayUiController.instance.playerUI[1].AvatarId, winner.IsMe(),"OfflineGameManager");
        GamePlayUiController.instance.winpanel.gameObject.SetActive(true);
    }

    public void DropDice()
    {
        GamePlayUiController.instance.SetRollDiceButton(false);
        GamePlayUiController.instance.HideDiceUI();
        // Round data is reset before the toss, so the new throw starts from fresh dice.
        roundData.Reset();

        DiceController.ToastDices();
    }
}
#endregion
