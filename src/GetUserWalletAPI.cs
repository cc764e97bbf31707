/*
 * Loads the user's wallets, keeps the parsed list, and reports the usdt and taldavio balances as
 * strings through two callbacks and as ints in public fields. GetUSDT and GetTALDAVIO search the
 * last parsed reply by type. They return "0" when nothing has been parsed yet or no entry matches,
 * so UpdateUI can run before any load. A deserialization error, or an unauthorized reply, clears
 * the stored token.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class GetUserWalletAPI: BaseAPI
{
    

    public class User
    {
        public int id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string address { get; set; }
        public int level { get; set; }
        public int score { get; set; }
        public string role { get; set; }
        public string last_login { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public object profile_path { get; set; }
    }

    public class Datum
    {
        public int id { get; set; }
        public int coin { get; set; }
        public string type { get; set; }
        public User user { get; set; }
    }

    public class Root
    {
        public List<Datum> data { get; set; }
    }
    private Root myDeserializedClass;


    public Action<string> OnTALDAVIOUpdate;
    public Action<string> OnUSDTUpdate;

    
    //local
    public int usdt;
    public int taldavio;

    public void GetUserWalletFunc(Action<string> onSucessful, Action<string> onFailed)
    {
        
        
        KeyValuePair<string, string>[] data = new KeyValuePair<string, string>[1];
        data[0] = new KeyValuePair<string, string>("Authorization", "Bearer " +ServerHandler.instance.Token);
        StartCoroutine(GetRequest("own/wallets", data,(txt) =>
        {
            if (ServerHandler.instance.showDebug)
            {
                Debug.Log(txt);
            }
            
            
            // The Error handler marks each error as handled so Newtonsoft does not throw. It then
            // clears the token, stops this object's coroutines and loads the scene at build index
            // 1.
            myDeserializedClass = JsonConvert.DeserializeObject<Root>(txt,new JsonSerializerSettings()
            {
                Error = (sender, args) =>
                {
                    args.ErrorContext.Handled = true;
                    ServerHandler.instance.ClearToken();
                    StopAllCoroutines();
                    SceneManager.LoadScene(1); // when user not have token and try to do something while it should registered at first
                }
            });
            
            // Callers are notified before the fields below change, so onSucessful still sees the
            // previous usdt and taldavio values.
            onSucessful?.Invoke(txt);

            UpdateUI();

            // int.Parse reverses the getters' ToString: a coin of 120 becomes "120" and then 120
            // again.
            usdt = int.Parse(GetUSDT());
            taldavio = int.Parse(GetTALDAVIO());


        },
            (txt) =>
            {
                Debug.Log("Error: ");
                // Compared against the exact error text that GetRequest passes on for a 401 reply.
                if (txt == "HTTP/1.1 401 Unauthorized")
                {
                    // the server does not know the token: it is cleared and the login shows again
                    ServerHandler.instance.ClearToken();
                    Loading.Hide();
                }
                onFailed?.Invoke(txt);
            }
            ));
    }


    public string GetUSDT()
    {
        // Returns the coin of the first wallet whose type is exactly "usdt"; the comparison is
        // case-sensitive.
        var USDT = myDeserializedClass?.data.Find(r => r.type=="usdt");
        if (USDT == null)
        {
            return "0";
        }

        return USDT.coin.ToString();
    }
    
    public string GetTALDAVIO()
    {
        var TALDAVIO = myDeserializedClass?.data.Find(r => r.type=="taldavio");
        if (TALDAVIO == null)
        {
            return "0";
        }

        return TALDAVIO.coin.ToString();
    }

    /// <summary>
    /// Each callback runs only if it has a subscriber, with taldavio reported before usdt.
    /// </summary>
    public void UpdateUI()
    {
        if (OnTALDAVIOUpdate != null)
        {
            OnTALDAVIOUpdate(GetTALDAVIO());
        }
        if (OnUSDTUpdate != null)
        {
            OnUSDTUpdate(GetUSDT());
        }
    }
}
