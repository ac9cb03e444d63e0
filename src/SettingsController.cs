/*
 * Backs the settings menu: OnEnterMenu syncs buttons and toggles from PlayerPrefs and login state.
 * The toggle and button handlers write PlayerPrefs and drive AudioManager, LoginManager and
 * StringDatabase.
 */
using UnityEngine;
using UnityEngine.UI;

using GameSparks.Core;
using Facebook.Unity;
using Chezz;

public class SettingsController : MonoBehaviour
{
	[SerializeField]
	private Button _facebookLoginButton;
	[SerializeField]
	private Button _logout;
	[SerializeField]
	private Toggle _perfToggle;
	[SerializeField]
	private Toggle _everyplayToggle;
	[SerializeField]
	private Toggle _musicToggle;
	[SerializeField]
	private Toggle _sfxToggle;
	[SerializeField]
	private Image[] _languageImages;

	public void OnEnterMenu()
	{
		// Logout shows only with the autologinFB key, an active Facebook login and GameSparks
		// authentication. The Facebook login button shows when authenticated but not logged in,
		// and neither shows when unauthenticated.
		bool logged = (PlayerPrefs.HasKey("autologinFB") && FB.IsLoggedIn);
		_logout.gameObject.SetActive(logged && GS.Authenticated);
		_facebookLoginButton.gameObject.SetActive(!logged && GS.Authenticated);

		// Performance mode is stored as the key's presence alone; ToggleOptmizedPerfomance sets it
		// or deletes it.
		_perfToggle.isOn = PlayerPrefs.HasKey(Constants.kOptimModeKey);
		// The music and SFX toggles mean muted: on is stored as 1.
		_musicToggle.isOn = PlayerPrefs.GetInt("MuteMusic", 0) == 1;
		_sfxToggle.isOn = PlayerPrefs.GetInt("MuteSFX", 0) == 1;
		_everyplayToggle.isOn = false;
		_everyplayToggle.gameObject.SetActive(false);
		RefreshLanguageUI();
	}

	void RefreshLanguageUI()
	{
		if(_languageImages != null)
		{
			for(int i = 0 ; i < _languageImages.Length ; ++i)
			{
				// Image i is hidden for the current language, because the index is cast to
				// Language, so the array order has to match that enum.
				_languageImages[i].enabled = StringDatabase.Instance.GetLanguage() != (Language)i;
			}
		}
	}

	public void OnLoginFacebook()
	{
		// Any existing session is logged out before the Facebook login starts.
		LoginManager.Instance.Logout(false);
		LoginManager.Instance.OnClickLoginFacebook();
	}
	
	public void ToggleOptmizedPerfomance(bool value)
	{
		if(value)
		{
			PlayerPrefs.SetInt(Constants.kOptimModeKey, 1);
		}
		else
		{
			PlayerPrefs.DeleteKey(Constants.kOptimModeKey);
		}
	}

	public void ToggleMusic(bool value)
	{
		if(value)
		{
			PlayerPrefs.SetInt("MuteMusic", 1);
			AudioManager.Instance.StopMusic();
		}
		else
		{
			PlayerPrefs.SetInt("MuteMusic", 0);
			AudioManager.Instance.PlayMainMusic();
		}
	}

	public void ToggleSFX(bool value)
	{
		PlayerPrefs.SetInt("MuteSFX", value ? 1 : 0);
		if (value)
			AudioManager.Instance.StopAllSFX();
	}

	public void SetLanguage(int language)
	{
		StringDatabase.Instance.SetLanguage((Language)language);
		RefreshLanguageUI();
		UnityEngine.SceneManagement.SceneManager.LoadScene("scn_menu");
	}
}
