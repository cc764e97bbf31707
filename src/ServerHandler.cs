/*
 * Holds the shared handler that carries the auth token and debug flags, survives scene loads and
 * hosts the API components on its own object.
 */
using UnityEngine;

public class ServerHandler : MonoBehaviour
{
    public static ServerHandler instance;
    public string Serveraddsress;
    private void Start()
    {
        instance = this;
        DontDestroyOnLoad(this.gameObject);
        Token =  PlayerPrefs.GetString("token", "");
    }

    private void Update()
    {

    }

    public static T GetClass<T>() where T : MonoBehaviour
    {
        // Reuses an existing component of type T or adds one, so each API class exists once on the
        // handler; Start must already have set instance.
        T component = instance.GetComponent<T>();
        if (component != null) { return component; }
        else { return instance.gameObject.AddComponent<T>(); }
    }

    [ContextMenu("ClearToken")]
    public void ClearToken() { PlayerPrefs.DeleteKey("token"); }

    public string Token;

    public string GetToken() {
        if (string.IsNullOrEmpty(Token))
        {
            Token = PlayerPrefs.GetString("token", "");
        }
        return Token; 
    }

    public void SetToken(string token) { PlayerPrefs.SetString("token", token); Token = token; }

    public bool showDebug;
    public bool workOffline;


}
