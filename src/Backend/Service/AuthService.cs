/*
 * Signs the player in to the GameSparks backend, then loads their account and signs in to each
 * linked external service one at a time before reporting completion. It prefers a Google
 * Play–linked account and falls back to device authentication. OnConnect sets up the Play Games
 * platform once per process, and Authenticate stores the completion callback and starts the chain.
 * LoadAccountDetails fills the shared user model, ProcessExternalServices queues linked services,
 * and ProcessServiceQueue drains that queue, with each login callback triggering the next dequeue.
 * The public connect methods link Google Play or Facebook, ask through a popup whether to switch
 * when the account already belongs to another player, and retry with switching allowed; static
 * flags and an event share the new-player, switched and display-name state.
 */
namespace Backend.Service
{
	using UnityEngine;
	using UnityEngine.Analytics.Experimental;
	using System.Collections;
	using System.Collections.Generic;
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	using GooglePlayGames;
	using GooglePlayGames.BasicApi;
	using Facebook.Unity;
	using Backend.Model;
	using Backend.Helper;

	internal class AuthService : ServiceBase
	{
		#region Private variables

		/// <summary>
		/// Stored by Authenticate and invoked with true by ProcessServiceQueue once the queue is
		/// empty; each Authenticate call replaces it, so only the latest caller is notified.
		/// </summary>
		System.Action<bool> AuthenticationComplete;

		/// <summary>
		/// Filled by ProcessExternalServices and consumed one entry per ProcessServiceQueue call,
		/// so services are logged in strictly in enqueue order.
		/// </summary>
		Queue<ServiceHelper.ExternalService> serviceQueue = new Queue<ServiceHelper.ExternalService>();

		/// <summary>
		/// Static, so the Play Games platform is configured only once per process, even if
		/// OnConnect runs again or another AuthService instance is created.
		/// </summary>
		private static bool       isInitialized;

		#endregion

		#region Callbacks

		public delegate void DisplayNameChangedEventHandler(string displayName);
		/// <summary>
		/// Raised through DisplayNameChangedEvent after SetDisplayName succeeds, or after a
		/// switched Google Play connect adopts the other player's name.
		/// </summary>
		public static event DisplayNameChangedEventHandler displayNameChangedEvent;

		/// <summary>
		/// Copied from the GameSparks response's NewPlayer flag in Authenticate; when true,
		/// Authenticate also clears all PlayerPrefs.
		/// </summary>
		public static bool userCreated;
		/// <summary>
		/// Set when the user accepts the switch dialog. Nothing here resets it, so after one
		/// switch, every later successful connect also refreshes services.
		/// </summary>
		public static bool userSwitched;

		#endregion

		#region Public methods

		/// <summary>
		/// The null check matters because invoking an event with no subscribers throws
		/// NullReferenceException.
		/// </summary>
		public static void DisplayNameChangedEvent(string displayName)
		{
			if (displayNameChangedEvent != null)
			{
				displayNameChangedEvent(displayName);
			}
		}

		/// <summary>
		/// Initialize must run first: the Google path casts Social.Active to PlayGamesPlatform,
		/// which holds only after Activate. onComplete receives true once account details load and
		/// the external service queue is empty.
		/// </summary>
		public override void OnConnect(System.Action<bool> onComplete)
		{
			Initialize();

			Authenticate(onComplete);
		}
		
