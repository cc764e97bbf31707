/*
 * Runs the profile panel. It opens with a LeanTween scale-in, fills the name, level, avatar and
 * flag from GetownDataApi, and closes with a scale-out. Avatar and flag choices are saved in
 * PlayerPrefs under "AvatarId" and "MyFlag", after which both the profile images and the main-menu
 * images are refreshed from GetownDataApi. A name change only updates GetownDataApi.usernameUI
 * locally. An email change is sent through UpdateOwnAPI and shown only when the request succeeds.
 */
using System;
using TMPro;
using UnityEngine;
using Image = UnityEngine.UI.Image;

[Serializable]
public class ProfileController : MonoBehaviour,IMenuPageHandler
{
    public LeanTweenType ShowProfileEase;
    public GameObject bakground;
    public GameObject root;
    public GameObject AvatarSelection;

    public TextMeshProUGUI userName;
    public TextMeshProUGUI Email;

    public Image Avatar;
    public Image AvatarInMainMenu;

    public GameObject ChangeNamePanel;
    public GameObject ChangeEmailPanel;

    public TextMeshProUGUI usernameinChangeProfile;
    public TextMeshProUGUI EmailinChangeProfile;

    public TMP_InputField inputName;
    public TMP_InputField inputEmail;

    public TextMeshProUGUI coins;
    public TextMeshProUGUI Level;

    public int flagId;
    public Image flag;
    public Image FlagInMainMenu;

    public GameObject flagSelection;


    /// <summary>
    /// Name and email are filled once here; _show refreshes the name but not the email.
    /// </summary>
    void Start()
    {
        userName.text = ServerHandler.GetClass<GetownDataApi>().usernameUI;
        Email.text = ServerHandler.GetClass<GetownDataApi>().email;
    }

    private void Update()
    {
    }

    public void _show()
    {
        bakground.SetActive(true);
        gameObject.SetActive(true);
        // Starting from zero scale makes every opening grow from nothing to full size over 0.5
        // seconds.
        root.transform.localScale = Vector3.zero;
        LeanTween.scale(root, Vector3.one, 0.5f).setEase(ShowProfileEase);
        UpdateAvatar();
        Level.text = "level :" + ServerHandler.GetClass<GetownDataApi>().level;
        userName.text = ServerHandler.GetClass<GetownDataApi>().usernameUI;

        flag.sprite = ServerHandler.GetClass<GetownDataApi>().GetMyFlag();
        Debug.Log("usernameUI=" + ServerHandler.GetClass<GetownDataApi>().usernameUI);
    }

    public void UpdateAvatar()
    {
        Avatar.sprite = ServerHandler.GetClass<GetownDataApi>().GetMyAvatar();
        AvatarInMainMenu.sprite = ServerHandler.GetClass<GetownDataApi>().GetMyAvatar();
    }

    public void UpdateFlag()
    {
        flag.sprite = ServerHandler.GetClass<GetownDataApi>().GetMyFlag();
        FlagInMainMenu.sprite = ServerHandler.GetClass<GetownDataApi>().GetMyFlag();
    }

    public void _close()
    {
        bakground.SetActive(false);
        // Resetting to full scale makes the 0.3 second shrink always start from one. The
        // background hides at once, but the panel is deactivated only when the shrink completes.
        root.transform.localScale = Vector3.one;
        LeanTween.scale(root, Vector3.zero, 0.3f).setEase(ShowProfileEase).setOnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Returns this component so code that holds the IMenuPageHandler interface can reach it as a
    /// MonoBehaviour.
    /// </summary>
    public MonoBehaviour GetMono()
    {
        return this;
    }

    public void ShowAvatarSelection()
    {
        AvatarSelection.SetActive(true);
    }

    public void SelectAvatar(int id)
    {
        Debug.Log("SelectAvatar" + id);
        // The id is stored one higher than the index: choosing index 0 saves AvatarId 1.
        PlayerPrefs.SetInt("AvatarId", id + 1);
        AvatarSelection.SetActive(false);
        UpdateAvatar();
    }

    public void SelectFlag(int id)
    {
        Debug.Log("SelectFlag" + id);
        // Unlike the avatar, the flag index is stored unchanged.
        PlayerPrefs.SetInt("MyFlag", id);
        flagSelection.SetActive(false);
        UpdateFlag();
    }

    public void UpdateUername()
    {
        // Only the local display name changes; no request is sent.
        ServerHandler.GetClass<GetownDataApi>().usernameUI = inputName.text;
        ChangeNamePanel.SetActive(false);
        userName.text = ServerHandler.GetClass<GetownDataApi>().usernameUI;
    }

    public void ShowChangeNamePanel()
    {
        ChangeNamePanel.SetActive(true);
        usernameinChangeProfile.text = ServerHandler.GetClass<GetownDataApi>().usernameUI;
    }

    public void ShowChangeEmailPanel()
    {
        ChangeEmailPanel.SetActive(true);
        EmailinChangeProfile.text = ServerHandler.GetClass<GetownDataApi>().email;
    }

    public void UpdateEmail()
    {
        // Sends the current username, the typed email and an empty string as the third argument.
        // The panel closes without waiting for the reply, and on failure the displayed email keeps
        // its old value.
        ServerHandler.GetClass<UpdateOwnAPI>().UpdateOwnFunc(ServerHandler.GetClass<GetownDataApi>().username,
            inputEmail.text, "", (str) =>
            {
                Email.text = inputEmail.text;
            }, (str) =>
            {
            });
        ChangeEmailPanel.SetActive(false);
    }
}
