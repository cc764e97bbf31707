/*
 * Drives the settings popup: it shows and hides the popup with a scale animation and toggles
 * main-menu music and sound effects. OnEnable copies the current enabled state of the main menu
 * audio sources. Each toggle flips that copy, updates its check mark, saves 1 or -1 to PlayerPrefs
 * and applies the new state to the source.
 */
using UnityEngine;

public class Settings : MonoBehaviour, IMenuPageHandler
{
    public LeanTweenType ShowProfileEase;

    public GameObject bakground;
    public GameObject root;

    public bool MainMenuMusicState;
    public bool MainMenuSFXState;
    public GameObject musicCheck;
    public GameObject SFXCheck;

    // Start is called before the first frame update
    void Start()
    {
        
    }



    private void OnEnable()
    {
        MainMenuMusicState = MainMenuController.instance.MainMenuMusic.enabled;
        MainMenuSFXState = MainMenuController.instance.MainMenuSFX.enabled;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void _show()
    {
        bakground.SetActive(true);
        gameObject.SetActive(true);
        root.transform.localScale = Vector3.zero;

        LeanTween.scale(root, Vector3.one, 0.5f).setEase(ShowProfileEase);

    }
    public void _close()
    {
        bakground.SetActive(false);
        // Scale is reset to one before shrinking so the close animation starts from full size even
        // if the show tween is still running; the object is disabled only after the tween
        // completes.
        root.transform.localScale = Vector3.one;
        LeanTween.scale(root, Vector3.zero, 0.3f).setEase(ShowProfileEase).setOnComplete(() =>
        {
            gameObject.SetActive(false);

        });


    }
    public MonoBehaviour GetMono()
    {
       return this;
    }

    public void MusicToggle() {
        MainMenuMusicState = !MainMenuMusicState;

        musicCheck.SetActive(MainMenuMusicState);

        PlayerPrefs.SetInt("MenuMusic", MainMenuMusicState?1:-1);
        MainMenuController.instance.MainMenuMusic.enabled = MainMenuMusicState;

    }

    public void SFXToggle()
    {
        MainMenuSFXState = !MainMenuSFXState;
        SFXCheck.SetActive(MainMenuSFXState);

        PlayerPrefs.SetInt("MenuSFX", MainMenuSFXState ? 1 : -1);
        MainMenuController.instance.MainMenuSFX.enabled = MainMenuSFXState;

    }

}
