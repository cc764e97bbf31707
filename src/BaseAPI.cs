/*
 * Builds a full address by appending a relative path to ServerHandler.instance.Serveraddsress,
 * sends one HTTP request with UnityWebRequest, and hands the response text to a success or error
 * callback. GetRequest takes all of its headers from the caller. Post, PostJsonRequest and
 * PutRequest set their own Accept header and add a Bearer token from ServerHandler.instance.Token
 * when one is stored. Each method only yields the request, so a caller must run it with
 * StartCoroutine on an active MonoBehaviour; the subclasses do this and parse the returned text
 * themselves. Failures are logged in every method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class BaseAPI : MonoBehaviour
{
    /// <summary>
    /// Each pair in data becomes a request header, not a query parameter. data is enumerated
    /// without a null check, so it must be an array; an empty array sends no extra headers. The
    /// error callback receives webRequest.error, the short failure message, rather than the
    /// response body.
    /// </summary>
    public IEnumerator GetRequest(string uri, KeyValuePair<string, string>[] data, Action<string> Successfull,
        Action<string> Error)
    {
        // No separator is inserted, so a path such as "own/wallets" only forms a valid address if
        // the base address ends in a slash.
        string finalUrl = ServerHandler.instance.Serveraddsress + uri;
        if (ServerHandler.instance.showDebug)
        {
            Debug.Log(finalUrl);
        }

        // The using block disposes the request after the callbacks have run. Callbacks receive
        // only the text, so nothing they keep refers to the disposed request.
        using (UnityWebRequest webRequest = UnityWebRequest.Get(finalUrl))
        {
            foreach (var item in data)
            {
                webRequest.SetRequestHeader(item.Key, item.Value);
            }

            // Execution resumes here on a later frame, once the request completes; the coroutine
            // stops early if its hosting object is disabled or destroyed.
            yield return webRequest.SendWebRequest();

            // Both connection failures and HTTP status codes of 400 or more take this branch.
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.Log(finalUrl);
                Debug.Log("Error: " + webRequest.error);
                Error?.Invoke(webRequest.error);
            }
            else
            {
                if (ServerHandler.instance.showDebug)
                {
                    Debug.Log(finalUrl);
                }

                if (ServerHandler.instance.showDebug)
                {
                    Debug.Log("Received: " + webRequest.downloadHandler.text);
                }

                Successfull?.Invoke(webRequest.downloadHandler.text);
            }
        }
    }

    /// <summary>
    /// Each pair is sent as a form field, and a null data array sends an empty form. Unlike
    /// GetRequest, the error callback receives the response body, so an error JSON from the server
    /// reaches the caller; BuyProductAPI parses it.
    /// </summary>
    public IEnumerator Post(string uri, KeyValuePair<string, string>[] data, Action<string> successfull, Action<string> error)
    {
        string finalUrl = ServerHandler.instance.Serveraddsress + uri;
        WWWForm form = new WWWForm();
        if (data != null)
        {
            foreach (var item in data)
            {
                
                Debug.Log("post add data: "+item.Key);
                form.AddField(item.Key, item.Value);
            }
        }

        using (UnityWebRequest www = UnityWebRequest.Post(finalUrl, form))
        {
            www.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            www.SetRequestHeader("Accept", "application/json");
            // The token header is added only when a token is stored. Pairs passed in data never
            // become headers in this method; they are sent only as form fields.
            if (!string.IsNullOrEmpty(ServerHandler.instance.Token))
            {
                www.SetRequestHeader("Authorization", "Bearer " +ServerHandler.instance.Token);
            }

            
            

            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(finalUrl);
                Debug.LogError("error=" + www.error);
                error?.Invoke(www.downloadHandler.text);
            }
            else
            {
                if (ServerHandler.instance.showDebug)
                {
                    Debug.Log(finalUrl);
                }

                successfull?.Invoke(www.downloadHandler.text);
            }
        }
    }

    /// <summary>
    /// Sends the string as a raw UTF-8 JSON body. The Bearer header is left off when addtoken is
    /// false or no token is stored. The error callback receives the response body, not the error
    /// message.
    /// </summary>
    public IEnumerator PostJsonRequest(string url, string json,Action<string> successfull, Action<string> error,bool addtoken=true)
    {
        string finalUrl = ServerHandler.instance.Serveraddsress + url;
        
        if (ServerHandler.instance.showDebug)
        {
            Debug.Log(finalUrl);
        }
        // The request is built by hand so the JSON bytes are sent as they are, with no form
        // encoding. It is disposed explicitly at the end instead of by a using block.
        UnityWebRequest uwr = new UnityWebRequest(finalUrl, "POST");
        byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(json);
        uwr.uploadHandler = new UploadHandlerRaw(jsonToSend);
        uwr.downloadHandler =  new DownloadHandlerBuffer();
        uwr.SetRequestHeader("Content-Type", "application/json");
        uwr.SetRequestHeader("Accept", "application/json");
        if (!string.IsNullOrEmpty(ServerHandler.instance.Token))
        {
            if (addtoken)
            {
                uwr.SetRequestHeader("Authorization", "Bearer " +ServerHandler.instance.Token);
                
            }
        }

        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(finalUrl);
            Debug.LogError("Error While Sending: " + uwr.error);
            error?.Invoke(uwr.downloadHandler.text);
        }
        else
        {
            if (ServerHandler.instance.showDebug)
            {
                Debug.Log(finalUrl);
            }

            if (ServerHandler.instance.showDebug)
            {
                Debug.Log("Received: " + uwr.downloadHandler.text);
            }
            successfull?.Invoke(uwr.downloadHandler.text);

            
        }
        uwr.Dispose();
    }
    
    /// <summary>
    /// Sends a JSON body with PUT and adds the token under the same rule as Post. Like GetRequest,
    /// it passes uwr.error on failure. On success it logs the body whether or not showDebug is set.
    /// </summary>
    public IEnumerator PutRequest(string url,string json,  Action<string> onSucessful, Action<string> onFailed)
    {
        byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(json);
        string finalUrl = ServerHandler.instance.Serveraddsress + url;
        
        UnityWebRequest uwr = UnityWebRequest.Put(finalUrl,jsonToSend);
        uwr.downloadHandler =  new DownloadHandlerBuffer();
        uwr.SetRequestHeader("Content-Type", "application/json");
        uwr.SetRequestHeader("Accept", "application/json");

        
        if (!string.IsNullOrEmpty(ServerHandler.instance.Token))
        {
            uwr.SetRequestHeader("Authorization", "Bearer " +ServerHandler.instance.Token);
        }

        yield return uwr.SendWebRequest();
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log("Error While Sending PutRequest: " + uwr.error);
            onFailed?.Invoke(uwr.error);
        }
        else
        {
            Debug.Log("Received PutRequest: " + uwr.downloadHandler.text);
            onSucessful?.Invoke(uwr.downloadHandler.text);
        }
        uwr.Dispose();
    }
}
