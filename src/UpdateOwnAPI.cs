/*
 * Sends a PUT to the "own" endpoint with the new name, email and password as JSON and passes the
 * reply text to the caller's callbacks.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;


public class UpdateOwnAPI : BaseAPI
{
    public void UpdateOwnFunc(string _name, string _email, string _password, Action<string> onSucessful, Action<string> onFailed)
    {
        Debug.Log("UpdateOwnFunc");
        OwnData dt = new OwnData() { name =_name, email=_email, password=_password };

        string json = JsonConvert.SerializeObject(dt);

        StartCoroutine(PutRequest("own", json, ((txt) =>
        {
            Debug.Log("UpdateOwnFunc success="+txt);
            
            // onSucessful must not be null here; only the failure callback is null-checked.
            onSucessful(txt);

        }), (txt) =>
        {
            Debug.Log("UpdateOwnFunc Error: "+txt);
            onFailed?.Invoke(txt);

        }));
    }

    public class OwnData
    {
        public string name;
        public string email;
        public string password;
    }
}
