/*
 * Login screen: goes straight to scene 1 in offline mode, resumes with a stored token, or sends
 * the typed or guest credentials to the Login API. Each successful path goes through AfterLogin,
 * which fetches the wallet, then the user's own data, and only then loads scene 1.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
public class Loginage : MonoBehaviour
{
    public TMP_InputField email;
    public TMP_InputField Password;
    public GameObject UserNotFound;
    void Start()
    {
        if (ServerHandler.instance.workOffline)
        {
            Loading.Hide();
            SceneManager.LoadScene(1);
            return;
        }
        if (!string.IsNullOrEmpty(ServerHandler.instance.GetToken()))
        {
            // While waiting, the loading overlay's retry reloads scene 0.
            Loading.Show(() =>
            {
                SceneManager.LoadScene(0);
            });
            AfterLogin();
        }

    }

    void Update()
    {

    }
    public void Login()
    {
        // Both fields must be filled; otherwise nothing happens and no error is shown.
        if (string.IsNullOrEmpty(email.text) || string.IsNullOrEmpty(Password.text))
            return;

        UserNotFound.SetActive(false);
        Login login = ServerHandler.GetClass<Login>();
        Loading.Show(() =>
        {
            SceneManager.LoadScene(0);
        });
        login.UserLogin(email.text, Password.text, (s) =>
        {
            Debug.Log("UserLogin success" + s);
            Loading.Hide();
            AfterLogin();
        }, (s) =>
        {
            Debug.Log("UserLogin error" + s);
            Loading.Hide();
            UserNotFound.SetActive(true);
        });
    }

    public void LoginGuest()
    {
        Login login = ServerHandler.GetClass<Login>();

        login.UserLogin("", "", (s) =>
        {
            Debug.Log("success" + s);
            AfterLogin();
        }, (s) =>
        {
            Debug.Log("error" + s);
        });

    }

    public void AfterLogin()
    {
        ServerHandler.GetClass<GetUserWalletAPI>().GetUserWalletFunc((str) =>
        {
            ServerHandler.GetClass<GetownDataApi>().GetownData((str2) =>
            {
                Loading.Hide();
                SceneManager.LoadScene(1);
            }, null);
        }, null);
        // Products are requested without waiting, and scene 1 does not depend on them.
        ServerHandler.GetClass<GetUserProductsApI>().GetUserProducts(null, null);

    }
}
