/*
 * Buys one product with a form POST and keeps the wallet amounts the server returns when a
 * purchase is refused. On success it marks the product as Owned in PlayerPrefs and asks
 * GetUserProductsApI to reload its list, which reads the same PlayerPrefs key.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;


public class BuyProductAPI: BaseAPI
{
    [Serializable]
    public class Wallet
    {
        public int usdt;
        public int taldavio;
    }
    
    
    [Serializable]
    public class MustHaveInWallet
    {
        public Wallet wallet;
    }
    

    /// <summary>
    /// Filled from the error body of the last failed purchase. A successful purchase leaves it
    /// unchanged.
    /// </summary>
    public MustHaveInWallet needcoin;
    public void BuyProduct(string productID,Action<string> onSucessful, Action<string> onFailed)
    {
        Debug.Log("BuyProduct   " + productID );
        KeyValuePair<string, string>[] data = new KeyValuePair<string, string>[1];
        // BaseAPI.Post sends this pair as a form field; the Authorization header itself comes from
        // Post's own token check.
        data[0] = new KeyValuePair<string, string>("Authorization", "Bearer " +ServerHandler.instance.Token);
        StartCoroutine(Post("products/"+productID+"/buy", data,(txt) =>
        {
            // Product 7, for example, is stored as "Product_7" = 2, the int value of Owned.
            PlayerPrefs.SetInt("Product_"+productID,(int)GetUserProductsApI.ProductStateEnum.Owned);
            Debug.Log("BuyProduct Success: " + txt);
            ServerHandler.GetClass<GetUserProductsApI>().GetUserProducts(null,null);
            onSucessful?.Invoke(txt);
        },
            (str) =>
            {
                Debug.Log("BuyProduct Error: " + str);
                
                // The error body is expected to be JSON with a wallet object. A body that is not
                // valid JSON makes this call throw before onFailed runs.
                needcoin = JsonConvert.DeserializeObject<MustHaveInWallet>(str);
                onFailed?.Invoke(str);
            }
        ));
    }
}
