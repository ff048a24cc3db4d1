/*
 * Turns failed backend responses and store purchase failures into log entries and, for some error
 * codes, warning popups. Most HandleResponseError overloads only log the error JSON when HasErrors
 * is set. The string, log-event, authentication and virtual-good purchase overloads, together with
 * the purchase-failure overload, also show popups. Connection and timeout popups share the static
 * connectionPopup field, so a popup that is still showing is hidden before a new one replaces it.
 * SuppressError reads the game state so that timeout and currency popups are skipped during play,
 * cutscenes and countdown.
 */
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Backend.Service;

public class ServiceErrorManager
{
	/// <summary>
	/// Error codes are compared against the error string or against values in a response's error
	/// dictionary, and only some of them are checked in this class.
	/// </summary>
	public const string CONNECTION_LOST = "CONNECTION_LOST";
	public const string CONNECTION_TIMEOUT = "CONNECTION_TIMEOUT";
	public const string CONNECTION_UNAVAILABLE = "CONNECTION_UNAVAILABLE";
	public const string REQUEST_TIMEOUT = "timeout";
	public const string INSUFFICIENT_FUNDS = "INSUFFICIENT_FUNDS";
	public const string UNRECOGNIZED_CURRENCY = "UNRECOGNISED";
	public const string SHORTCODE_UNKNOWN = "UNKNOWN";
	public const string SHORTCODE_DISABLED = "DISABLED";
	public const string EXCEEDS_MAX_QUANTITY = "EXCEEDS_MAX_QUANTITY";
	public const string PROPERTY_NOT_FOUND = "NOT_FOUND";
	public const string INVALID_DOWNLOADABLE = "INVALID";
	public const string INVLID_UPLOAD_ID = "INVALID";
	public const string AUTH_UNRECOGNIZED = "UNRECOGNIZED";
	public const string AUTH_LOCKED = "LOCKED";
	public const string AUTH_ACCOUNT_LINKED = "ACCOUNT_ALREADY_LINKED";
	public const string AUTH_FAILED = "NOTAUTHENTICATED";
	public const string AUTH_MISSING_INFO = "REQUIRED";
	public const string AUTH_EXPIRED_INFO = "EXPIRED";
	public const string AUTH_COPPA_RESTRICTED = "COPPA restricted";
	public const string NAME_CHANGE_REQUIRED = "CHANGE_REQUIRED";
	public const string PASSWORD_NOT_SET = "NOT_SET";
	public const string NOT_CONNECTED_TO_SERVICE = "NOT_CONNECTED";
	public const string MATCHMAKING_FAILED = "MATCHMAKING_FAILED";

	/// <summary>
	/// Holds the most recent connection or timeout popup, so those paths can hide a popup that is
	/// still showing instead of opening a second one beside it.
	/// </summary>
	public static PopupBase connectionPopup;

