/*
 * Singleton MonoBehaviour that reports stats to a remote server with HTTP GET requests. AddToDB
 * first runs CheckNetworkConnection, which resets m_connected to null; TestConnection then sets it
 * to true or false, after offering the user a retry if asked. Only when it is true does AddToDB
 * build a query with the hashed device key, the table and parallel fields[] and values[] arrays.
 * It sends the query and keeps the response text in m_lastResults. Failures are logged and
 * otherwise ignored.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;

public class Database : MonoBehaviour {
	public const string secretKey = "YOUR_SECRET_KEY";
	// bump this number when there is a major change of the high score table
	public const int leaderboardVersion = 4;

	public const string connectionCheckURL	= "http://stats.example/crashdivedata/checkconnection.php";
	public const string addStatsURL 		= "http://stats.example/crashdivedata/addstats3.php?";
	public const string getHighScoresURL	= "http://stats.example/crashdivedata/gethighscores5.php?";

	/// <summary>
	/// Three states: null before a check or while one runs, then true or false.
	/// </summary>
	public bool? m_connected = null;

	/// <summary>
	/// Static, so the last response survives the instance being replaced.
	/// </summary>
	public static string m_lastResults = null;
	
	public class dbInsertItem {
		public string table;
		public List<KeyValuePair<string, string>> data;
		public dbInsertItem(string theTable, List<KeyValuePair<string, string>> theData) {
			table = theTable;
			data = theData;
		}
	}
	
	#region singleton
	/// <summary>
	/// Looks for an existing "Database" object first and creates one only when none has the
	/// component.
	/// </summary>
	public static Database Instance {
		get {
			if (instance == null) {
				GameObject obj = GameObject.Find("Database");
				if(obj) {
					instance = obj.GetComponent<Database>();	
				}
				if(instance == null) {
					instance = new GameObject("Database").AddComponent<Database>();	
				}
			}
			return instance;
		}
	}
	
	private static Database instance;
	
	public void OnApplicationQuit() {
		// release reference on exit
		instance = null;
	}
	#endregion
	
	#region hashing functions
	public static string Md5Sum(string strToEncrypt)
	{
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
	
		// encrypt bytes
		System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
	
		// Convert the encrypted bytes back to a string (base 16)
		string hashString = "";
	
		for (int i = 0; i < hashBytes.Length; i++)
		{
			// Each byte becomes two lowercase hex digits, so the 16-byte digest yields 32
			// characters; for example, a byte of 10 gives "a", padded to "0a".
			hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
	
		return hashString.PadLeft(32, '0');
	}
	
	public static string GetHashedKey() {
		// The hash includes the device identifier, so each device sends a different key.
		return Md5Sum(SystemInfo.deviceUniqueIdentifier + secretKey);	
	}
	#endregion
	
	#region Database action coroutines
	
	IEnumerator TestConnection(bool offerRetry) {
		// With no reachability the request is skipped and the result is false at once.
		bool res = (Application.internetReachability == NetworkReachability.NotReachable) ? false : true;
		
		if (res == true) {
			WWW hs_post  = new WWW(connectionCheckURL);
			yield return hs_post;
			if (hs_post.error == null) {
				res = true;
			}
			else {
				Debug.Log("connection error: " + hs_post.error);
				res = false;
			}
		}
		if(!res && offerRetry) {
			yield return StartCoroutine(GUIYesNoBox.Instance.QueryUser("unable to connect to server. Retry?","Menu"));
			if (GUIYesNoBox.Instance.m_response) {
				// The retry recurses, and the inner call sets m_connected itself, so the outer
				// call breaks and doesn't overwrite it.
				yield return StartCoroutine(TestConnection(offerRetry));
				yield break;
			}
		}
		m_connected = res;
	}
	
	public IEnumerator CheckNetworkConnection() {
		yield return StartCoroutine(CheckNetworkConnection(false));
	}
	
	public IEnumerator CheckNetworkConnection(bool offerRetry) {
		// Clearing first lets callers tell a pending check from an earlier result.
		m_connected = null;
		yield return StartCoroutine(TestConnection(offerRetry));
	}
	
	public static string GetAddStatsURL() {
		string url = addStatsURL + "key=" + GetHashedKey();
		url += "&deviceid=" + SystemInfo.deviceUniqueIdentifier;
		return(url);
	}

	public IEnumerator AddToDB(string table, List<KeyValuePair<string, string>> data) {
		yield return StartCoroutine(Instance.AddToDB(new Database.dbInsertItem(table, data)));
	}
	
	public IEnumerator AddToDB(dbInsertItem data) {
		yield return StartCoroutine(CheckNetworkConnection());
		// fail silently upon not being able to connect to db
		if (Instance.m_connected != true) {
			yield break;
		}
	
		string post_url = GetAddStatsURL();
		post_url += "&mode=insert";
		post_url += "&table=" + WWW.EscapeURL(data.table);
		string fieldstring = "";
		string valuestring = "";
		// All fields come before all values, so the server can only pair them by position. An
		// empty list sends no fields.
		foreach (KeyValuePair<string, string> kvpair in data.data) {
			fieldstring += "&fields[]=" + WWW.EscapeURL(kvpair.Key);
			valuestring += "&values[]=" + WWW.EscapeURL(kvpair.Value);
		}
		post_url += fieldstring + valuestring;
	
		// Post the URL to the site and create a download object to get the result.
		WWW hs_post = new WWW(post_url);
		yield return hs_post;
	
		if(hs_post.error != null) {
			Debug.Log("database INSERT error: " + hs_post.error);
		}
		else {
			m_lastResults = hs_post.text;
			Debug.Log("Insert command completed. Result: " + m_lastResults);
		}
		yield return 0;
	}
	#endregion
	
}
