/*
 * Receives string messages from native iOS code about Game Center signatures and app suspend and
 * resume, and passes them on to a stored callback or to the game state.
 */
using UnityEngine;
using System;

public class LorviroIOSNativePluginManager : MonoBehaviour {

	GameCenterSignatureResponce callback = null;

	private float iOSVersion=0;

	// Use this for initialization
	void Start () {
		Debug.Log("LorviroIOSNativePluginManager : Started");
	}

	/// <summary>
	/// Only keeps the callback, replacing any earlier one; the result comes later through
	/// SetSignature, and the same callback may be called again on later messages.
	/// </summary>
	public void GetSignature(GameCenterSignatureResponce callback){
		this.callback=callback;
		Debug.Log ("Lorviro iOS plugin manager :: Get Signature");
	}

	public void SetSignature(string message){
		// An error message is sent to the callback with its "_ERROR_:" prefix removed and with
		// null or zero for every signature field.
		if (message.IndexOf ("_ERROR_") != -1) {
			Debug.LogError ("Lorviro iOS plugin manager :: Error reading Game Center Signature : "+message);

			if (callback != null) {
				callback (false, message.Replace ("_ERROR_:", string.Empty), null, null, null, 0);
			}
		} else {
			// A success message must hold at least four '|'-separated fields (key URL, signature,
			// salt, timestamp); fewer fields throw IndexOutOfRangeException, and a non-numeric
			// timestamp makes Convert.ToInt64 throw.
			string[] parts = message.Split ('|');
			string publicKeyUrl_str= parts [0];
			string signature_str= parts [1];
			string salt_str= parts [2];
			string timeStamp_str= parts [3];
			Int64 timeStamp = Convert.ToInt64 (timeStamp_str);
			Debug.Log ("Lorviro iOS plugin manager :: Set Signature :: publicKeyUrl_str "+publicKeyUrl_str+"\nsignature length : "+signature_str.Length+"\nsalt length : "+salt_str.Length+"\ntimeStamp : "+timeStamp);
			if (callback != null) {
				callback (true,"success", publicKeyUrl_str, signature_str, salt_str, timeStamp);
			}
		}
	}

	public void GameSuspended(string msg){
		Debug.Log ("LorviroIOSNativePluginManager :: Game Suspended");

		GameManager.GameState = GameManager.State.Suspended;
	}

	public void GameResumed(string msg){
		Debug.Log ("LorviroIOSNativePluginManager :: Game Resumed");
		// Resuming restores whatever state was recorded before the suspension.
		GameManager.GameState = GameManager.PreviousGameState;
	}

	public void ResetBadgeNumber(){
	}

	public void RequestRatePopup(){
		Debug.Log ("Request Rate popup :: iOS v: "+iOSVersion);
	}

	public float iosVersion {
		get {
			return this.iOSVersion;
		}
	}

	public delegate void GameCenterSignatureResponce(bool success, string msg, string publicKeyURL, string signature, string salt, long timeStamp);
}
