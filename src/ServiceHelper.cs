/*
 * Wraps GameSparks backend calls behind static methods that take an optional callback and share
 * one pattern: build the request, Send it with a response handler, then mark a string key as
 * Started. The response handlers pass errors to ServiceErrorManager, call the callback with a
 * success flag and the raw response, and report Completed or Failed through ServiceRequestEvent.
 * ServiceRequestEvent records each status in a shared key-to-status table, which GetRequestStatus
 * and ActiveRequests read, and then forwards it to the public serviceRequestEvent. Helpers map
 * services and currencies to and from string ids, turn loosely typed dictionaries into request
 * data, and check TLS certificates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Analytics.Experimental;
using UnityEngine.Purchasing;

using Facebook.Unity;

using GameSparks.Api;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

using Ionic.Zlib;

using Backend;
using static Backend.Services;


public static class ServiceHelper {
	#region Enumerations
	/// <summary>
	/// Each member except None maps to a two-letter system id in GetExternalServiceID and back in
	/// GetExternalService. None maps to an empty id, which DisconnectFromService treats as having
	/// no service.
	/// </summary>
	public enum ExternalService {
		Facebook,
		Amazon,
		GameCenter,
		GooglePlay,
		Steam,
		PlayStationNetwork,
		XboxLive,
		GooglePlus,
		QQ,
		Twitch,
		Twitter,
		Viber,
		WeChat,
		Kongregate,
		IxritecLegends,
		None
	}

	/// <summary>
	/// Idle is never stored. SetRequestStatus keeps only Started entries, and GetRequestStatus
	/// returns Idle for any key not in the table, so Completed and Failed reach event listeners but
	/// cannot be read back later.
	/// </summary>
	public enum ServiceRequestStatus {
		Idle,
		Started,
		Completed,
		Failed
	}

	/// <summary>
	/// Bit flags that can be combined with |, where 0 means no options. Durable sets the durable
	/// flag on event, property and downloadable requests. Critical affects only logging when an
	/// event send fails.
	/// </summary>
	[Flags]
	public enum ServiceRequestOption {
		Durable = (1 << 0),
		Critical = (1 << 1)
	}
	#endregion

	#region Delegates
	/// <summary>
	/// The key is the string the calling method uses to track its request, for example "purchase_"
	/// plus the short code, or the event key itself.
	/// </summary>
	public delegate void ServiceRequestEventHandler( string key, ServiceRequestStatus type );
	#endregion

	#region Events
	/// <summary>
	/// Raised after activeRequests has been updated, so a handler that calls GetRequestStatus sees
	/// Started for a start and Idle after Completed or Failed.
	/// </summary>
	public static event ServiceRequestEventHandler serviceRequestEvent;
	#endregion

	#region Active Requests
	/// <summary>
	/// Holds only the keys that are currently Started. Keys are plain strings shared by every
	/// method, so two requests that use the same string share one entry.
	/// </summary>
	static Dictionary<string, ServiceRequestStatus> activeRequests = new Dictionary<string, ServiceRequestStatus>();

	/// <summary>
	/// Every request method reports through here. The table is updated before subscribers are
	/// invoked, and the null check skips raising the event when nobody is subscribed.
	/// </summary>
	public static void ServiceRequestEvent( string key, ServiceRequestStatus type ) {
		SetRequestStatus( key, type );

		if ( serviceRequestEvent != null ) {
			serviceRequestEvent( key, type );
		}
	}

	/// <summary>
	/// Started inserts the key or overwrites its entry, and any other status removes it. For
	/// example, a key that is started twice and then completed once reads Idle afterwards, because
	/// the single entry is removed on completion.
	/// </summary>
	static void SetRequestStatus( string key, ServiceRequestStatus status ) {
		if ( status == ServiceRequestStatus.Started ) {
			if ( activeRequests.ContainsKey( key ) ) {
				activeRequests[ key ] = status;
			} else {
				activeRequests.Add( key, status );
			}
		} else if ( activeRequests.ContainsKey( key ) ) {
			activeRequests.Remove( key );
		}
	}

	/// <summary>
	/// Returns Started while a key is in flight and Idle otherwise. It cannot return Completed or
	/// Failed, because those statuses remove the entry.
	/// </summary>
	public static ServiceRequestStatus GetRequestStatus( string key ) {
		ServiceRequestStatus status;

		if ( activeRequests.TryGetValue( key, out status ) ) {
			return status;
		}

		return ServiceRequestStatus.Idle;
	}

	/// <summary>
	/// Counts the keys currently marked Started. For example, after starting "ListVirtualGoods" and
	/// "account_details" and completing one of them, it returns 1.
	/// </summary>
	public static int ActiveRequests {
		get {
			if ( activeRequests != null && activeRequests.Count > 0 ) {
				return activeRequests.Count;
			}

			return 0;
		}
	}
	#endregion

	#region Purchasing
	/// <summary>
	/// Field names must stay exactly json and signature, because JsonUtility matches JSON keys to
	/// field names.
	/// </summary>
	[Serializable]
	struct GooglePurchasePayload {
		public string json;
		public string signature;
	}

	/// <summary>
	/// Only Payload is read from the store receipt JSON. Its value is itself a JSON string, which
	/// is parsed a second time into GooglePurchasePayload.
	/// </summary>
	struct GooglePurchaseReceipt {
		public string Payload;
	}

	/// <summary>
	/// Validate Google purchase receipt.
	/// </summary>
	/// <param name="product">The purchased product.</param>
	/// <param name="callback">Callback.</param>
	public static void ValidateReceipt ( Product product, Action<bool, BuyVirtualGoodResponse> callback ) {
		// A null product reports failure at once, with a null response and no status event.
		if ( product == null ) {
			Debug.Log( "ServiceHelper.ValidateReceipt: No product recieved" );

			if ( callback != null ) {
				callback( false, null );
			}

			return;
		}

		// The receipt is parsed in two layers: the receipt JSON gives Payload, and Payload gives
		// the signed data and signature that the buy-goods request sends to the backend.
		if ( product.hasReceipt ) {
			string transactionId = product.transactionID;
			Debug.Log( "ServiceHelper.ValidateReceipt with transaction id: " + transactionId );

			GooglePurchaseReceipt receipt = JsonUtility.FromJson<GooglePurchaseReceipt> ( product.receipt );
			GooglePurchasePayload payload = JsonUtility.FromJson<GooglePurchasePayload>( receipt.Payload );

			GooglePlayBuyGoodsRequest request = new GooglePlayBuyGoodsRequest();
			request.SetSignedData( payload.json );
			request.SetSignature( payload.signature );

			// The status key includes the transaction id, so validations of different purchases
			// are tracked separately. The callback runs after the status event and receives true
			// only when the response has no errors.
			request.Send( (response) => {
				if ( response.HasErrors ) {
					Debug.Log( "ServiceHelper.ValidateReceipt failed to validate receipt" );
					ServiceErrorManager.HandleResponseError( response );
					ServiceRequestEvent( "purchase_validation_" + transactionId, ServiceRequestStatus.Failed );
				} else {
					Debug.Log( "ServiceHelper.ValidateReceipt successfully validated receipt" );

					ServiceRequestEvent( "purchase_validation_" + transactionId, ServiceRequestStatus.Completed );
				}

				if ( callback != null ) {
					callback( !response.HasErrors, response );
				}
			} );

			// Started is raised once Send has been issued, and the response handler later removes
			// the key through Completed or Failed.
			ServiceRequestEvent( "purchase_validation_" + transactionId, ServiceRequestStatus.Started );
		} else {
			// When there is no receipt, the callback receives true with a null response, so
			// callers must not expect a response object on every success.
			Debug.Log( "ServiceHelper.ValidatePurchase: No receipt available to validate, we will pass the validation" );
			
			// No receipt available
			// We want the user to be able to play in such cases
			if ( callback != null ) {
				callback( true, null );
			}
		}
	}
	#endregion

	#region VirtualGoods
	/// <summary>
	/// Requests enabled goods only. The key "ListVirtualGoods" is fixed, so overlapping calls share
	/// one status entry, and the first response removes it.
	/// </summary>
	public static void VirtualGoodsRequest( Action<bool, ListVirtualGoodsResponse> callback ) {
		ListVirtualGoodsRequest request = new ListVirtualGoodsRequest();
		request.SetIncludeDisabled( false );

		request.Send( ( response ) => {
			if ( response.HasErrors ) {
				ServiceErrorManager.HandleResponseError( response );

				// In this method the callback runs before the status event, which is the reverse
				// of the order in ValidateReceipt.
				if ( callback != null ) {
					callback( false, response ); 
				}

				ServiceRequestEvent( "ListVirtualGoods", ServiceRequestStatus.Failed );
			} else {
				if ( callback != null ) {
					callback( true, response );
				}

				ServiceRequestEvent( "ListVirtualGoods", ServiceRequestStatus.Completed );
			}
		} );

		ServiceRequestEvent( "ListVirtualGoods", ServiceRequestStatus.Started );
	}

	/// <summary>
	/// Maps the client currency to the backend's numeric currency type: Hard 1, Soft 2, Tickets 3
	/// and LootKeys 4. Any other currency is sent as 0.
	/// </summary>
	public static void PurchaseItem( string shortCode, int quantity, Currency currency, int cost, string context, Action<bool, BuyVirtualGoodResponse> callback ) {
		int currencyType = 0;
		switch(currency)
		{
		case Currency.Hard: currencyType = 1; break;
		case Currency.Soft: currencyType = 2; break;
		case Currency.Tickets: currencyType = 3; break;
		case Currency.LootKeys: currencyType = 4; break;
		default: currencyType = 0; break;
		}

		BuyVirtualGoodsRequest request = new BuyVirtualGoodsRequest();
		request.SetShortCode( shortCode );
		request.SetCurrencyType( currencyType );
		request.SetQuantity( quantity );
		request.Send( (response) => {
			if ( response.HasErrors ) {
				ServiceErrorManager.HandleResponseError( response );

				if( callback != null ) {
					callback( false, response );
				}

				ServiceRequestEvent( "purchase_" + shortCode, ServiceRequestStatus.Failed );
			} else {				
				// Analytics records the caller's cost and context under AcquisitionType.Soft,
				// whatever currency was passed. The cost is used only here and is not part of the
				// request.
				AnalyticsManager.ItemSpent( AcquisitionType.Soft, context, cost, shortCode );

				if ( callback != null ) {
					callback( true, response );
				}

				ServiceRequestEvent( "purchase_" + shortCode, ServiceRequestStatus.Completed );
			}
		});

		// Several purchases of the same short code share the key "purchase_" plus shortCode, so
		// the first response removes their shared entry.
		ServiceRequestEvent( "purchase_" + shortCode, ServiceRequestStatus.Started );
	}
	#endregion

	#region Generic Events
	/// <summary>
	/// Each convenience overload calls the four-argument version, filling in null data, no options
	/// (0) and no callback where they are omitted.
	/// </summary>
	public static void SendEventData ( string key ) {
		SendEventData ( key, null, 0, null );
	}

	public static void SendEventData ( string key, Action<bool, LogEventResponse> callback ) {
		SendEventData ( key, null, 0, callback );
	}

	public static void SendEventData ( string key, ServiceRequestOption options, Action<bool, LogEventResponse> callback ) {
		SendEventData ( key, null, options, callback );
	}

	public static void SendEventData ( string key, Dictionary<string, object> data ) {
		SendEventData ( key, data, 0, null );
	}

	public static void SendEventData ( string key, Dictionary<string, object> data, ServiceRequestOption options ) {
		SendEventData ( key, data, options, null );
	}

	public static void SendEventData ( string key, Dictionary<string, object> data, Action<bool, LogEventResponse> callback ) {
		SendEventData ( key, data, 0, callback );
	}

	public static void SendEventData ( string key, Dictionary<string, object> data, ServiceRequestOption options, Action<bool, LogEventResponse> callback ) {
		// A null or empty key returns before any request or status event, so nothing is tracked.
		if ( string.IsNullOrEmpty ( key ) ) {
			Debug.LogWarning ( "Services.SubmitEventData: No event key supplied" );
			return;
		}

		LogEventRequest request = new LogEventRequest ();
		request.SetEventKey ( key );
		// Turns the loose dictionary into typed event attributes; null or empty data adds nothing.
		request.ValidateEventRequestData ( data );

		// A bitwise test, so Durable is applied even when Critical is also set.
		if ( ( options & ServiceRequestOption.Durable ) != 0 ) {
			request.SetDurable ( true );
		}

		request.Send ( ( response ) => {
			if ( response.HasErrors ) {
				ServiceErrorManager.HandleResponseError ( response );

				if ( callback != null ) {
					callback ( false, response ); 
				}

				// The event key is also the status key, so it shares a table entry with any other
				// request that uses the same string.
				ServiceRequestEvent ( key, ServiceRequestStatus.Failed );

				// Critical changes only logging: a failed send also writes an error log, after the
				// callback and the Failed event.
				if ( ( options & ServiceRequestOption.Critical ) != 0 ) {
					Debug.LogError ( "SendEventData failed with critical option set, we need to stop the game here" );
				}
			} else {
				if ( callback != null ) {
					callback ( true, response ); 
				}

				ServiceRequestEvent ( key, ServiceRequestStatus.Completed );
			}
		} );

		ServiceRequestEvent ( key, ServiceRequestStatus.Started );
	}

	#region Properties
	/// <summary>
	/// Each overload calls the options-and-callback version, passing 0 and null for the parts it
	/// omits.
	/// </summary>
	public static void SendPropertySetRequest( string shortCode ) {
		SendPropertySetRequest( shortCode, 0, null );
	}

	public static void SendPropertySetRequest( string shortCode, ServiceRequestOption options ) {
		SendPropertySetRequest( shortCode, options, null );
	}

	public static void SendPropertySetRequest( string shortCode, Action<bool, GetPropertySetResponse> callback ) {
		SendPropertySetRequest( shortCode, 0, callback );
	}

	/// <summary>
	/// An empty short code returns with a warning and no status event. The property set short code
	/// is used as the status key.
	/// </summary>
	public static void SendPropertySetRequest( string shortCode, ServiceRequestOption options, Action<bool, GetPropertySetResponse> callback ) {
		if ( string.IsNullOrEmpty( shortCode ) ) {
			Debug.LogWarning( "ServiceHelper.SendPropertyRequest: No shortCode supplied" );
			return;
		}

		GetPropertySetRequest request = new GetPropertySetRequest();
		request.SetPropertySetShortCode( shortCode );

		if ( ( options & ServiceRequestOption.Durable ) != 0 ) {
			request.SetDurable( true );
		}

		request.Send( ( response ) => {
			if ( response.HasErrors ) {
				ServiceErrorManager.HandleResponseError( response );

				if ( callback != null ) {
					callback( false, response );
				}

				ServiceRequestEvent( shortCode, ServiceRequestStatus.Failed );
			} else {
				if ( callback != null ) {
					callback( true, response );
				}

				ServiceRequestEvent( shortCode, ServiceRequestStatus.Completed );
			}
		} );

		ServiceRequestEvent( shortCode, ServiceRequestStatus.Started );
	}

	/// <summary>
	/// Each overload calls the options-and-callback version, passing 0 and null for the parts it
	/// omits.
	/// </summary>
	public static void SendPropertyRequest( string shortCode ) {
		SendPropertyRequest( shortCode, 0, null );
	}

	public static void SendPropertyRequest( string shortCode, ServiceRequestOption options ) {
		SendPropertyRequest( shortCode, options, null );
	}

	public static void SendPropertyRequest( string shortCode, Action<bool, GetPropertyResponse> callback ) {
		SendPropertyRequest( shortCode, 0, callback );
	}

	/// <summary>
	/// Same flow as SendPropertySetRequest, but it fetches a single property. The status key is
	/// again the raw short code.
	/// </summary>
	public static void SendPropertyRequest( string shortCode, ServiceRequestOption options, Action<bool, GetPropertyResponse> callback ) {
		if ( string.IsNullOrEmpty( shortCode ) ) {
			Debug.LogWarning( "ServiceHelper.SendPropertyRequest: No shortCode supplied" );
			return;
		}

		GetPropertyRequest request = new GetPropertyRequest();
		request.SetPropertyShortCode( shortCode );

		if ( ( options & ServiceRequestOption.Durable ) != 0 ) {
			request.SetDurable( true );
		}

		request.Send( ( response ) => {
			if ( response.HasErrors ) {
				ServiceErrorManager.HandleResponseError( response );

				if ( callback != null ) {
					callback( false, response );
				}

				ServiceRequestEvent( shortCode, ServiceRequestStatus.Failed );
			} else {
				if ( callback != null ) {
					callback( true, response );
				}

				ServiceRequestEvent( shortCode, ServiceRequestStatus.Completed );
			}
		} );

		ServiceRequestEvent( shortCode, ServiceRequestStatus.Started );
	}
	#endregion

	#region Downloadables
	public static void SendDownloadableRequest( string shortCode ) {
		SendDownloadableRequest( shortCode, 0, null );
	}

	public static void SendDownloadableRequest( string shortCode, Action<bool, GetDownloadableResponse> callback ) {
		SendDownloadableRequest( shortCode, 0, callback );
	}

	/// <summary>
	/// Its success response carries the downloadable's Url, which DownloadFile uses to fetch the
	/// file.
	/// </summary>
	public static void SendDownloadableRequest( string shortCode, ServiceRequestOption options, Action<bool, GetDownloadableResponse> callback ) {
		if ( string.IsNullOrEmpty( shortCode ) ) {
			Debug.LogWarning( "ServiceHelper.SendDownloadableRequest: No shortCode supplied" );
			return;
		}

		GetDownloadableRequest request = new GetDownloadableRequest();
		request.SetShortCode( shortCode );

		if ( ( options & ServiceRequestOption.Durable ) != 0 ) {
			request.SetDurable( true );
		}

		request.Send( ( response ) => {
			if ( response.HasErrors ) {
				ServiceErrorManager.HandleResponseError( response );

				if ( callback != null ) {
					callback( false, response );
				}

				ServiceRequestEvent( shortCode, ServiceRequestStatus.Failed );
			} else {
				if ( callback != null ) {
					callback( true, response );
				}

				ServiceRequestEvent( shortCode, ServiceRequestStatus.Completed );
			}
		} );

		ServiceRequestEvent( shortCode, ServiceRequestStatus.Started );
	}

	public static void DownloadFile( string shortCode ) {
		DownloadFile( shortCode, null, null, null );
	}

	public static void DownloadFile( string shortCode, string targetFilename ) {
		DownloadFile( shortCode, targetFilename, null, null );
	}

	public static void DownloadFile( string shortCode, Action<object, AsyncCompletedEventArgs> onComplete ) {
		DownloadFile( shortCode, null, onComplete, null );
	}

	public static void DownloadFile( string shortCode, string targetFilename, Action<object, AsyncCompletedEventArgs> onComplete ) {
		DownloadFile( shortCode, targetFilename, onComplete, null );
	}

	/// <summary>
	/// Works in two stages: it asks the backend for the downloadable's URL, then downloads that URL
	/// with a WebClient. Only the URL lookup goes into the status table; the file transfer reports
	/// only through onComplete and onProgress.
	/// </summary>
	public static void DownloadFile( string shortCode, string targetFilename, Action<object, AsyncCompletedEventArgs> onComplete, Action<object, DownloadProgressChangedEventArgs> onProgress ) {
		if ( string.IsNullOrEmpty( shortCode ) ) {
			Debug.LogWarning( "ServiceHelper.DownloadFile: No shortCode supplied" );
			return;
		}

		SendDownloadableRequest( shortCode, ( success, response ) => {
			if ( success ) {
				string url = response.Url;
				WebClient client = new WebClient();

				if ( onProgress != null ) {
					// The Action is wrapped in the event delegate type WebClient expects; its
					// sender and args are passed through unchanged.
					client.DownloadProgressChanged += new DownloadProgressChangedEventHandler( onProgress.Invoke );
				}

				if ( onComplete != null ) {
					client.DownloadFileCompleted += new AsyncCompletedEventHandler( onComplete.Invoke );
				}

				// With no target, the file goes to the downloads folder under its short code; for
				// example, short code "levels" is written to Defines.DownloadsFolder + "/levels".
				if ( string.IsNullOrEmpty( targetFilename ) ) {
					targetFilename = Defines.DownloadsFolder + "/" + shortCode;
				}

				Debug.Log( "ServiceHelper: Downloading file: " + url );
				client.DownloadFileAsync( new Uri( response.Url ), targetFilename );
			} else if ( onComplete != null ) {
				// If the URL lookup fails, onComplete receives a null sender and args with
				// Cancelled set to true and an Error set, so handlers should check Error, not only
				// Cancelled.
				onComplete( null, new AsyncCompletedEventArgs( new Exception( "ServiceHelper.DownloadFile: Error getting URL" ), true, null ) );
			}
		} );
	}
	#endregion

	#region Uploads
	/// <summary>
	/// The default "uploadUrlRequest" is only the status key; the request itself carries no id.
	/// </summary>
	public static void SendUploadURLRequest( Action<bool, GetUploadUrlResponse> callback ) {
		SendUploadURLRequest( "uploadUrlRequest", callback );
	}

	/// <summary>
	/// Callers that pass distinct ids can track several upload URL requests at once in the status
	/// table.
	/// </summary>
	public static void SendUploadURLRequest( string id, Action<bool, GetUploadUrlResponse> callback ) {
		GetUploadUrlRequest request = new GetUploadUrlRequest();

		request.Send( ( response ) => {
			if ( Defines.VerboseLogging ) {
				Debug.Log( "Got UploadURLResponse: " + response.JSONString );
			}

			if ( response.HasErrors ) {
				ServiceErrorManager.HandleResponseError( response );

				if ( callback != null ) {
					callback( false, response );
				}

				ServiceRequestEvent( id, ServiceRequestStatus.Failed );
			} else {
				if ( callback != null ) {
					callback( true, response );
				}

				ServiceRequestEvent( id, ServiceRequestStatus.Completed );
			}
		} );

		ServiceRequestEvent( id, ServiceRequestStatus.Started );
	}

	public static void SendUploadRequest( string uploadId, Action<bool, GetUploadedResponse> callback ) {
		SendUploadRequest( uploadId, null, callback );
	}

	/// <summary>
	/// A null or empty uploadId returns with a warning and no status event. Only the string values
	/// in data reach the script data (see ValidateGSRequestData), and a null or empty dictionary
	/// attaches no script data.
	/// </summary>
	public static void SendUploadRequest( string uploadId, Dictionary<string, object> data, Action<bool, GetUploadedResponse> callback ) {
		if ( string.IsNullOrEmpty( uploadId ) ) {
			Debug.LogWarning( "Services.SendUploadRequest: No uploadId supplied" );
			return;
		}

		GetUploadedRequest request = new GetUploadedRequest();
		request.SetUploadId( uploadId );

		if ( data != null && data.Count > 0 ) {
			GSRequestData scriptData = new GSRequestData();
			scriptData.ValidateGSRequestData( data );
			request.SetScriptData( scriptData );
		}

		request.Send( ( response ) => {
			if ( response.HasErrors ) {
				ServiceErrorManager.HandleResponseError( response );

				if ( callback != null ) {
					callback( false, response );
				}

				ServiceRequestEvent( uploadId, ServiceRequestStatus.Failed );
			} else {
				if ( callback != null ) {
					callback( true, response );
				}

				ServiceRequestEvent( uploadId, ServiceRequestStatus.Completed );
			}
		} );

		ServiceRequestEvent( uploadId, ServiceRequestStatus.Started );
	}

	public static void UploadFile( object data ) {
		// data must not be null, because GetHashCode is called on it before any check. The name
		// passed on is the persistent data path plus "/" plus that hash code.
		UploadFile( data, Application.persistentDataPath + "/" + data.GetHashCode(), null );
	}

	public static void UploadFile( object data, string filename, Action<bool, GetUploadUrlResponse> onComplete ) {
		// Serialises the object to bytes through IOManager and then uses the byte-array path.
		byte[] bytes = IOManager.GetByteArray<object>( data );
		UploadFile( bytes, filename, onComplete );
	}

	public static void UploadFile( string filename ) {
		UploadFile( filename, null );
	}

	public static void UploadFile( string filename, Action<bool, GetUploadUrlResponse> onComplete ) {
		// File.ReadAllBytes throws if the file cannot be read. The same path is passed on as the
		// upload filename.
		byte[] bytes = File.ReadAllBytes( filename );
		UploadFile( bytes, filename, onComplete );
	}

	public static void UploadFile( byte[] data, string filename, Action<bool, GetUploadUrlResponse> onComplete ) {
		// Null or empty data, or an empty filename, stops the upload before any request or status
		// event.
		if ( data == null || data.Length == 0 ) {
			Debug.LogError( "ServiceHelper.UploadFile got null or empty data" );
			return;
		}

		if ( string.IsNullOrEmpty( filename ) ) {
			Debug.LogError( "ServiceHelper.UploadFile got null or empty filename" );
			return;
		}

		Debug.Log( "ServiceHelper.UploadFile compressing and uploading " + filename );

		// The data is compressed in memory first, and the compressed bytes are handed to GSHelper,
		// which returns the upload URL request that is then sent.
		byte[] compressed = IOManager.CompressInMemory( data );
		GetUploadUrlRequest request = GSHelper.GetUploadUrlRequestAndUploadFile( compressed, filename );

		request.Send( ( response ) => {
			if ( response.HasErrors ) {
				ServiceErrorManager.HandleResponseError( response );
				// Every upload shares the fixed key "FileUpload", and here the status event runs
				// before the callback.
				ServiceRequestEvent( "FileUpload", ServiceRequestStatus.Failed );
				if ( onComplete != null ) { onComplete( false, response ); }
			} else {
				ServiceRequestEvent( "FileUpload", ServiceRequestStatus.Completed );
				if ( onComplete != null ) { onComplete( true, response ); }
			}
		} );

		ServiceRequestEvent( "FileUpload", ServiceRequestStatus.Started );
	}
	#endregion

	#region Player account details
	public static void SendAccountDetailsRequest( Action<bool, AccountDetailsResponse> callback ) {
		var request = new AccountDetailsRequest();
		// Every account details request carries the full app version as script data under
		// "AppVersion".
		request.SetScriptData( new GSRequestData().AddString( "AppVersion", Defines.FullVersion ) );
		request.Send( (response) => {
			if ( response.HasErrors ) {
				ServiceErrorManager.HandleResponseError( response );
				ServiceRequestEvent("account_details", ServiceRequestStatus.Failed);
				if(callback != null) { callback( false, response); }
			} else {
				ServiceRequestEvent("account_details", ServiceRequestStatus.Completed);
				if(callback != null) { callback( true, response); }
			}
		});

		ServiceRequestEvent("account_details", ServiceRequestStatus.Started);
	}
	#endregion
	#endregion

	#region Service Connection
	public static void DisconnectFromService( ExternalService service, Action<bool, SocialDisconnectResponse> callback ) {
		// Services with no id, which means None and out-of-range values, fail at once with a null
		// response and no status event.
		string serviceID = GetExternalServiceID( service );

		if( string.IsNullOrEmpty( serviceID ) ) {
			if ( callback != null ) { callback( false, null ); }
			return;
		}

		var request = new SocialDisconnectRequest();
		request.SetSystemId( serviceID );
		request.Send( (response) => {
			if ( response.HasErrors ) {
				ServiceErrorManager.HandleResponseError( response );
				ServiceRequestEvent("service_disconnect", ServiceRequestStatus.Failed);
				if( callback != null ) { callback( false, response ); }
			} else {
				ServiceRequestEvent("service_disconnect", ServiceRequestStatus.Completed);
				if( callback != null ) { callback( true, response ); }
			}
		});
		
		ServiceRequestEvent("service_disconnect", ServiceRequestStatus.Started);
	}
	#endregion

	#region Friends
	public static void GetFacebookFriends( Action<bool, List<string>> callback ) {
	}

	/// <summary>
	/// Unlike most methods here, the status event runs first, and the callback is then always
	/// called with !HasErrors as its success flag.
	/// </summary>
	public static void GetRegisteredFriendsList( Action<bool, ListGameFriendsResponse> callback ) {
		ListGameFriendsRequest request = new ListGameFriendsRequest();
		request.Send( ( response ) => {
			if ( response.HasErrors ) {
				ServiceErrorManager.HandleResponseError( response );
				ServiceRequestEvent( "list_registered_friends", ServiceRequestStatus.Failed );
			} else {
				ServiceRequestEvent( "list_registered_friends", ServiceRequestStatus.Completed );
			}

			if ( callback != null ) {
				callback( !response.HasErrors, response );
			}
		} );
		
		ServiceRequestEvent( "list_registered_friends", ServiceRequestStatus.Started );
	}

	/// <summary>
	/// Same shape as GetRegisteredFriendsList but lists invitable friends under its own status key.
	/// </summary>
	public static void GetInvitableFriendsList( Action<bool, ListInviteFriendsResponse> callback ) {
		ListInviteFriendsRequest request = new ListInviteFriendsRequest();
		request.Send( ( response ) => {
			if ( response.HasErrors ) {
				ServiceErrorManager.HandleResponseError( response );
				ServiceRequestEvent( "list_invitable_friends", ServiceRequestStatus.Failed );
			} else {
				ServiceRequestEvent( "list_invitable_friends", ServiceRequestStatus.Completed );
			}
			
			if ( callback != null ) {
				callback( !response.HasErrors, response );
			}
		} );
		
		ServiceRequestEvent( "list_invitable_friends", ServiceRequestStatus.Started );
	}
	#endregion

	#region Back to the store!
	public static void GoToStore() {
		// Uses the iOS store link on iPhone and the Android link on every other platform, then
		// quits the application.
		Application.OpenURL( Application.platform == RuntimePlatform.IPhonePlayer ? SettingsService.Settings.iOSAppStoreLink : SettingsService.Settings.androidAppStoreLink );
		Application.Quit();
	}
	#endregion

	#region Helper functions
	/// <summary>
	/// Inverse of GetExternalService for every listed service. None returns an empty string and an
	/// out-of-range value returns null, and callers that use IsNullOrEmpty treat both as having no
	/// id.
	/// </summary>
	public static string GetExternalServiceID ( ExternalService service ) {
		switch ( service ) {
			case ExternalService.Facebook:
				return "FB";
			case ExternalService.Amazon:
				return "AM";
			case ExternalService.GameCenter:
				return "GC";
			case ExternalService.GooglePlay:
				return "GY";
			case ExternalService.Steam:
				return "ST";
			case ExternalService.PlayStationNetwork:
				return "PS";
			case ExternalService.XboxLive:
				return "XB";
			case ExternalService.GooglePlus:
				return "GP";
			case ExternalService.QQ:
				return "QQ";
			case ExternalService.Twitch:
				return "TC";
			case ExternalService.Twitter:
				return "TW";
			case ExternalService.Viber:
				return "VB";
			case ExternalService.WeChat:
				return "WC";
			case ExternalService.Kongregate:
				return "KO";
			case ExternalService.IxritecLegends:
				return "ZL";
			case ExternalService.None:
				return string.Empty;
			default:
				return null;
		}
	}

	/// <summary>
	/// Matching is exact and case-sensitive, so "fb", an empty string or any unknown id gives None,
	/// the same result as null.
	/// </summary>
	public static ExternalService GetExternalService( string id ) {
		if ( id != null ) {
			switch( id ) {
			case "FB":
				return ExternalService.Facebook;
			case "AM":
				return ExternalService.Amazon;
			case "GC":
				return ExternalService.GameCenter;
			case "GY":
				return ExternalService.GooglePlay;
			case "ST":
				return ExternalService.Steam;
			case "PS":
				return ExternalService.PlayStationNetwork;
			case "XB":
				return ExternalService.XboxLive;
			case "GP":
				return ExternalService.GooglePlus;
			case "QQ":
				return ExternalService.QQ;
			case "TC":
				return ExternalService.Twitch;
			case "TW":
				return ExternalService.Twitter;
			case "VB":
				return ExternalService.Viber;
			case "WC":
				return ExternalService.WeChat;
			case "KO":
				return ExternalService.Kongregate;
			case "ZL":
				return ExternalService.IxritecLegends;
			default:
				return ExternalService.None;
			}
		}

		return ExternalService.None;
	}

	/// <summary>
	/// Accepts two naming schemes for the same currencies: upper-case CURRENCY_ ids and camelCase
	/// names. "CURRENCY_BOOSTER_TOKENS", "boostCrewTokens" and "sponsorCrewTokens" all map to
	/// SponsorTokens. Null or unknown ids give None.
	/// </summary>
	public static Currency GetCurrency(string id) {
		if(id != null) {
			switch(id) {
			case "CURRENCY_COINS": return Currency.Soft;
			case "CURRENCY_GEMS": return Currency.Hard;
			case "CURRENCY_LEAGUE_TICKETS": return Currency.LeagueTickets;
			case "CURRENCY_LIVE_TICKETS": return Currency.Tickets;
			case "CURRENCY_LOOT_KEYS": return Currency.LootKeys;
			case "CURRENCY_LOOT_TOKENS": return Currency.LootTokens;
			case "CURRENCY_TRAINER_TOKENS": return Currency.TrainerTokens;
			case "CURRENCY_BOOSTER_TOKENS": return Currency.SponsorTokens;
			case "liveTickets": return Currency.Tickets;
			case "leagueTickets": return Currency.LeagueTickets;
			case "softCurrency": return Currency.Soft;
			case "hardCurrency": return Currency.Hard;
			case "lootKeys": return Currency.LootKeys;
			case "energyCrewTokens": return Currency.EnergyTokens;
			case "trainerCrewTokens": return Currency.TrainerTokens;
			case "lootCrewTokens": return Currency.LootTokens;
			case "boostCrewTokens":
			case "sponsorCrewTokens": return Currency.SponsorTokens;
			case "vanityCrewTokens": return Currency.VanityTokens;
			}
		}

		return Currency.None;
	}

	/// <summary>
	/// Each icon id is the matching CURRENCY_ id plus "_SMALL"; for example, Hard gives
	/// "CURRENCY_GEMS_SMALL". Currencies without their own icon fall back to "Default", and so does
	/// any unlisted value.
	/// </summary>
	public static string GetCurrencyIconId(Currency currency) {
		switch(currency) {
		case Currency.Hard: return "CURRENCY_GEMS_SMALL";
		case Currency.Soft: return "CURRENCY_COINS_SMALL";
		case Currency.Tickets: return "CURRENCY_LIVE_TICKETS_SMALL";
		case Currency.LootKeys: return "CURRENCY_LOOT_KEYS_SMALL";
		case Currency.TrainerTokens: return "CURRENCY_TRAINER_TOKENS_SMALL";
		case Currency.VanityTokens: return "Default";
		case Currency.EnergyTokens: return "Default";
		case Currency.LootTokens: return "CURRENCY_LOOT_TOKENS_SMALL";
		case Currency.SponsorTokens: return "CURRENCY_BOOSTER_TOKENS_SMALL";
		case Currency.LeagueTickets: return "CURRENCY_LEAGUE_TICKETS_SMALL";
		case Currency.Experience: return "Default";
		case Currency.None: return "Default";
		default: return "Default";
		}
	}
	#endregion

	#region GSRequestData
	/// <summary>
	/// Extension used by SendEventData that sets one event attribute per entry, chosen by the
	/// value's runtime type. Empty strings and empty lists are still sent after a warning, null
	/// values are skipped, and booleans become 1 or 0.
	/// </summary>
	public static LogEventRequest ValidateEventRequestData( this LogEventRequest request, Dictionary<string, object> data ) {
		if ( data != null && data.Count > 0 ) {
			foreach( KeyValuePair<string, object> pair in data ) {
				// int
				if ( pair.Value is int ) {
					request.SetEventAttribute( pair.Key, (int) pair.Value );
				}
				// long
				else if ( pair.Value is long ) {
					request.SetEventAttribute( pair.Key, (long) pair.Value );
				}
				// string
				else if ( pair.Value is string ) {
					if ( string.IsNullOrEmpty( pair.Value as string ) ) {
						Debug.LogWarning( "ValidateEventRequestData: Attribute " + pair.Key + " is null or empty" );
					}
					request.SetEventAttribute( pair.Key, pair.Value as string );
				}
				// GSRequestData
				else if ( pair.Value is GSRequestData ) {
					if( !(pair.Value is GSRequestData ) ) {
						Debug.LogWarning("ValidateEventRequestData: Attribute " + pair.Key +  " contains empty GSRequestData object" );
					}
					request.SetEventAttribute( pair.Key, (GSRequestData) pair.Value );
				}
				// bool
				else if ( pair.Value is bool ) {
					// A bool is sent as a number, so true becomes 1 and false becomes 0.
					request.SetEventAttribute( pair.Key, (bool) pair.Value ? 1 : 0 );
				}
				// List<int>
				else if ( pair.Value is List<int> ) {
					var list = pair.Value as List<int>;

					if ( list == null || list.Count == 0 ) {
						Debug.LogWarning( "ValidateEventRequestData: Attribute " + pair.Key + " contains an empty list" );
					}
					request.SetEventAttribute( pair.Key, list );
				}
				// List<long>
				else if( pair.Value is List<long> ) {
					var list = pair.Value as List<long>;

					if ( list == null || list.Count == 0 ) {
						Debug.LogWarning( "ValidateEventRequestData: Attribute " + pair.Key + " contains an empty list" );
					}
					request.SetEventAttribute( pair.Key, list );
				}
				// List<string>
				else if( pair.Value is List<string> ) {
					var list = pair.Value as List<string>;

					if ( list == null || list.Count == 0 ) {
						Debug.LogWarning( "ValidateEventRequestData: Attribute " + pair.Key + " contains an empty list" );
					}
					request.SetEventAttribute( pair.Key, list );
				}
				// List<GSData>
				else if( pair.Value is List<GSData> ) {
					var list = pair.Value as List<GSData>;

					if ( list == null || list.Count == 0 ) {
						Debug.LogWarning( "ValidateEventRequestData: Attribute " + pair.Key + " contains an empty list" );
					}
					request.SetEventAttribute( pair.Key, list );
				}
				// null
				else if ( pair.Value == null ) {
					Debug.LogWarning( "ValidateEventRequestData: " + pair.Key + " has null value" );
				}
				// If we get here we'll do some type coversion to string and show a warning just to get further
				else {
					Debug.LogWarning( "ValidateEventRequestData: " + pair.Key + " has data of type " + pair.Value.GetType() + ", attempting conversion to string" );

					try {
						string converted = pair.Value.ToString();
						if ( !string.IsNullOrEmpty( converted ) ) {
							request.SetEventAttribute( pair.Key, converted );
						} else {
							Debug.LogWarning( "- Converted data was null" );
						}
					} catch ( Exception ex ) {
						Debug.LogException( ex );
					}
				}
			}
		}

		return request;
	}

	/// <summary>
	/// Only string values are copied into the script data. Entries of any other type, and null
	/// values, are dropped without a warning, while empty strings are added after one.
	/// </summary>
	public static GSRequestData ValidateGSRequestData( this GSRequestData request, Dictionary<string, object> data ) {
		if ( data != null && data.Count > 0 ) {
			foreach( KeyValuePair<string, object> pair in data ) {
				// string
				if ( pair.Value is string ) {
					string value = (string) pair.Value;
					if ( string.IsNullOrEmpty ( value ) ) {
						Debug.LogWarning ( "ValidateGSRequestData: " + pair.Key + " has a null value" );
					}
					request.AddString ( pair.Key, value );
				}
			}
		}
		
		return request;
	}
	#endregion

	#region SSL Handling
	/// <summary>
	/// Has the RemoteCertificateValidationCallback signature. A name mismatch or a missing
	/// certificate returns false, and no policy errors returns true. For chain errors, each status
	/// other than RevocationStatusUnknown rebuilds the chain with online revocation checks, and any
	/// failed rebuild returns false. If every status is RevocationStatusUnknown, the result stays
	/// true.
	/// </summary>
	public static bool ValidateCertificate( object sender,X509Certificate certificate,X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors ) {
		bool result = true;

		if ( ( sslPolicyErrors & ( SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable ) ) != 0 ) {
			return false;
		}

		if ( sslPolicyErrors != SslPolicyErrors.None ) {
			for (int i=0; i<chain.ChainStatus.Length; i++) { 
				if (chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown) { 
					chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain; 
					chain.ChainPolicy.RevocationMode = X509RevocationMode.Online; 
					// Allows up to one minute for fetching revocation data during each rebuild.
					chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0); 
					chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;

					// certificate is cast to X509Certificate2 for Build, and the result of each
					// rebuild is checked on the next line.
					bool chainIsValid = chain.Build ( certificate as X509Certificate2 );

					if ( !chainIsValid ) { 
						result = false; 
					} 
				} 
			} 
		}

		return result;
	}
	#endregion
}
