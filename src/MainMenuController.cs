/*
 * Main menu singleton: applies the saved music and SFX switches, refreshes the wallet one second
 * after start, and opens the profile or settings page through their IMenuPageHandler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
public class MainMenuController : MonoBehaviour
{

    public static MainMenuController instance;
    public GameObject profile;
    public GameObject settings;
    public AudioSource MainMenuMusic;
    public AudioSource MainMenuSFX;
    public ChargeWalletPanel chargeWallet;
    public NotEnoughMoneyWarning noMoneyCarging;
    void Start()
    {
        instance = this;
        // Missing keys default to 1, so music and effects start enabled.
        MainMenuMusic.enabled = PlayerPrefs.GetInt("MenuMusic", 1) == 1;
        MainMenuSFX.enabled = PlayerPrefs.GetInt("MenuSFX", 1) == 1;
        // Called by name, so renaming UpdateWallet stops this refresh.
        Invoke("UpdateWallet", 1);

    }

    public void UpdateWallet()
    {
        ServerHandler.GetClass<GetUserWalletAPI>().GetUserWalletFunc((str) =>
        {

        }, null);

    }


    void Update()
    {
    }
    public void ShowProfile()
    {
        profile.GetComponent<IMenuPageHandler>()._show();
    }
    public void ShowSettings()
    {
        settings.GetComponent<IMenuPageHandler>()._show();
    }
}
