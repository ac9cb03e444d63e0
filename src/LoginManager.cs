/*
 * Drives sign-in at startup. Start shows the login submenu and runs WaitForConnection, which waits
 * up to 10 seconds of unscaled time for GameSparks and otherwise starts an offline game. Once
 * connected, a saved autologinFB key sends the flow through Facebook init, Facebook login and a
 * FacebookConnectRequest; without that key, or when the Facebook login is cancelled or fails,
 * device authentication is used. Both successful paths end in LoginFinish, which waits for
 * UserDataManager to load the profile and then either ends the menu flow or first picks and saves
 * a display name. IsLoggingIn and IsLoggedIn track progress across these asynchronous callbacks.
 */
using UnityEngine;
using Chezz;
using System.Collections;
using GameSparks.Core;
using GameSparks.Api.Requests;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.UI;


public class LoginManager : MonoBehaviour {

	/// <summary>
	/// Set by the first LoginManager to wake; any later one destroys its own GameObject.
	/// </summary>
	public static LoginManager Instance;

	public bool IsLoggingIn;
	public bool IsLoggedIn;
	public bool IsStartup;

	[SerializeField]
	private LoginMenuController _controller;

	/// <summary>
	/// Finds the menu controller lazily when none was assigned in the inspector. It can still be
	/// null, so every caller checks it before showing loading text.
	/// </summary>
	public LoginMenuController Controller {
		get {
			if ( _controller == null )
			{
				_controller = FindObjectOfType<LoginMenuController>();
			}
			return _controller;
		}
	}

	void Awake(){
		if(Instance == null){
			Instance = this;
		}else{
			Destroy(gameObject);
		}

        DRAVETIA.FireRooster.Instance.StartSDK("YOUR_FIREROOSTER_GAME_ID", DRAVETIA.Environment.Production, "https://api.firerooster.com");
		Debug.Log("#DRAVETIA: START SDK with GAME: " + "YOUR_FIREROOSTER_GAME_ID" + ", ENV: " + "PRODUCTION" + ", SRV: " + "https://api.firerooster.com");
	}

	void Start(){
		
		IsStartup = true;
		IsLoggedIn = false;

		MenuFlowController.Instance.Loading.StopLoading();
		MenuFlowController.Instance.GoToSubMenu (SubMenu.Login);
		
		if ( Controller != null )
		{
			Debug.Log("Start login Manager");
			Controller.StartLoading("txt_connectingtoserver".Localize());
		}

		StartCoroutine( WaitForConnection() );
	}

	/// <summary>
	/// Example: at 60 fps each frame adds about 0.0167, so the loop gives up after about 600
	/// frames. Unscaled time keeps the wait counting even when Time.timeScale is 0.
	/// </summary>
	public IEnumerator WaitForConnection() {

        DRAVETIA.FireRooster.Instance.RecordEvent("loginStarted", new Dictionary<string, object>());

        float timer = 0; 
		bool isMigrating = false;
		while ( (!GS.Available || isMigrating) && timer < 10 ) { 
			yield return null;
			timer += Time.unscaledDeltaTime;	
		}
		if ( GS.Available ) {
			HandleGameSparksAvailable();
		} else {
			Debug.Log ("Could not connect to game server, starting offline game.");
			UserDataManager.Instance.StartOfflineGame();
		}
	}

	public void HandleGameSparksAvailable() {
		// A call made after a finished login does nothing.
		if ( !IsLoggedIn ) {
			IsLoggingIn = true;
			if ( Controller != null )
			{
				Controller.StartLoading("txt_authentification".Localize());
			}
			// The key is written only after a successful Facebook connect in SetupFBAccount, and
			// Logout removes it through PlayerPrefs.DeleteAll.
			if( PlayerPrefs.HasKey("autologinFB")) {
				OnClickLoginFacebook();
			} else {
				OnClickDevice();
			}
		}
	}

    public void OnClickLoginFacebook() {
		if ( Controller != null )
		{
			Controller.StartLoading("txt_loginusingfacebook".Localize());
		}
		// Once Facebook is initialized, later attempts go straight to the login step, so
		// ActivateApp runs only on the first init.
		if(FB.IsInitialized)
		{
			Debug.Log("is already init");
			OnFBInitComplete();
		}
		else
		{
			FB.Init ( delegate()
				{
					Debug.Log ("init done");
					FB.ActivateApp();
					OnFBInitComplete();
				}
			);
		}
		
	}

	private void OnFBInitComplete()
	{
		Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);

