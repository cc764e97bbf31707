/*
 * Logs a user in against "auth/login" and keeps the returned user record, storing the token
 * through ServerHandler and marking product 0 as onboard in PlayerPrefs. UserLogin posts the email
 * and password as JSON and saves the name and id for later sessions. GetUserData rebuilds a record
 * from PlayerPrefs when no login has happened in this run. UserLoginTest posts fixed form
 * credentials instead of its arguments, then fetches the wallet and buys a product in sequence.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class Login : BaseAPI
{
    

    [SerializeField] UserData userData;
    public  void UserLoginTest(string email, string password, Action<string> onSucessful, Action<string> onFailed)
    {
        KeyValuePair<string, string>[] postData = {
            new KeyValuePair<string, string>("email", "tester@example.com"),
            new KeyValuePair<string, string>("password", "password")
        };

        StartCoroutine(Post("auth/login", postData, ((txt) =>
        {
            userData = JsonConvert.DeserializeObject<Login.UserData>(txt);

            Debug.Log(userData.Data.ToString());
            // Sets the token field directly, unlike UserLogin, so the token is not written to
            // PlayerPrefs.
            ServerHandler.instance.Token = userData.Data.token;

            onSucessful(txt);
            Debug.Log("1");
            ServerHandler.GetClass<GetUserWalletAPI>().GetUserWalletFunc(null, null);
            Debug.Log("2");
            ServerHandler.GetClass<BuyProductAPI>().BuyProduct("2005", null, null);
            PlayerPrefs.SetInt("Product_0", (int)GetUserProductsApI.ProductStateEnum.Onboard);

        }), (str) =>
        {
            Debug.Log("Error: ");
            onFailed(str);

        }));
    }

    [Serializable]
    public class Data
    {
        public int ID;
        public string Name;
        public string email;
        /// <summary>
        /// Score and level are strings here, unlike the ints in GetownDataApi.Data.
        /// </summary>
        public string score;
        public string level;
        public string token;
        public override string ToString()
        {
            return string.Format("ID={0}   Name={1}   email={2}     score={3}    level={4}", ID,Name,email,score,level);
        }
    }

    [Serializable]
    public class UserData
    {
        public Data Data;
    }

    private void SaveUserdataToPlayerPrefs(UserData _userData)
    {
        PlayerPrefs.SetString("userName", _userData.Data.Name);
        PlayerPrefs.SetInt("userID", _userData.Data.ID);

    }

    public UserData GetUserData()
    {
        // Built once, with ID -1 and level "-1" when nothing was saved; later calls return the
        // same object until a login replaces it.
        if (userData == null) {
            userData = new UserData()
            {
                Data = new Data()
                {
                    Name = PlayerPrefs.GetString("userName", ""),
                    ID = PlayerPrefs.GetInt("userID", -1),
                    level = "-1",
                    token = PlayerPrefs.GetString("token", "")
                }
            };
        }
        return userData;
    }

    public void UserLogin(string email, string password, Action<string> onSucessful, Action<string> onFailed) 
    {
        Debug.Log("UserLogin   " + email);
        LoginForm form = new LoginForm() { email = email, password = password };


        string json = JsonConvert.SerializeObject(form);

        StartCoroutine(PostJsonRequest("auth/login", json, ((txt) =>
        {
            userData = JsonConvert.DeserializeObject<Login.UserData>(txt);

            Debug.Log("userData=" + userData.Data.ToString());
            // The token is set before the success callback so code run from that callback can
            // already send authorized requests.
            ServerHandler.instance.SetToken(userData.Data.token);
            SaveUserdataToPlayerPrefs(userData);
            PlayerPrefs.SetInt("Product_0", (int)GetUserProductsApI.ProductStateEnum.Onboard);
            onSucessful(txt);

        }), (str) =>
        {
            Debug.Log("UserLogin Error: " + str);
            onFailed?.Invoke(str);

        }, true));
       
    }

    public class LoginForm {
        public string email { get; set; }
        public string password { get; set; }
    }
}
