/*
 * Runs two independent displays, each driven by its own coroutine: one board message at a time,
 * and a reconnect countdown. Starting either display stops the previous run of the same kind, so a
 * new message replaces the old one and drops its pending callback. A message ends by hiding itself
 * and then calling onTimeOver, while OpponentBackToGame cancels it without calling anything. The
 * countdown ends by calling onGiveUp, or the reconnect button cancels it and calls onReconnect
 * instead.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Short messages over the board, and the two disconnection notices of an online match.
/// </summary>
public class HUDMessages : MonoBehaviour
{
    public static HUDMessages instance;
    public GameObject messageRoot;
    public TextMeshProUGUI messageText;
    public float showTime = 2;
    public float opponentWaitTime = 30;

    public GameObject disconnectedRoot;
    public TextMeshProUGUI disconnectedCountdown;
    public Button reconnectButton;

    Coroutine messageRoutine;
    Coroutine disconnectedRoutine;

    void Awake()
    {
        instance = this;
    }

    public static string GetText(HUDMessagesEnum message)
    {
        switch (message)
        {
            case HUDMessagesEnum.OpponentStart: return "Your opponent starts.";
            case HUDMessagesEnum.YouStart: return "You start.";
            case HUDMessagesEnum.YourTurn: return "Your turn.";
            case HUDMessagesEnum.PlayerChooseColorBlack: return "You play first.";
            case HUDMessagesEnum.PlayerIsThinking: return "Your move.";
            case HUDMessagesEnum.OpponentChooseColorBlack: return "Your opponent plays first.";
            case HUDMessagesEnum.OpponentIsThinking: return "Your opponent is thinking.";
            case HUDMessagesEnum.OpponentDisconnected: return "Your opponent has left the game.";
        }
        // A value outside the eight cases shows an empty text.
        return "";
    }

    public void ShowMessage(HUDMessagesEnum message)
    {
        ShowMessage(message, null);
    }

    /// <summary>
    /// Shows the message for showTime. OpponentDisconnected stays for opponentWaitTime instead
    /// (the time a left player may come back) and then runs onTimeOver, unless
    /// OpponentBackToGame hides it first.
    /// </summary>
    public void ShowMessage(HUDMessagesEnum message, Action onTimeOver)
    {
        if (messageRoutine != null)
        {
            StopCoroutine(messageRoutine);
        }
        messageText.text = GetText(message);
        messageRoot.SetActive(true);
        // With the default fields, YourTurn hides after 2 seconds and OpponentDisconnected after
        // 30.
        float time = message == HUDMessagesEnum.OpponentDisconnected ? opponentWaitTime : showTime;
        messageRoutine = StartCoroutine(HideAfter(time, onTimeOver));
    }

    IEnumerator HideAfter(float time, Action onTimeOver)
    {
        yield return new WaitForSeconds(time);
        messageRoot.SetActive(false);
        // Cleared before the callback, so a message shown from inside onTimeOver finds no routine
        // to stop and does not stop itself.
        messageRoutine = null;
        onTimeOver?.Invoke();
    }

    public void OpponentBackToGame()
    {
        if (messageRoutine != null)
        {
            StopCoroutine(messageRoutine);
            messageRoutine = null;
        }
        messageRoot.SetActive(false);
    }

    /// <summary>
    /// Counts down from seconds with a reconnect button; onGiveUp runs when the count is over.
    /// </summary>
    public void ShowmyselfDisconnected(int seconds, Action onReconnect, Action onGiveUp)
    {
        if (disconnectedRoutine != null)
        {
            StopCoroutine(disconnectedRoutine);
        }
        disconnectedRoot.SetActive(true);
        // Listeners are replaced, not added, so a click calls only the latest onReconnect.
        reconnectButton.onClick.RemoveAllListeners();
        reconnectButton.onClick.AddListener(() =>
        {
            StopCoroutine(disconnectedRoutine);
            disconnectedRoot.SetActive(false);
            onReconnect?.Invoke();
        });
        disconnectedRoutine = StartCoroutine(CountDown(seconds, onGiveUp));
    }

    IEnumerator CountDown(int seconds, Action onGiveUp)
    {
        // Shows seconds, seconds-1, down to 1, one second each; with 0 or less the panel hides and
        // onGiveUp runs during the StartCoroutine call itself.
        for (int left = seconds; left > 0; left--)
        {
            disconnectedCountdown.text = left.ToString();
            yield return new WaitForSeconds(1);
        }
        disconnectedRoot.SetActive(false);
        onGiveUp?.Invoke();
    }
}
