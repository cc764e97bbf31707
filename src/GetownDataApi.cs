/*
 * Fetches the signed-in user's own profile from the "own" endpoint and keeps its name, score,
 * level, id and email in public fields. It also maps stored avatar and flag ids to sprites from
 * lists assigned in the inspector. GetownData sends the bearer token from ServerHandler,
 * deserializes the reply into Root and copies its data before calling the success callback. Avatar
 * and flag choices live in PlayerPrefs, so the getters read them again on each call.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GetownDataApi : BaseAPI
{


	public string username;
	public int score;
	public int level;

	public List<Sprite> AllAvatars;
	public List<Sprite> Flags;

	public Sprite GetMyAvatar()
    {
		avatarId = PlayerPrefs.GetInt("AvatarId", 0);
		// An out-of-range stored id is reset to 0 in both the field and PlayerPrefs, so the final
		// lookup reads 0; with 3 avatars, a saved 5 returns AllAvatars[0].
		if (avatarId >= AllAvatars.Count)
        {
			avatarId = 0;
			PlayerPrefs.SetInt("AvatarId", 0);
        }
		return AllAvatars[PlayerPrefs.GetInt("AvatarId", 0)];
	}

	public Sprite GetAvatar(int id)
	{
		if (id >= AllAvatars.Count) { id = 0; }
		return AllAvatars[id];
	}

	public Sprite GetFlag(int id)
	{
		if (id >= Flags.Count) { id = 0; }
		return Flags[id];
	}

	public int avatarId;
	public int FlagId {
		get => PlayerPrefs.GetInt("FlagId");
		set => PlayerPrefs.SetInt("FlagId",value);
	}

	public string usernameUI
	{
		// Falls back to the last fetched username until a UI name has been saved.
		get=> PlayerPrefs.GetString("usernameUI",username);
		set=> PlayerPrefs.SetString("usernameUI", value);
	}

	public int id;
	public string email;
	
	public Sprite GetMyFlag()
	{
		// Reads the key "MyFlag", not "FlagId", but assigns through the FlagId property, so
		// calling this also overwrites the stored "FlagId".
		FlagId = PlayerPrefs.GetInt("MyFlag", 0);
		if (FlagId >= Flags.Count)
		{
			FlagId = 0;
			PlayerPrefs.SetInt("MyFlag", 0);
		}
		return Flags[PlayerPrefs.GetInt("MyFlag", 0)];
	}

	public void GetownData(Action<string> onSucessful, Action<string> onFailed)
	{
		KeyValuePair<string, string>[] postData = {
			new KeyValuePair<string, string>("Authorization", "Bearer " + ServerHandler.instance.Token)
		};

		StartCoroutine(GetRequest("own", postData, ((txt) =>
		{
			if (ServerHandler.instance.showDebug)
			{
				Debug.Log("GetUserDataApi=" + txt);
			}			

			myDeserializedClass = JsonConvert.DeserializeObject<Root>(txt);
			username = myDeserializedClass.data.name;
			score = myDeserializedClass.data.score;
			level = myDeserializedClass.data.level;
			id = myDeserializedClass.data.id;
			email= myDeserializedClass.data.email;

			onSucessful?.Invoke(txt);


		}), (txt) =>
		{
			Debug.Log("Error: ");
			onFailed?.Invoke(txt);

		}));
	}

	Root myDeserializedClass;

	public class ProfileUrl
	{
	}

	public class Data
	{
		public int id { get; set; }
		public string name { get; set; }
		public string email { get; set; }
		public int score { get; set; }
		public int level { get; set; }
		public string role { get; set; }
		public object profile_path { get; set; }
		public ProfileUrl profile_url { get; set; }
	}

	public class Root
	{
		public Data data { get; set; }
	}

}
