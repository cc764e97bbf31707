/*
 * Holds one API key string that can be edited in the inspector and adds no requests of its own.
 */
using UnityEngine;

public class StartGameAPI : BaseAPI
{
    public string apiKey = "YOUR_API_KEY";

}
