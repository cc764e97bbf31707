/*
 * Splash screen: shows the app version and fills a bar at speed per second. After a fixed five
 * seconds it invokes onFinishAction, however full the bar is.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class LoadingContoller : MonoBehaviour
{
    public Image loadingBar;
    public float speed;

    public UnityEngine.Events.UnityEvent onFinishAction;
    public TextMeshProUGUI version;
    void Start()
    {
        version.text = "Version:" + Application.version;
        loadingBar.fillAmount = 0;
        StartCoroutine(LoadGame());
    }

    void Update()
    {
        // Stops adding once the bar reaches 1.
        if (!(loadingBar.fillAmount < 1))
            return;
        loadingBar.fillAmount += Time.deltaTime * speed;

    }

    private IEnumerator LoadGame()
    {
        yield return new WaitForSeconds(5);
        onFinishAction?.Invoke();
    }
}