		public override void OnDisconnect()
		{
			base.OnDisconnect();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Initializes the Google Play Services client.
		/// </summary>
		private void Initialize()
		{
			if (isInitialized)
			{
				return;
			}
			else
			{
				isInitialized = true;
			}

			// The ID token and server auth code are requested here because ConnectToSocial later
			// sends that auth code to GameSparks.
			PlayGamesClientConfiguration clientConfiguration = new PlayGamesClientConfiguration.Builder()
				.RequestEmail()
				.AddOauthScope("https://www.googleapis.com/auth/games")
				.RequestServerAuthCode(false)
				.RequestIdToken()
				.Build();

			PlayGamesPlatform.InitializeInstance(clientConfiguration);
			PlayGamesPlatform.DebugLogEnabled = Defines.DebugMode;
			// Activate makes PlayGamesPlatform the Social.Active implementation, which
			// Social.localUser in LoginSocial and the casts in ConnectToSocial rely on.
			PlayGamesPlatform.Activate();
		}

		private void Authenticate(System.Action<bool> callback)
		{
			Debug.Log("AuthService: Starting authentication process...");

			// IsReady stays false until ProcessServiceQueue reaches an empty queue.
			IsReady = false;
			AuthenticationComplete = callback;
			
			// Connect to Google Play
			if (!GS.Authenticated)
			{
				// With no GameSparks session, ConnectToSocial tries Google Play and, if that login
				// fails, device authentication; both results arrive here, and only a successful
				// one continues to LoadAccountDetails.
				ConnectToSocial((success, response) =>
				{
					if (success)
					{
						Debug.Log("AuthService: Authenticated as \"" + response.DisplayName + "\" user id: \"" + response.UserId + "\"");
						// NewPlayer is nullable and read with .Value, so a response lacking that
						// field would throw here.
						userCreated = response.NewPlayer.Value;
						if (userCreated == true)
						{
                         	// For a newly created account, every PlayerPrefs key on the device is
                         	// deleted, including keys written by other systems.
                         	PlayerPrefs.DeleteAll();
                        }
						
						LoadAccountDetails();
					}
				});
			}
			else
			{
				Debug.Log("AuthService: GameSparks authenticated...");
				// An existing session skips social login and goes straight to loading account
				// details.
				LoadAccountDetails();
			}
		}

		/// <summary>
		/// Anonymous device login used when Google Play login fails. The callback receives true
		/// only when the response has no errors, and it receives the response in both cases.
		/// </summary>
		private void AuthenticateWithGamesparks(System.Action<bool, AuthenticationResponse> callback)
		{
			Debug.Log("AuthService: Authenticating with GameSparks...");

			DeviceAuthenticationRequest request = new DeviceAuthenticationRequest();
			// The display name is a fixed prefix followed by UserHelper.GenerateUserNumber().
			request.SetDisplayName("Ixritec#" + UserHelper.GenerateUserNumber());

			request.Send((response) =>
			{
				if (response.HasErrors)
				{
					ServiceErrorManager.HandleResponseError(response);
					ServiceHelper.ServiceRequestEvent("authentication", ServiceHelper.ServiceRequestStatus.Failed);
				}
				else
				{
					ServiceHelper.ServiceRequestEvent("authentication", ServiceHelper.ServiceRequestStatus.Completed);
					AnalyticsManager.UserSignup(AuthorizationNetwork.None);
					Debug.Log("AuthService: Successfully authenticated with GameSparks");
				}

				if (callback != null)
				{
					callback(!response.HasErrors, response);
				}
			});

			// Started is raised after Send is issued; the response callback runs later and raises
			// Completed or Failed.
			ServiceHelper.ServiceRequestEvent("authentication", ServiceHelper.ServiceRequestStatus.Started);
		}

		private void LoadAccountDetails()
		{
			Debug.Log("AuthService: Loading account details...");

			// Only a successful request continues. countryFlag is optional script data and
			// defaults to an empty string when the key is absent.
			ServiceHelper.SendAccountDetailsRequest((success, response) =>
			{
				if (success)
				{
					Debug.Log("AuthService: Account details loaded successfully");

					string countryFlag = string.Empty;
					if (response.ScriptData.ContainsKey("countryFlag"))
					{
						countryFlag = response.ScriptData.GetString("countryFlag");
					}

					// External IDs must be mapped before ProcessExternalServices, because that
					// method reads User.externalIds.
					UserModelMapper.UpdateUserDetails(Services.UserService.User, response.BaseData, countryFlag);
					UserModelMapper.UpdateCurrency(Services.UserService.User, response.BaseData);
					InventoryModelMapper.UpdateInventory(Services.UserService.User, response.VirtualGoods);
					UserModelMapper.UpdateExternalIDs(Services.UserService.User, response.ExternalIds);

					// Kick off external service authentications
					ProcessExternalServices();
				}
			});
		}

		private void ProcessExternalServices()
		{
			Debug.Log("AuthService: Processing external services...");

			// GameCenter and GooglePlay entries are skipped because Google Play is handled in
			// Authenticate. For example, externalIds {GooglePlay, Facebook} enqueues only
			// Facebook.
			foreach (KeyValuePair<ServiceHelper.ExternalService, string> pair in Services.UserService.User.externalIds)
			{
				if (pair.Key == ServiceHelper.ExternalService.GameCenter ||
					pair.Key == ServiceHelper.ExternalService.GooglePlay)
				{
					continue;
				}

				serviceQueue.Enqueue(pair.Key);
			}

			ProcessServiceQueue();
		}

		private void ProcessServiceQueue()
		{
			// AuthenticationComplete runs before IsReady is set, so code inside that callback
			// still sees IsReady as false. Authenticate must have set the callback, or this call
			// throws.
			if (serviceQueue == null || serviceQueue.Count == 0)
			{
				Debug.Log("AuthService: Authentication completed");
				AuthenticationComplete(true);
				IsReady = true;
			}
			else
			{
				// Each branch re-enters ProcessServiceQueue from its login callback whatever the
				// result, so one failed service login does not stop the remaining ones.
				ServiceHelper.ExternalService serviceType = serviceQueue.Dequeue();

				switch (serviceType)
				{
					case ServiceHelper.ExternalService.GameCenter:
					case ServiceHelper.ExternalService.GooglePlay:

						LoginSocial((successRequest, error) =>
						{
							ProcessServiceQueue();
						});

						break;

					case ServiceHelper.ExternalService.Facebook:

						LoginFacebook((successRequest, response) =>
						{
							ProcessServiceQueue();
						});

						break;

					case ServiceHelper.ExternalService.Amazon:
					default:
						// Amazon and unknown kinds recurse at once without any login attempt.
						Debug.Log("AuthService: Unsupported external service found: " + serviceType + ", skipping authentication");
						ProcessServiceQueue();
						break;
				}
			}
		}


		/// <summary>
		/// Logins in the user to google play.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void LoginSocial(System.Action<bool, string> callback)
		{
			Debug.Log("AuthService: Logging in to Google Play");
			Debug.Log("AuthService: Google Play Services status: " + SocialPlatformStatus);

			// Only Installed and Unknown fall through to the login attempt; every other status
			// fails immediately with a null error.
			switch (SocialPlatformStatus)
			{
				case ActiveSocialPlatformStatus.Missing:
				case ActiveSocialPlatformStatus.UpdateRequired:
				case ActiveSocialPlatformStatus.Disabled:
				case ActiveSocialPlatformStatus.Updating:
				case ActiveSocialPlatformStatus.Invalid:
					if (callback != null)
					{
						callback(false, null);
					}

					return;
			}

			// Let's try to load the Google Play Games App, otherwise sign in to Google Play should show an account picker.
			if (HasGooglePlayGamesApp == false && callback != null)
			{
				callback(false, null);
				return;
			}

			// An already signed-in user reports success with a null error and no new sign-in
			// prompt.
			if (PlayGamesPlatform.Instance.IsAuthenticated())
			{
				Debug.Log("AuthService: Already authenticated");
				if (callback != null)
				{
					callback(true, null);
				}
				return;
			}

			Social.localUser.Authenticate((success, error) =>
			{
				if (success)
				{
					ServiceHelper.ServiceRequestEvent("google_play_authentication",
					                                  ServiceHelper.ServiceRequestStatus.Completed);
					Debug.Log("AuthService: Successfully logged in to Google Play");
				}
				else
				{
					ServiceHelper.ServiceRequestEvent("google_play_authentication",
					                                  ServiceHelper.ServiceRequestStatus.Failed);
					Debug.Log("AuthService: Failed to log in to Google Play: " + error);
				}

				if (callback != null)
				{
					callback(success, error);
				}
			});

			// Started is raised after the Authenticate call is issued; its callback later raises
			// Completed or Failed.
			ServiceHelper.ServiceRequestEvent("google_play_authentication", ServiceHelper.ServiceRequestStatus.Started);
		}

		/// <summary>
		/// Connects to the GameSparks backend for social services
		/// </summary>
		/// <param name="callback">Callback with success and AuthenticationResponse results</param>
		public void ConnectToSocial(System.Action<bool, AuthenticationResponse> callback, bool autoSwitch = false, string serverAuthCode = null)
		{
			// We need to login to Google Play first to get the Google play authcode.

			LoginSocial((loginSuccess, error) =>
			{
				// A failed login takes the else branch, which falls back to device authentication.
				if (loginSuccess)
				{
					Debug.Log("AuthService: Connecting account to Google Play");

					GooglePlayConnectRequest request = new GooglePlayConnectRequest();
					// A caller-supplied auth code takes precedence; otherwise a fresh code is read
					// from the active Play Games platform.
					if (string.IsNullOrEmpty(serverAuthCode))
					{
						request.SetCode(((PlayGamesPlatform)Social.Active).GetServerAuthCode());
					}
					else
					{
						request.SetCode(serverAuthCode);
					}

					request.SetRedirectUri("https://www.gamesparks.com/oauth2callback");
					request.SetDoNotLinkToCurrentPlayer(false); // false
					// The two flags are always opposite. The first call uses autoSwitch false, so
					// a Google account owned by another player yields an errorOnSwitch error.
					// After the user agrees, the retry with true switches to that player.
					request.SetSwitchIfPossible(autoSwitch);
					request.SetErrorOnSwitch(!autoSwitch);
					request.SetSyncDisplayName(true); // This will keep the name synced between Google Play and GameSparks
					request.SetDisplayName(Social.localUser.userName);

					request.Send((response) =>
					{
						if (response.HasErrors)
						{
							ServiceHelper.ServiceRequestEvent("connect_to_google_play",
							                                  ServiceHelper.ServiceRequestStatus.Failed);
							Debug.Log("AuthService: Failed to connect account to Google Play: " + response.JSONString);
							
							// Logout of Google Play
							((GooglePlayGames.PlayGamesLocalUser)Social.localUser).mPlatform.SignOut();

							// The switch dialog appears only for an errorOnSwitch error that
							// carries a switch summary. The retry omits serverAuthCode, so after
							// the sign-out above, LoginSocial signs in again and a new code is
							// fetched.
							if (response.Errors.ContainsKey("errorOnSwitch") && response.SwitchSummary != null)
							{
								AskForSwitch(response.SwitchSummary, (doSwitch) =>
								             {
												 Debug.Log("Switch result, do switch: " + doSwitch);
												 if (doSwitch)
												 {
													 userSwitched = true;
													 ConnectToSocial(callback, true);
												 }
												 else if (callback != null)
												 {
													 callback(false, response);
												 }
								             });
							}
							else
							{
								ServiceErrorManager.HandleResponseError(response);
							
								if (callback != null)
								{
									callback(false, response);
								}
							}
						}
						else
						{
							Debug.Log("AuthService: Successfully connected account to Google Play: " + response.JSONString);
							ServiceHelper.ServiceRequestEvent("connect_to_google_play",
							                                  ServiceHelper.ServiceRequestStatus.Completed);

							AnalyticsManager.UserSignup(AuthorizationNetwork.Google);

							// GooglePlay is recorded locally with an empty ID, so
							// HasSocialConnection turns true without reloading account details.
							if (!Services.UserService.User.externalIds.ContainsKey(ServiceHelper.ExternalService.GooglePlay))
							{
								Services.UserService.User.externalIds.Add(ServiceHelper.ExternalService.GooglePlay, string.Empty);
							}
							
							// After a switch, services refresh and the other player's display name
							// is stored and broadcast.
							if (userSwitched == true)
							{
								Services.RefreshServices();
								UserModelMapper.UpdateDisplayName(Services.UserService.User, response.DisplayName);
								DisplayNameChangedEvent(response.DisplayName);
							}
							
							if (callback != null)
							{
								callback(true, response);
							}
						}
					});

					ServiceHelper.ServiceRequestEvent("connect_to_google_play",
					                                  ServiceHelper.ServiceRequestStatus.Started);
				}
				else
				{
					Debug.Log("AuthService: Google Play login failed, unable to connect accounts");
					// The callback receives the device-authentication result instead, so a caller
					// can get success without any Google Play link.
					AuthenticateWithGamesparks(callback);
				}
			});
		}

		public void DisconnectSocial(System.Action<bool, SocialDisconnectResponse> callback)
		{
			Debug.Log("AuthService: Disconnecting Google Play account");

			// On success, the local GooglePlay entry is removed and the Play Games session is
			// signed out; on failure, the user model is left unchanged.
			ServiceHelper.DisconnectFromService(ServiceHelper.ExternalService.GooglePlay, (success, response) =>
			{
				if (success)
				{
					Debug.Log("AuthService: Google Play account successfully disconnected");

					Services.UserService.User.externalIds.Remove(ServiceHelper.ExternalService.GooglePlay);

					// Logout of Google Play
					((GooglePlayGames.PlayGamesLocalUser)Social.localUser).mPlatform.SignOut();
				}
				else
				{
					Debug.Log("AuthService: Failed to disconnect Google Play account from GameSparks: " + response.Errors.JSON);
				}

				if (callback != null)
				{
					callback(success, response);
				}
			});
		}

		public void LoginFacebook(System.Action<bool, string> callback)
		{
			// An existing Facebook session reports success with an empty error and skips SDK
			// initialization.
			if (FB.IsLoggedIn)
			{
				if (callback != null)
				{
					callback(FB.IsLoggedIn, string.Empty);
				}

				return;
			}

			Debug.Log("AuthService: Logging in to Facebook");

			InitializeFacebook((success) =>
			{
				// Must be called in order to flush install analytics.
				FB.ActivateApp();

				// The success flag from InitializeFacebook is ignored; FB.IsLoggedIn alone decides
				// whether a login prompt is needed.
				if (FB.IsLoggedIn == false)
				{
					List<string> permissions = new List<string>() { "public_profile", "email", "user_friends" };

					FB.LogInWithReadPermissions(permissions, (result) =>
					{
						string errorMessage = result.Error;
						
						// Success is judged by FB.IsLoggedIn after the prompt, not by the result
						// object, and result.Error is passed through as the error text.
						if (FB.IsLoggedIn == true)
						{
							ServiceHelper.ServiceRequestEvent("facebook_authentication",
							                                  ServiceHelper.ServiceRequestStatus.Completed);
							Debug.Log("AuthService: Successfully logged in to Facebook as " + AccessToken.CurrentAccessToken.UserId);
						}
						else
						{
							ServiceHelper.ServiceRequestEvent("facebook_authentication",
							                                  ServiceHelper.ServiceRequestStatus.Failed);
							Debug.Log("AuthService: Failed to log in to Facebook: " + errorMessage);
						}

						if (callback != null)
						{
							callback(FB.IsLoggedIn, errorMessage);
						}
					});

					ServiceHelper.ServiceRequestEvent("facebook_authentication",
					                                  ServiceHelper.ServiceRequestStatus.Started);
				}
				else
				{
					// The session can become logged in during initialization, in which case no
					// prompt is shown.
					if (callback != null)
					{
						callback(FB.IsLoggedIn, string.Empty);
					}
				}
			});
		}
		
		private void InitializeFacebook(System.Action<bool> callback)
		{
			// Initialize Facebook SDK
			if (FB.IsInitialized == false)
			{
				// The callback runs after initialization finishes and receives FB.IsInitialized;
				// onHideUnity is passed as null.
				FB.Init(() =>
				        {
							if (callback != null)
							{
								callback(FB.IsInitialized);
							}
				        },
				        onHideUnity: null);
			}
			else
			{
				if (callback != null)
				{
					callback(FB.IsInitialized);
				}
			}
		}

		public void ConnectToFacebook(System.Action<bool, AuthenticationResponse> callback, bool autoSwitch = false)
		{
			// We need to login to Facebook first to get the access token.

			LoginFacebook((loginSuccess, error) =>
			{
				if (loginSuccess)
				{
					Debug.Log("AuthService: Connecting account to Facebook");
					
					FacebookConnectRequest request = new FacebookConnectRequest();
					// LoginFacebook succeeding means a current access token exists to send.
					request.SetAccessToken(AccessToken.CurrentAccessToken.TokenString);
					request.SetDoNotLinkToCurrentPlayer(false); // false
					// This uses the same opposite-flag scheme as the Google connect: the first
					// attempt reports errorOnSwitch, and the retry after consent switches players.
					request.SetSwitchIfPossible(autoSwitch);
					request.SetErrorOnSwitch(!autoSwitch);
					
					request.Send((response) =>
					{
						Debug.Log("Facebook Connect response: " + response.JSONString);

						if (response.HasErrors)
                        {
                        	
                        	if (response.Errors.ContainsKey("errorOnSwitch") && response.SwitchSummary != null)
							{
								AskForSwitch(response.SwitchSummary, (doSwitch) =>
								             {
												 Debug.Log("Switch result, do switch: " + doSwitch);
												 if (doSwitch)
												 {
													 userSwitched = true;
													 // Unlike the Google path, the retry runs without
													 // signing out first, so LoginFacebook sees the
													 // existing session and returns at once.
													 ConnectToFacebook(callback, true);
												 }
												 else if (callback != null)
												 {
													 callback(false, response);
												 }
								             });
							}
							else
							{
								Debug.Log("AuthService: Failed to connect account to Facebook: " + response.JSONString);
								ServiceHelper.ServiceRequestEvent("connect_to_facebook",
								                                  ServiceHelper.ServiceRequestStatus.Failed);
								ServiceErrorManager.HandleResponseError(response);
								
								if (callback != null)
								{
									callback(false, response);
								}
							}
						}
						else
						{
							Debug.Log("AuthService: Successfully connected account to Facebook: " + response.JSONString);
							ServiceHelper.ServiceRequestEvent("connect_to_facebook",
							                                  ServiceHelper.ServiceRequestStatus.Completed);

							AnalyticsManager.UserSignup(AuthorizationNetwork.Facebook);

							if (!Services.UserService.User.externalIds.ContainsKey(ServiceHelper.ExternalService.Facebook))
							{
								Services.UserService.User.externalIds.Add(ServiceHelper.ExternalService.Facebook, string.Empty);
							}
							
							// After a switch, only services refresh here; the display name is not
							// updated and no rename event is raised.
							if (userSwitched == true)
							{
								Services.RefreshServices();
							}
							
							if (callback != null)
							{
								callback(true, response);
							}
						}
					});
					
					ServiceHelper.ServiceRequestEvent("connect_to_facebook",
					                                  ServiceHelper.ServiceRequestStatus.Started);
				}
				else
				{
					Debug.Log("AuthService: Facebook login failed, unable to connect accounts: " + error);
					if (callback != null)
					{
						// A failed login passes a null response, so callbacks must check it before
						// use.
						callback(false, null);
					}
				}
			});
		}

		public void DisconnectFromFacebook(System.Action<bool, SocialDisconnectResponse> callback)
		{
			Debug.Log("AuthService: Disconnecting Facebook account");

			ServiceHelper.DisconnectFromService(ServiceHelper.ExternalService.Facebook, (success, response) =>
			{
				if (success)
				{
					Debug.Log("AuthService: Successfully disconnected Facebook account from GameSparks");

					// The local Facebook entry is removed and the SDK session is ended only after
					// GameSparks confirms the disconnect.
					Services.UserService.User.externalIds.Remove(ServiceHelper.ExternalService.Facebook);
					FB.LogOut();
				}
				else
				{
					Debug.Log("AuthService: Failed to disconnect Facebook account from GameSparks: " + response.Errors.JSON);
				}

				if (callback != null)
				{
					callback(success, response);
				}
			});
		}

		public void SetDisplayName(string name, System.Action<bool> callback = null)
		{
			// A null or empty name returns before any request, and the callback is never called.
			if (string.IsNullOrEmpty(name))
			{
				Debug.LogWarning("Tried setting display name to null or empty, aborting");
				return;
			}
			
			ChangeUserDetailsRequest request = new ChangeUserDetailsRequest();
			request.SetDisplayName(name);
			
			request.Send((response) =>
			             {
				if (response.HasErrors)
				{
					ServiceErrorManager.HandleResponseError(response);
					ServiceHelper.ServiceRequestEvent("set_display_name", ServiceHelper.ServiceRequestStatus.Failed);
				}
				else
				{
					// The local model and the rename event are updated only after the server
					// accepts the name.
					UserModelMapper.UpdateDisplayName(Services.UserService.User, name);

					ServiceHelper.ServiceRequestEvent("set_display_name", ServiceHelper.ServiceRequestStatus.Completed);
					DisplayNameChangedEvent(name);
				}

				if (callback != null)
				{
					callback(!response.HasErrors);
				}
			});
			
			ServiceHelper.ServiceRequestEvent("set_display_name", ServiceHelper.ServiceRequestStatus.Started);
		}

		public void AskForSwitch(AuthenticationResponse._Player switchSummary, System.Action<bool> callback)
		{
			Debug.Log("AuthService: Social connection for " + switchSummary.DisplayName + " is already in use, show switch dialog");
			
			// English defaults are shown while localization is not ready. Once it is ready, the
			// title and button labels become keys, and the message is localized here with the
			// display name filled in.
			string title = "Player already exists";
			string message = "The player " + switchSummary.DisplayName + " is already connected to this account, do you wish to switch to that player instead?";
			string yesButtonText = "Yes";
			string noButtonText = "No";
			
			if (Localization.localizationReady)
			{
				title = "ID_ERROR_PLAYER_ALREADY_EXISTS_HEADER";
				message = Localization.GetLocalizedString("ID_ERROR_PLAYER_ALREADY_EXISTS_DESCRIPTION", switchSummary.DisplayName);
				yesButtonText = "ID_POPUP_YES";
				noButtonText = "ID_POPUP_NO";
			}
			
			PopupManager.PopupButtonData[] buttonsData =
			{
				new PopupManager.PopupButtonData(yesButtonText, () =>
				{
					if (callback != null)
					{
						callback(true);
					}
				}),
				new PopupManager.PopupButtonData(noButtonText, () =>
				{
					if (callback != null)
					{
						callback(false);
					}
				}),
			};
			
			// The callback fires only when the user presses one of the two buttons: Yes passes
			// true and No passes false.
			PopupManager.Show(title,
			                  message,
			                  buttonsData,
			                  PopupManager.PopupTypes.Default);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets a value indicating whether this instance is logged in.
		/// </summary>
		public bool IsAuthenticated
		{
			get
			{
				// Reflects only the GameSparks session, not any social login.
				return GS.Authenticated;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is logged in to social.
		/// </summary>
		public bool HasSocialAuthentication
		{
			get
			{
				// True once the Play Games local user is signed in, whether or not that account is
				// linked in GameSparks.
				return	Social.localUser.authenticated;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this instance is connected to GameSparks.
		/// </summary>
		public bool HasSocialConnection
		{
			get
			{
				// Reads the link from the cached user model, which LoadAccountDetails and
				// ConnectToSocial keep up to date.
				return Services.UserService.User.HasExternalConnection(ServiceHelper.ExternalService.GooglePlay);
			}
		}

		public bool HasFacebookAuthentication
		{
			get
			{
				// Requires both an active Facebook SDK session and a Facebook link in the user
				// model.
				return FB.IsLoggedIn && Services.UserService.User.HasExternalConnection(ServiceHelper.ExternalService.Facebook);
			}
		}

		public ActiveSocialPlatformStatus SocialPlatformStatus
		{
			get
			{
				// Queries Google Play Services through JNI on every read, so the result is always
				// current.
				AndroidJavaClass api = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
				AndroidJavaObject apiInstance = api.CallStatic<AndroidJavaObject>("getInstance");

				//Declaration of the Unity's activity.
				AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject context = unity.GetStatic<AndroidJavaObject>("currentActivity");
				
				// Calling the method isGooglePlayServicesAvailable from the class
				//GoogleApiAvailability
				int result = apiInstance.Call<int>("isGooglePlayServicesAvailable", context);
				// Codes not listed below map to Unknown, which LoginSocial treats like Installed
				// and proceeds.
				switch (result)
				{
					case 0: // ConnectionResult.SUCCESS
						return ActiveSocialPlatformStatus.Installed;

					case 1: // ConnectionResult.SERVICE_MISSING
						return ActiveSocialPlatformStatus.Missing;

					case 2: // ConnectionResult.SERVICE_VERSION_UPDATE_REQUIRED
						return ActiveSocialPlatformStatus.UpdateRequired;

					case 3: // ConnectionResult.SERVICE_DISABLED
						return ActiveSocialPlatformStatus.Disabled;

					case 18: // ConnectionResult.SERVICE_UPDATING
						return ActiveSocialPlatformStatus.Updating;

					case 9: // ConnectionResult.SERVICE_INVALID
						return ActiveSocialPlatformStatus.Invalid;

				}

				return ActiveSocialPlatformStatus.Unknown;
			}
		}

		public enum ActiveSocialPlatformStatus
		{
			Unknown,
			Installed,
			Missing,
			UpdateRequired,
			Disabled,
			Updating,
			Invalid,
		}

		public bool HasGooglePlayGamesApp
		{
			get
			{
				// Looks for a launch intent for the Play Games app package; a missing package
				// gives a null intent.
				AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject context = unity.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaObject packageManager = context.Call<AndroidJavaObject>("getPackageManager");

				AndroidJavaObject launchIntent = null;
				try
				{
					launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", "com.google.android.play.games");
					
				}
				catch (System.Exception e)
				{
					// Any JNI exception is treated as the app being absent.
					return false;
				}

				return launchIntent != null;
			}
		}

		#endregion

		#region Coroutines

		/// <summary>
		/// Waits 10 seconds, then reports failure for serviceRequestId only if social login is
		/// still not authenticated; if login succeeded by then, it calls nothing.
		/// </summary>
		IEnumerator WaitForSocialResponse(System.Action<bool, string> callback, string serviceRequestId)
		{
			// Let's wait a bit...
			yield return new WaitForSeconds(10.0f);

			// Check if we're authenticated on our end...
			if(!HasSocialAuthentication)
			{
				Debug.Log("AuthService: Social Response timed out"); 
				ServiceHelper.ServiceRequestEvent(serviceRequestId, ServiceHelper.ServiceRequestStatus.Failed);

				if (callback != null)
				{
					callback(false, null);
				}
			}
		}

		#endregion
	}
}
