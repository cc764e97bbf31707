/*
 * Full-screen loading overlay with a spinning image, a retry button that appears after timeOut
 * seconds, and a reusable OK or OK/Cancel dialog. Show and Hide start and stop the timer. The
 * retry button runs the callback passed to the latest Show.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
    public static Loading instance;
    public GameObject Root;
    public GameObject img;
    public Vector3 Speed;
    [Space(20)]
    [Header("DialogBox")]
    public GameObject dialogboxRoot;
    public TextMeshProUGUI Dialogtext;
    public GameObject okCancelRoot;
    public GameObject okRoot;
    public Button okCancelRoot_onOK;
    public Button okCancelRoot_onCancel;
    public Button okRoot_onOk;

    public Button retryButton;
    Action _onRetry;

    public float timeOut;
    public float t0;
    public bool timer;
    void Start()
    {
        instance = this;
        retryButton.onClick.AddListener(() =>
        {
            // Retry keeps the timer on but resets it, so the button reappears after another
            // timeOut seconds.
            _onRetry();
            retryButton.gameObject.SetActive(false);
            t0 = 0;
        });
    }

    void Update()
    {
        // Speed is in Euler degrees per second and is applied even while the timer is off.
        img.transform.eulerAngles += Speed * Time.deltaTime;
        if (!timer)
            return;
        // Once past timeOut the count stops, so ShowRetryButton fires once per run. For example,
        // with timeOut 10 it shows on the first frame after 10 seconds.
        if (t0 > timeOut)
            return;
        t0 += Time.deltaTime;
        if (t0 > timeOut)
        {
            ShowRetryButton();
        }
    }

    public static void Show(Action onRetry)
    {
        instance.Root.SetActive(true);
        instance.retryButton.gameObject.SetActive(false);
        instance._onRetry = onRetry;
        instance.t0 = 0;
        instance.timer = true;
    }

    private void ShowRetryButton()
    {
        retryButton.gameObject.SetActive(true);

    }

    public static void Hide()
    {
        instance.Root.SetActive(false);
        instance.t0 = 0;
        instance.timer = false;
    }

    public static void ShowDialog(string text, bool hasCancel, Action onOk, Action onCancel)
    {
        instance.Dialogtext.text = text;
        instance.dialogboxRoot.SetActive(true);
        instance.okRoot.SetActive(!hasCancel);
        instance.okCancelRoot.SetActive(hasCancel);

        // Old listeners are removed so each button calls only this dialog's callbacks, and each
        // closes the dialog after its callback runs.
        instance.okRoot_onOk.onClick.RemoveAllListeners();
        instance.okCancelRoot_onOK.onClick.RemoveAllListeners();
        instance.okCancelRoot_onCancel.onClick.RemoveAllListeners();

        if (!hasCancel)
        {
            instance.okRoot_onOk.onClick.AddListener(() =>
            {
                onOk();
                instance.dialogboxRoot.SetActive(false);
            });
        }
        if (hasCancel)
        {
            instance.okCancelRoot_onOK.onClick.AddListener(() =>
            {
                onOk();
                instance.dialogboxRoot.SetActive(false);
            });
            instance.okCancelRoot_onCancel.onClick.AddListener(() =>
            {
                onCancel();
                instance.dialogboxRoot.SetActive(false);
            });
        }
    }
}
