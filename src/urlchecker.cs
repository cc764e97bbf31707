/*
 * Reads a login token from the query string of the page URL and hands it to ServerHandler. Start
 * passes Application.absoluteURL to WebGLHandler, which stores any token found in DeeplinkToken. A
 * value already set on that serialized field is passed on when the URL gives none.
 */
using System;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.UI;
using TMPro;


public class urlchecker : MonoBehaviour
{
    public string DeeplinkToken = "";
    private void Start()
    {
        WebGLHandler(Application.absoluteURL);
        if (!string.IsNullOrEmpty(DeeplinkToken))
        {
            ServerHandler.instance.SetToken(DeeplinkToken);
        }
    }
    public void WebGLHandler(string URL)
    {
        Debug.Log("urlchecker received URL=" + !string.IsNullOrEmpty(URL));
        if (string.IsNullOrEmpty(URL))
        {
            return;
        }
        // new Uri throws if the string is not an absolute URI.
        var uri = new Uri(URL);


        Debug.Log("uri.Query received=" + !string.IsNullOrEmpty(uri.Query));
        // Only a query with this exact prefix carries a token, taken with no URL decoding:
        // "?action=login&token=abc" gives "abc"; any other query gives none.
        string token = uri.Query.StartsWith("?action=login&token=") ? uri.Query.Replace("?action=login&token=", "") : "";
        Debug.Log("token received=" + !string.IsNullOrEmpty(token));
        if (!string.IsNullOrEmpty(token))
        {
            DeeplinkToken = token;
        }

        Debug.Log("DeeplinkToken set=" + !string.IsNullOrEmpty(DeeplinkToken));

    }
}
