/*
 * Shows a loading indicator when backend service requests stay outstanding for a second, and a
 * connection-lost indicator on a disconnect, reacting to static events subscribed only while
 * enabled.
 */
using UnityEngine;

public class ConnectionIndicator : ScreenBase 
{
	[Header("Connection indicator")]
	public CanvasGroup canvasGroup;
	public GameObject loadingIndicator;
	public GameObject connectionLostIndicator;

	/// <summary>
	/// Keeps further requests from restarting the one-second delay while the count stays positive.
	/// </summary>
	private bool waitingForIndicator = false;

	void OnEnable()
	{
		GameEvents.connectionEvent += OnConnectionEvent;
		ServiceHelper.serviceRequestEvent += OnServiceRequest;
	}

	void OnDisable()
	{
		ServiceHelper.serviceRequestEvent -= OnServiceRequest;
		GameEvents.connectionEvent -= OnConnectionEvent;
	}

	void OnServiceRequest(string key, ServiceHelper.ServiceRequestStatus type)
	{
		if (Defines.VerboseLogging)
			Debug.Log("Active requests: " + ServiceHelper.ActiveRequests);

		// Requests that all finish within a second never show the indicator, because the branch
		// below cancels the pending call; CancelInvoke also drops any pending hide.
		if (ServiceHelper.ActiveRequests > 0 && !waitingForIndicator)
		{
			CancelInvoke();
			Invoke("ShowIndicator", 1f);
			waitingForIndicator = true;
		}
		else if (ServiceHelper.ActiveRequests <= 0)
		{
			// A new request within 0.2 seconds cancels this hide.
			CancelInvoke();
			Invoke("HideIndicator", 0.2f);
			waitingForIndicator = false;
		}
	}

	void OnConnectionEvent(Backend.ConnectionStatusType status)
	{
		// Connecting also clears the lost indicator.
		switch(status)
		{
			case Backend.ConnectionStatusType.Connecting:
				HideConnectionLost();
				break;

			case Backend.ConnectionStatusType.Connected:
				HideConnectionLost();
				break;

			case Backend.ConnectionStatusType.Disconnected:
				ShowConnectionLost();
				break;
		}
	}

	///<summary>
	/// 
	///		CONNECTION INDICATOR
	/// 
	///</summary>

	public void ShowIndicator()
	{
		loadingIndicator.SetActive(true);
	}

	public void HideIndicator()
	{
		loadingIndicator.SetActive(false);
	}

	///<summary>
	/// 
	///		CONNECTION LOST INDICATOR
	/// 
	///</summary>

	public void ShowConnectionLost()
	{
		connectionLostIndicator.SetActive(true);
	}

	public void HideConnectionLost()
	{
		connectionLostIndicator.SetActive(false);
	}
}
