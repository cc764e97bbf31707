/*
 * Fetches the first page of the user's products, turns each entry into a productsClass record and
 * announces the rebuilt list through OnallProductChanged. Datum, Links, Meta and Root mirror the
 * paged JSON for Newtonsoft; productsClass and BoardDataClass are Unity-serializable records used
 * by the game. Each product's state comes from the PlayerPrefs key "Product_" + id, which
 * BuyProductAPI writes after a purchase. A free "Default" entry with id 0 in the Onboard state is
 * placed first whenever the list is filled.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public class GetUserProductsApI: BaseAPI
{
    
    public class Datum
    {
        public int id { get; set; }
        public string name { get; set; }
        public int min_level { get; set; }
        public int usdt_price { get; set; }
        public int taldavio_price { get; set; }
        public string description { get; set; }
        public string image_path { get; set; }
        public string image_url { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
    }

    public class Links
    {
        public string first { get; set; }
        public string last { get; set; }
        public object prev { get; set; }
        public object next { get; set; }
        public string url { get; set; }
        public string label { get; set; }
        public bool active { get; set; }
    }

    public class Meta
    {
        public int current_page { get; set; }
        public int from { get; set; }
        public int last_page { get; set; }
        public List<Link> links { get; set; }
        public string path { get; set; }
        public int per_page { get; set; }
        public int to { get; set; }
        public int total { get; set; }
    }

    public class Root
    {
        /// <summary>
        /// Null when the JSON has no data array; in that case the parse branch below leaves
        /// allProduct empty.
        /// </summary>
        [CanBeNull] public List<Datum> data { get; set; }
        public Links links { get; set; }
        public Meta meta { get; set; }
    }
    /// <summary>
    /// Stored in PlayerPrefs as an int: 0 none, 1 Onboard, 2 Owned.
    /// </summary>
    public enum ProductStateEnum
    {
        none = 0,
        Onboard = 1,
        Owned = 2
    }
    
    [Serializable]
    public class BoardDataClass
    {
        [SerializeField]
        public string name;
        [SerializeField]
        public int productId;
        [SerializeField]
        public Texture productTexture;
        [SerializeField]
        public Sprite productsprite;
        [SerializeField] 
        public int minLevel;
        [SerializeField] 
        public int usdtPrice;
        [SerializeField] 
        public int taldavioPrice;
    }

    [Serializable]
    public class productsClass
    {
        [SerializeField]
        public int id;
        [SerializeField]
        public string name;
        [SerializeField]
        public ProductStateEnum state;

        [SerializeField] 
        public int minLevel;
        [SerializeField] 
        public int usdtPrice;
        [SerializeField] 
        public int taldavioPrice;
    }
    
    /// <summary>
    /// The last parsed reply; it is replaced only when the body is parsed.
    /// </summary>
    private Root myDeserializedClass;
    /// <summary>
    /// Cleared and refilled in place, so code that holds this list sees the new contents.
    /// </summary>
    public List<productsClass> allProduct;
    public List<BoardDataClass> allBoardData;
    public Action OnallProductChanged;
    
    
    public void GetUserProducts(Action<string> onSucessful, Action<string> onFailed)
    {
        
        
        // GetRequest sends this pair as a real request header.
        KeyValuePair<string, string>[] data = new KeyValuePair<string, string>[1];
        data[0] = new KeyValuePair<string, string>("Authorization", "Bearer " +ServerHandler.instance.Token);
        StartCoroutine(GetRequest("own/products?page=1&limit=10&name=", data,(txt) =>
        {
            if (ServerHandler.instance.showDebug)
            {
                Debug.Log("GetUserProducts=" + txt);
            }
            
            // The branch is chosen by a substring test. Any "[]" in the body, such as an empty
            // data array, selects it, and the body is then not parsed at all.
            if (txt.Contains("[]"))
            {
                Debug.LogWarning("GetUserProducts exception . it has []");
                allProduct.Clear();
                allProduct.Add(new productsClass() { id= 0, name = "Default" , state =  ProductStateEnum.Onboard , taldavioPrice = 0 ,minLevel = 0 , usdtPrice = 0});
            }
            else
            {
                // Ignoring nulls and unknown members lets the reply carry extra fields, or nulls
                // for int properties, without throwing.
                var jsonSerializerSettings = new JsonSerializerSettings();
                jsonSerializerSettings.NullValueHandling = NullValueHandling.Ignore;
                               jsonSerializerSettings.MissingMemberHandling = MissingMemberHandling.Ignore;

                myDeserializedClass = JsonConvert.DeserializeObject<Root>(txt, jsonSerializerSettings);
                
                allProduct.Clear();
                
                if (myDeserializedClass.data != null)
                {
                    allProduct.Add(new productsClass() { id= 0, name = "Default" , state =  ProductStateEnum.Onboard , taldavioPrice = 0 ,minLevel = 0 , usdtPrice = 0});
                    foreach (var datum in myDeserializedClass.data)
                    {
                        allProduct.Add( new productsClass()
                            {
                                id= datum.id, name = datum.name , state =   PlayerPrefs.HasKey("Product_"+datum.id) ?  (ProductStateEnum)PlayerPrefs.GetInt("Product_"+datum.id) : ProductStateEnum.Owned, minLevel =  datum.min_level,taldavioPrice = datum.taldavio_price, usdtPrice = datum.usdt_price
                            });
                    }
                }
                
            }
            
            // Both notifications fire after allProduct is rebuilt, on either branch: first the
            // caller's callback, then the list-changed event.
            onSucessful?.Invoke(txt);
            OnallProductChanged?.Invoke();
        },
            (txt) =>
            {
                Debug.Log("Error: ");
                onFailed?.Invoke(txt);
            }
            ));
    }
}