	/// <summary>
	/// A null or empty error does nothing. Otherwise both strings are logged, and only the three
	/// connection codes open the connection popup; any other code is logged and nothing more.
	/// </summary>
	public static void HandleResponseError (string error, string message)
	{
		if (!string.IsNullOrEmpty (error)) {
			Debug.LogError ("Error: \"" + error + "\", message: \"" + message + "\"");

			switch (error) {
			case CONNECTION_LOST:
			case CONNECTION_TIMEOUT:
			case CONNECTION_UNAVAILABLE:
				{
					ShowConnectionErrorPopup (error);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Only a "timeout" value under the "error" key leads to a popup, and only when SuppressError
	/// is false. The earlier connection popup is hidden first, and the new one is stored in
	/// connectionPopup.
	/// </summary>
	public static void HandleResponseError (LogEventResponse response)
	{
		if (response.HasErrors) {
			Debug.LogError ("\"" + response.Errors.JSON + "\"");

			if (response.Errors.ContainsKey ("error")) {
				switch (response.Errors.GetString ("error")) {
				case REQUEST_TIMEOUT: {
						if (!SuppressError) {
							if (connectionPopup != null && connectionPopup.showing) {
								connectionPopup.Hide ();
							}
							connectionPopup = PopupManager.Show ("Connection timeout", "The connection timed out, please retry in a minute", "Ok", PopupManager.PopupTypes.Warning);
						}
					}
					break;
				}
			}
		}
	}

	public static void HandleResponseError (GetUploadedResponse response)
	{
		if (response.HasErrors) {
			Debug.LogError ("\"" + response.Errors.JSON + "\"");
		}
	}

	public static void HandleResponseError (GetPropertySetResponse response)
	{
		if (response.HasErrors) {
			Debug.LogError ("\"" + response.Errors.JSON + "\"");
		}
	}

	public static void HandleResponseError (GetPropertyResponse response)
	{
		if (response.HasErrors) {
			Debug.LogError ("\"" + response.Errors.JSON + "\"");

		}
	}

	public static void HandleResponseError (GetDownloadableResponse response)
	{
		if (response.HasErrors) {
			Debug.LogError ("\"" + response.Errors.JSON + "\"");

		}
	}

	public static void HandleResponseError (GetUploadUrlResponse response)
	{
		if (response.HasErrors) {
			Debug.LogError ("\"" + response.Errors.JSON + "\"");
		}
	}

	public static void HandleResponseError (AccountDetailsResponse response)
	{
		if (response.HasErrors) {
			Debug.LogError ("\"" + response.Errors.JSON + "\"");
		}
	}

	/// <summary>
	/// Both the "accessToken" and "code" entries are compared against the same two codes, but with
	/// different messages for the failure case.
	/// </summary>
	public static void HandleResponseError (AuthenticationResponse response)
	{
		if (response.HasErrors) {
			Debug.LogError ("\"" + response.Errors.JSON + "\"");

			// The two keys are checked independently, so a response that has matching values under
			// both keys shows two popups.
			if (response.Errors.ContainsKey ("accessToken")) {
				switch (response.Errors.GetString ("accessToken")) {
				case AUTH_FAILED:
					{
						PopupManager.Show ("Authentication failed", "Unable to authenticate with Facebook", PopupManager.PopupTypes.Warning);
					}
					break;

				case AUTH_ACCOUNT_LINKED:
					{
						PopupManager.Show ("Authentication failed", "This account is already linked", PopupManager.PopupTypes.Warning);
					}
					break;
				}
			}

			if (response.Errors.ContainsKey ("code")) {
				switch (response.Errors.GetString ("code")) {
				case AUTH_FAILED:
					{
						PopupManager.Show ("Authentication failed", "Unable to authenticate with service", PopupManager.PopupTypes.Warning);
					}
					break;

				case AUTH_ACCOUNT_LINKED:
					{
						PopupManager.Show ("Authentication failed", "This account is already linked", PopupManager.PopupTypes.Warning);
					}
					break;
				}
			}
		}
	}

	public static void HandleResponseError (ChangeUserDetailsResponse response)
	{
		if (response.HasErrors) {
			Debug.LogError ("\"" + response.Errors.JSON + "\"");
		}
	}

	public static void HandleResponseError (ListGameFriendsResponse response)
	{
		if (response.HasErrors) {
			Debug.LogError ("\"" + response.Errors.JSON + "\"");
		}
	}

	public static void HandleResponseError (ListInviteFriendsResponse response)
	{
		if (response.HasErrors) {
			Debug.LogError ("\"" + response.Errors.JSON + "\"");
		}
	}

	public static void HandleResponseError (SocialDisconnectResponse response)
	{
		if (response.HasErrors) {
			Debug.LogError ("\"" + response.Errors.JSON + "\"");
		}
	}

	/// <summary>
	/// When SuppressError is false, currency1 is checked before currency2, so at most one
	/// out-of-funds popup appears. Its store button raises the go-to-store event for the matching
	/// currency.
	/// </summary>
	public static void HandleResponseError (BuyVirtualGoodResponse response)
	{
		if (response.HasErrors) {
			Debug.LogError ("\"" + response.Errors.JSON + "\"");

			if (!SuppressError) {
				if (response.Errors.GetString ("currency1") == INSUFFICIENT_FUNDS) {
					PopupManager.ShowStorePopup ("ID_POPUP_OUT_OF_GEMS_HEADER", "ID_POPUP_OUT_OF_GEMS_MESSAGE", "ID_POPUP_OK", null, "ID_POPUP_GO_TO_STORE", delegate() { UIEvents.InvokeGoToStoreEvent (StoreService.BoughtItem.HardCurrency, null, false); }, PopupManager.PopupTypes.Default, -1f);
				} else if (response.Errors.GetString ("currency2") == INSUFFICIENT_FUNDS) {
					PopupManager.ShowStorePopup ("ID_POPUP_OUT_OF_CREDITS_HEADER", "ID_POPUP_OUT_OF_CREDITS_MESSAGE", "ID_POPUP_OK", null, "ID_POPUP_GO_TO_STORE", delegate() { UIEvents.InvokeGoToStoreEvent (StoreService.BoughtItem.SoftCurrency, null, false); }, PopupManager.PopupTypes.Default, -1f);
				}
			}
		}

		// These two calls run whether or not the response had errors, so currencies are refreshed
		// and listeners receive the response on success as well.
		UserService.RefreshUserCurrencies ();
		StoreService.InvokeBuyVirtualGoodsEvent (response);
	}
		
	public static void HandleResponseError (ListVirtualGoodsResponse response)
	{
		if (response.HasErrors) {
			Debug.LogError ("\"" + response.Errors.JSON + "\"");
		}
	}

	public static void HandleResponseError (PushRegistrationResponse response)
	{
		if (response.HasErrors) {
			Debug.LogError ("\"" + response.Errors.JSON + "\"");
		}
	}

	/// <summary>
	/// Maps each failure reason to a user-facing message. UserCancelled leaves the message empty,
	/// so no popup appears for it, but the failure is still logged below.
	/// </summary>
	public static void HandleResponseError (Product product, PurchaseFailureReason failureReason)
	{
		string message = string.Empty;

		switch (failureReason) {
		case PurchaseFailureReason.PurchasingUnavailable:
			message = "Purchasing API unavailable, please try again later";
			break;
		case PurchaseFailureReason.ExistingPurchasePending:
			message = "You have an existing purchase pending, contact support if the problem persists";
			break;
		case PurchaseFailureReason.ProductUnavailable:
			message = "The product is unavailable";
			break;
		case PurchaseFailureReason.SignatureInvalid:
			message = "We failed to validate the receipt";
			break;
		case PurchaseFailureReason.UserCancelled:
			/* Cancelled so no need for a message */
			break;
		case PurchaseFailureReason.PaymentDeclined:
			message = "The payment was declined";
			break;
		case PurchaseFailureReason.DuplicateTransaction:
			message = "You already own this item";
			break;
		case PurchaseFailureReason.Unknown:
			message = "Purchase failed for an unknown reason, contact support if the problem persists";
			break;
		}

		// The log line is written for every failure reason, including a cancellation that shows no
		// popup.
		Debug.LogError ("OnPurchaseFailed: Product: " + product.definition.storeSpecificId + ", PurchaseFailureReason: " + failureReason);

		if (!string.IsNullOrEmpty (message))
			PopupManager.Show ("Purchase failed", message, "ID_POPUP_OK", PopupManager.PopupTypes.Warning);
	}

	/// <summary>
	/// Returns true for the Playing, Cutscene and CountDown states and false for every other state.
	/// Each read that returns true also logs a warning, so checking this property leaves a trace in
	/// the log.
	/// </summary>
	public static bool SuppressError {
		get {
			if (GameManager.GameState == GameManager.State.Playing || GameManager.GameState == GameManager.State.Cutscene || GameManager.GameState == GameManager.State.CountDown) {
				Debug.LogWarning ("Suppress error since we're playing");
				return true;
			} else {
				return false;
			}
		}
	}

	/// <summary>
	/// Hides any connection popup that is still showing, then shows the connection screen followed
	/// by a new warning popup.
	/// </summary>
	static void ShowConnectionErrorPopup (string error)
	{
		if (connectionPopup != null && connectionPopup.showing) {
			connectionPopup.Hide ();
		}

		// These fixed English texts are used until localization is ready.
		string headline = "UNABLE TO CONNECT";
		string message = "We were unable to contact the server, please make sure you have wifi or cell data enabled";
		string okButtonLabel = "OK";

		// Once localization is ready, the texts become keys built from the error code. For
		// example, CONNECTION_LOST gives the headline key ID_ERROR_CONNECTION_LOST and the message
		// key ID_ERROR_CONNECTION_LOST_MESSAGE.
		if (Localization.localizationReady) {
			headline = "ID_ERROR_" + error;
			message = "ID_ERROR_" + error + "_MESSAGE";
			okButtonLabel = "ID_POPUP_OK";
		}

		UIManager.ShowConnectionScreen ();
		// The popup is stored so that the next connection error or timeout can hide it before
		// showing its own.
		connectionPopup = PopupManager.Show (headline, message, okButtonLabel, PopupManager.PopupTypes.Warning);
	}
}
