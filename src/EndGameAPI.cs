/*
 * A BaseAPI subclass that holds only a public apiKey string and defines no request.
 */
using UnityEngine;
using UnityEngine.Networking;


public class EndGameAPI: BaseAPI
{


    public string apiKey = "YOUR_API_KEY";

    
   
}