		CallFBLogin ();


	}

	private void CallFBLogin ()
	{
		// An existing Facebook session skips the permission dialog.
		if (FB.IsLoggedIn) {
			SetupFBAccount ();
		} else {
			FB.LogInWithReadPermissions (new List<string> () {
				"public_profile",
				"user_friends",
				"email"
			}, OnFBLoginComplete);
		}
	}
	
	private void OnFBLoginComplete(ILoginResult result)
    {
		
        // A cancel, an error, or a login that leaves no access token all fall back to device
        // authentication. SetupFBAccount reads the token string, so it runs only when a token
        // exists.
        if (result.Cancelled)
        {
            Debug.LogWarning("Canceled FB login");
			OnClickDevice();
        }
		else if (!string.IsNullOrEmpty(result.Error) || AccessToken.CurrentAccessToken == null)
        {
			Debug.LogError(string.IsNullOrEmpty(result.Error) ? "Error: Null token" : result.Error);
			OnClickDevice();
		}
		else
        {
			SetupFBAccount();
        }
    }

	private void SetupFBAccount()
	{
		Debug.Log("Log with fb");

		// Asks GameSparks not to sync the display name here; the name is settled in
		// DoWaitUserProfile, which receives response.DisplayName.
		new FacebookConnectRequest().SetAccessToken(AccessToken.CurrentAccessToken.TokenString).SetSyncDisplayName(false).Send((response) => {
			if (response.HasErrors) {
                // Logout clears PlayerPrefs, including the autologin key, and reloads the menu
                // scene before falling back to the device.
                Logout(true);
                // Logout cleared IsLoggedIn. IsLoggingIn is set again because the device attempt
                // that follows is still part of this login.
                IsLoggingIn = true;
                Debug.LogError("Something failed when connecting with Facebook " + response.Errors.JSON);
				OnClickDevice();
			} else {
				PlayerPrefs.SetInt("autologinFB", 1);

				IsLoggedIn = true;
				Debug.Log ("Gamesparks Facebook Login Successful");
				LoginFinish(response.UserId, response.DisplayName);
			}
		});
	}

	public void OnClickDevice() {

		// On failure the saved profile is played offline, as when no server answers.
		new DeviceAuthenticationRequest().Send((response) => {
			if (!response.HasErrors) {
				IsLoggedIn = true;
				PlayerPrefs.SetInt("autologinDevice", 1);
				Debug.Log ("Device Authenticated...");
				LoginFinish(response.UserId);
			} else {
				Debug.Log ("Error Authenticating Device..." + response.Errors.ToString());
				IsLoggingIn = false;
				// If a profile is already loaded, a failed device login leaves that session as it
				// is rather than starting an offline game.
				if ( !UserDataManager.Instance.ProfileLoaded ) {
					UserDataManager.Instance.StartOfflineGame();
				}
			}
		});
	}

	/// <summary>
	/// Starts the profile wait before passing the user id to UserDataManager. DoWaitUserProfile
	/// polls ProfileLoaded every frame with no time limit.
	/// </summary>
	private void LoginFinish(string userId, string displayName = "")
	{
		StartCoroutine(DoWaitUserProfile(displayName));
		UserDataManager.Instance.UpdateInformation(userId);

        DRAVETIA.FireRooster.Instance.RecordEvent("loginFinished", new Dictionary<string, object>());
    }
		
	IEnumerator DoWaitUserProfile(string displayName = "")
	{
		if ( Controller != null )
		{
			Controller.StartLoading("txt_fetchinguserprofile".Localize());
		}

		while( !UserDataManager.Instance.ProfileLoaded )
		{
			yield return null;
		}
        

        // Cleared as soon as the profile is loaded, before any name change request is answered.
        IsLoggingIn = false;

		if ( UserDataManager.Instance.UserProfile.HasSetupUserName )
		{
			MenuFlowController menuFlowController = FindObjectOfType<MenuFlowController>();
			if ( menuFlowController != null ) 
			{
				menuFlowController.OnLoginOver();
			}
		}
		else
		{
			// Name priority: a non-empty Facebook display name; otherwise the native game services
			// alias, if that user authenticates within 3 seconds; otherwise a random guest name.
			string newUserName = CreateGuestDisplayName();

			if ( !string.IsNullOrEmpty(displayName) ) {

				newUserName = displayName;
			} else {
				float timer = 0; 
				while ( !NPBinding.GameServices.LocalUser.IsAuthenticated && timer < 3 ){ 
					yield return null;
					timer += Time.unscaledDeltaTime;	
				}
				
				if ( NPBinding.GameServices.LocalUser.IsAuthenticated 
					&& !string.IsNullOrEmpty(NPBinding.GameServices.LocalUser.Alias ) ) {

					newUserName = NPBinding.GameServices.LocalUser.Alias;
				}
			}
			
			if ( Controller != null )
			{
				Controller.StartLoading(string.Format("Hello {0}, welcome to Chezz !", newUserName));
			}

			new ChangeUserDetailsRequest().SetDisplayName( newUserName ).Send((response) => {
				if (!response.HasErrors) {
					// The local profile is updated only after the server accepts the name; on
					// error the login ends without it, and the next login picks a name again.
					UserDataManager.Instance.UserProfile.DisplayName = newUserName;
					UserDataManager.Instance.UserProfile.HasSetupUserName = true;
					UserDataManager.Instance.SaveArmyProfile();
					UserDataManager.Instance.UpdateInformation(UserDataManager.Instance.UserProfile.Id);
					MenuFlowController menuFlowController = FindObjectOfType<MenuFlowController>();

					if ( menuFlowController != null ) 
					{
						menuFlowController.OnLoginOver();
					}
				} else {
                    Debug.LogError("Error changing display name : " + response.Errors.JSON);
                    MenuFlowController.Instance.OnLoginOver();
                }
			});
		}
	}

    public static string CreateGuestDisplayName()
    {
        // With int arguments Random.Range excludes the upper bound, so the number runs from 100000
        // to 999998 and always has six digits.
        return "txt_guestnbr".Localize(Random.Range(100000, 999999));
    }

	public void RefreshConnection()
	{
		GS.Reconnect();
	}

	/// <summary>
	/// Clears every PlayerPrefs key, not only the login keys. It then signs out of Facebook and the
	/// profile and reloads the menu scene; stopGS also resets the GameSparks connection.
	/// </summary>
	public void Logout(bool stopGS)
	{
		PlayerPrefs.DeleteAll();
		IsLoggedIn = false;

		if ( stopGS ) {
			GS.Reset();
		}
		if ( FB.IsLoggedIn ) { 
			FB.LogOut(); 
		}
		UserDataManager.Instance.Logout();
		UnityEngine.SceneManagement.SceneManager.LoadScene("scn_menu");
	}
}
