/*
 * Shows one player's panel in a match: name, level, avatar and flag, the dice display, and the
 * roll, undo and finish buttons. The buttons appear only when showPlayTools is set, which happens
 * in offline player-versus-player matches. The panel also runs a turn countdown that fills the
 * roll button's timer image, shows whole seconds once fewer than 16 remain and calls the callback
 * once on expiry. Finishing a turn notifies the round data, hides the tools and, in online games,
 * sends the board snapshot from TableData as a room property.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPlayer : MonoBehaviour
{
    [SerializeField]
    private float maxTime;
    [SerializeField]
    private float remainTime;
    [SerializeField]
    private bool enableTimer;
    /// <summary>
    /// Cleared after it fires and on StopTimer, so each callback given to StartTimer runs at most
    /// once.
    /// </summary>
    [SerializeField]
    private System.Action OnTimerFinished = null;
    [SerializeField]
    private Button RollButon;
    [SerializeField]
    private Image RollButonTimer;


    public UIDice uiDice;

    public Image OutLine;

    public Button finishTurn;
    public Button undo;

    public bool showPlayTools; 

    public Text userName;
    public TMP_Text userLevel;

    public int AvatarId;
    public Image Avatar;
    public TextMeshProUGUI PenaltyTimer;

    public Image flag;
    public int flagid;

    public Player UIofPlayer;

    // Use this for initialization
    void Start()
    {
        RollButonTimer.fillAmount = 0;
        finishTurn.gameObject.SetActive(false);
        undo.gameObject.SetActive(false);
        RollButon.gameObject.SetActive(false);

        if (GameController.instance.matchType == MatchType.Offline_VSPlayer)
        {
            showPlayTools = true;

        }

    }


    public void SetAvatar(int id)
    {
        AvatarId  = id;
        Avatar.sprite = ServerHandler.GetClass<GetownDataApi>().GetAvatar(id);
    }
    public void SetFlag(int id)
    {
        flagid  = id;
        flag.sprite = ServerHandler.GetClass<GetownDataApi>().GetFlag(id);


    }

    /// <summary>
    /// Static, so pausing stops the countdown on every player panel at once.
    /// </summary>
    public static bool timerPaused;

    private void Update()
    {
        if (timerPaused) { return; }

        if (enableTimer)
        {
            remainTime -= Time.deltaTime;
            // The fill is the fraction of time left; 15 of 30 seconds gives 0.5.
            RollButonTimer.fillAmount = (remainTime / maxTime);
            if (remainTime < 16)
            {
                UpdatePenalty(remainTime);
            }
        }

        // Checked even while the timer is disabled; after StopTimer, remainTime equals maxTime, so
        // this does not fire again unless maxTime is zero or less.
        if (remainTime <= 0)
        {
            enableTimer = false;
            OnTimerFinished?.Invoke();
            OnTimerFinished = null;
            PenaltyTimer.gameObject.SetActive(false);
        }
    }

    private void UpdatePenalty(float remainsTime)
    {
        if (!PenaltyTimer.gameObject.activeInHierarchy) { PenaltyTimer.gameObject.SetActive(true); }

        // Convert.ToInt32 rounds to the nearest whole number, so 15.6 seconds shows 16.
        PenaltyTimer.text = System.Convert.ToInt32(remainsTime).ToString();
    }

    public void StartTimer(System.Action OnFinished, float _maxTime)
    {
        RollButonTimer.fillAmount= 1;

        enableTimer = true;
        OnTimerFinished = OnFinished;
        remainTime = maxTime = _maxTime;
        PenaltyTimer.gameObject.SetActive(false);
    }

    public void StopTimer()
    {
        RollButonTimer.fillAmount = 0;

        enableTimer = false;
        OnTimerFinished = null;
        remainTime = maxTime;
        PenaltyTimer.gameObject.SetActive(false);
    }

    public bool IsTimerEnable()
    {
       return enableTimer;
    }


    public void SetFinishButton(bool state)
    {
        if (showPlayTools) {
            finishTurn.gameObject.SetActive(state);
        }
    }

    public void SetUndoButton(bool state)
    {
        if (showPlayTools)
        {
            undo.gameObject.SetActive(state);
        }
    }

    public void SetRollButton(bool state)
    {
        if (showPlayTools)
        {
            RollButon.gameObject.SetActive(state);
        }
    }


    public void SetPlayerName(string name, string level)
    {
        userName.text = name;
        userLevel.text = "Level:" + level; 
    }

    public void OnFinishButton()
    {
        MovePieces.instance.roundData.TurnFinished();
        // disable buttons
        SetFinishButton(false);
        SetUndoButton(false);
        SetRollButton(false);
        PenaltyTimer.gameObject.SetActive(false);

        // send to photon //
        // fill string
        string boardData = TableData.FillBoardPieceData();

        if(OnlineTurnController.Instance.inOnlineGame)
            PhotonHandlerBackgammon.instance.SetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.boardData, boardData);

    }

    public void OnUndo()
    {
        if (showPlayTools)
        {
            MovePieces.instance.Undo();
        }
    }



}
