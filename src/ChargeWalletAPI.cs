/*
 * Asks the server to charge the wallet with an amount in one currency and keeps the payment link
 * it returns. The request is a JSON POST with the Bearer token. The reply is parsed into
 * ResponseData, and its payment url is copied to URL before the caller is notified.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public class ChargeWalletAPI: BaseAPI
{
    
    /// <summary>
    /// Newtonsoft uses these property names as the JSON keys "amount" and "type"; both values are
    /// sent as strings.
    /// </summary>
    public class RequestData
    {
        public string amount { get; set; }
        public string type { get; set; }
    }
    
    [Serializable]
    public class Payment
    {
        [SerializeField]
        public string code;
        [SerializeField]
        public string url;
    }
    
    [Serializable]
    public class ResponseData
    {
        [SerializeField]
        public Payment payment;
    }

    public ResponseData data;
    
    public string URL;
    public void ChargeWallet(int amount,MoneyType type,Action<string> onSucessful, Action<string> onFailed)
    {
        Debug.Log("ChargeWallet   " + amount +"   " + type.ToString() );
        // "usdt" or "taldavio"
        var x = new RequestData() {amount = amount.ToString(), type = type.ToString()};  
        string jsonString = JsonConvert.SerializeObject(x);
        Debug.Log("json:" + jsonString);
        StartCoroutine(PostJsonRequest("own/wallets/charge", jsonString,(txt) =>
        {
            Debug.Log("ChargeWalletAPI Success: " + txt);
            data = JsonConvert.DeserializeObject<ResponseData>(txt);
            // If the reply has no payment object, this line throws and onSucessful is not called.
            URL = data.payment.url;
            onSucessful?.Invoke(txt);
        },
            (str) =>
            {
                Debug.Log("ChargeWalletAPI Error: " + str);
                onFailed?.Invoke(str);
            }
            ,true
        ));
    }
}
