/*
 * Drives the in-game HUD of a level from the GameParameter found at Start. It shows the PvE or PvP
 * top bar, goal texts, round counters and match timers. It also sequences the intro, modifier and
 * outro presentations as coroutines for the caller to yield on. Intro and outro prefabs are
 * created under a shared root, played one at a time through InGameIntro.Play and destroyed, with
 * the blur switched per prefab. The outro waits on a quit flag raised by OnQuitOutro or the
 * rewarded-ad callback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System;
using UnityEngine.Serialization;
using Chezz;

public class InGameObjectiveController : MonoBehaviour {

    [SerializeField] private LoadingBase _loading;
    [SerializeField] private GameObject _pvpTopBar;
    [SerializeField] private GameObject _pveTopBar;
    [SerializeField] private GameObject _everyplayBtn;
    [SerializeField] private Animator _pveTimerAnimator;
    [SerializeField] private Text _pveTimer;
	[SerializeField] private Text _pvpTimer;
    [SerializeField] private List<Text> _gameGoalText;
    [SerializeField] private Transform _introRoot;
    [SerializeField] private GameObject _staticObjectRoot;
    [SerializeField] private Animation _objectivesIntro;
    [SerializeField] private List<string> _introAnimList;
    [SerializeField] private List<Image> _introAnimImages;
    [SerializeField] private List<Image> _bottomModifiers;
    [SerializeField] private List<Text> _bottomModifiersText;
    [SerializeField] private Animation _bottomInitAnimation;
    [SerializeField] private GameObject _captureRoundIcon;
    [SerializeField] private GameObject _destructionRoundIcon;
    [SerializeField] private GameObject _surviveRoundIcon;

    [SerializeField] private InGameRoundCounter _pveLocal;
    [SerializeField] private InGameRoundCounter _pveRemote;
    [SerializeField] private InGameRoundCounter _pvpLocal;
    [SerializeField] private InGameRoundCounter _pvpRemote;

    [SerializeField] private GameObject _outroRoot;

    [SerializeField] private BlurController _blur;

    [SerializeField] private GameObject _tutoButton;
    [SerializeField] private GameObject _doubleXPButton;
    public GameObject TutoButton { get { return _tutoButton; } }

    /// <summary>
    /// Set in Start; every member that reads LevelData relies on Start having run first.
    /// </summary>
    private GameParameter _parameter;
    /// <summary>
    /// Raised by OnQuitOutro or RewardedAdCallback so that PlayOutro can leave its wait loop.
    /// </summary>
    private bool _outroQuitFlag;
    /// <summary>
    /// True only when the rewarded ad finished; PlayOutro then also waits for UserDataManager's
    /// request.
    /// </summary>
    private bool _outroDoubleXPFlag;

    // Use this for initialization
    void Start () {
        _outroRoot.SetActive(false);
        _parameter = FindObjectOfType<GameParameter>();

        // Tutorial levels hide both bars; otherwise offline shows the PvE bar and online shows the
        // PvP bar.
        if (_parameter.LevelData.Modifier == LevelModifier.Tutorial)
        {
           _pveTopBar.SetActive(false);
           _pvpTopBar.SetActive(false);
        }
        else
        {
            _pveTopBar.SetActive(_parameter.IsOffline);
            _pvpTopBar.SetActive(!_parameter.IsOffline);
        }

        _everyplayBtn.SetActive(false);

        RefreshGameMode();
    }

    public void RefreshGameMode()
    {
        for (int i=0; i<_gameGoalText.Count; ++i)
        {
            // Every goal text gets the same localized name of the level's game mode.
            _gameGoalText[i].text = GameDataManager.Instance.GetGameMode(_parameter.LevelData.objective).Name.Localize();
        }

        // The PvE timer is shown only for Survival, where it counts down.
        _pveTimer.gameObject.SetActive(_parameter.LevelData.objective == GameObjective.Survival);
        // All round counters found in the scene are updated, not only the four serialized ones.
        InGameRoundCounter[] counters = FindObjectsOfType<InGameRoundCounter>();
        foreach (InGameRoundCounter counter in counters)
        {
            counter.SetRoundCount(_parameter.LevelData.WinCountToFinish, GetRoundIconPrefab(_parameter.LevelData.objective));
        }
    }

    public GameObject GetRoundIconPrefab(GameObjective objective)
    {
        switch (objective)
        {
            case GameObjective.TakeKing:
                return _captureRoundIcon;
            case GameObjective.Survival:
                return _surviveRoundIcon;
            case GameObjective.Destruction:
                return _destructionRoundIcon;
            default:
                // Unlisted objectives fall back to the capture icon.
                return _captureRoundIcon;
        }
    }

    void Update()
    {
        if (_pvpTimer.isActiveAndEnabled)
        {
            float time = FlowController.Instance.GameTimer;
            // This shows elapsed time as mm:ss; for example, 125 s gives "02:05".
            string minutes = Mathf.Floor(time / 60f).ToString("00");
            string seconds = Mathf.Floor(time % 60f).ToString("00");
            _pvpTimer.text = minutes + ":" + seconds;
        }

        if (_pveTimer.isActiveAndEnabled && FlowController.Instance != null && !FlowController.Instance.GamePaused)
        {
            float time = FlowController.Instance.GameTimer;
            // Survival shows time remaining from objectiveValue. For example, 90 minus 85 elapsed
            // gives 5, which turns the countdown animation on. A negative value is clamped to 0
            // and turns it off. Exactly 0 leaves the animation state unchanged.
            if (_parameter.LevelData.objective == GameObjective.Survival)
            {
                time = _parameter.LevelData.objectiveValue - time;
                if (time < 0f)
                {
                    _pveTimerAnimator.SetBool("CountdownSurvival", false);
                    time = 0f;
                }
                else if (time > 0f && time <= 10f)
                {
                    _pveTimerAnimator.SetBool("CountdownSurvival", true);
                }
            }
            string minutes = Mathf.Floor(time / 60f).ToString("00");
            string seconds = Mathf.Floor(time % 60f).ToString("00");
            _pveTimer.text = minutes + ":" + seconds;
        }
    }

    private void InitBottomObjectivesView()
    {
        // Slots are indexed by modifier position, so _bottomModifiers and _bottomModifiersText
        // need at least as many entries as there are modifiers. Labels past the end of the text
        // list are left untouched.
        for (int i = 0; i < _parameter.LevelData.ObjectiveAndModifiers.Count; i++)
        {
            _bottomModifiers[i].gameObject.SetActive(true);
            _bottomModifiers[i].sprite = _parameter.LevelData.ObjectiveAndModifiers[i];
            Text text = _bottomModifiersText[i];
            if (text != null && _parameter.LevelData.ObjectiveAndModifiersText != null && i < _parameter.LevelData.ObjectiveAndModifiersText.Count)
            {
                text.text = _parameter.LevelData.ObjectiveAndModifiersText[i].Localize();
            }
        }
    }

    private IEnumerator DoShowTuto()
    {
        // Play is paused while the level's intros replay, and resumed after the blur is cleared.
        FlowController.Instance.Pause(true);
        yield return StartCoroutine(ShowIntros(_parameter.LevelData.Intros));
        _blur.Deactivate();
        FlowController.Instance.Pause(false);
    }

    public void OnTutoButtonClick()
    {
        StartCoroutine(DoShowTuto());
    }

    private IEnumerator ShowIntros(List<GameObject> intros)
    {
        // The guard tests LevelData.Intros, while the loop walks the list that was passed in.
        if (_parameter.LevelData.Intros != null && _parameter.LevelData.Intros.Count > 0)
        {
            foreach (GameObject introPrefab in intros)
            {
                GameObject introGo = Instantiate(introPrefab);
                introGo.transform.SetParent(_introRoot, false);
                InGameIntro intro = introGo.GetComponent<InGameIntro>();
                // Each intro decides for itself whether the blur is shown behind it.
                if (intro.UseBlur)
                {
                    _blur.Activate();
                }
                else
                {
                    _blur.Deactivate();
                }
                // Waiting on Play means each intro is fully shown and destroyed before the next
                // one starts.
                yield return StartCoroutine(intro.Play());
                Destroy(introGo);
            }
        }
    }

    public IEnumerator PlayIntro(List<GameObject> intros)
    {
        // Static objects from a previous round are removed before the level's own are created.
        foreach (Transform child in _staticObjectRoot.transform)
        {
            Destroy(child.gameObject);
        }

        if (_parameter.LevelData.InGameStaticPrefab != null)
        {
            foreach (GameObject staticPrefab in _parameter.LevelData.InGameStaticPrefab)
            {
                GameObject staticGo = Instantiate(staticPrefab);
                staticGo.transform.SetParent(_staticObjectRoot.transform, false);
            }
        }

        // These images are shown for PlayModifiers, which hides them again at its end.
        foreach (Image image in _introAnimImages)
        {
            image.gameObject.SetActive(true);
        }

		_loading.StopLoading();

		// The entry is created at 0 so that the increment below has a key to read.
		if (!UserDataManager.Instance.UserProfile.LevelAttempt.ContainsKey(_parameter.LevelData.Name))
			UserDataManager.Instance.UserProfile.LevelAttempt[_parameter.LevelData.Name] = 0;

		// Intros show only when the level is at or beyond the profile's current level and fewer
		// than 3 attempts are recorded. Each showing counts as one attempt; for example, at 2
		// attempts they show once more and the count becomes 3, so they are skipped after that.
		if (_parameter.LevelIndex >= UserDataManager.Instance.UserProfile.CurrentLevel && UserDataManager.Instance.UserProfile.LevelAttempt[_parameter.LevelData.Name] < 3) {
			UserDataManager.Instance.UserProfile.LevelAttempt [_parameter.LevelData.Name]++;
			yield return StartCoroutine(ShowIntros (intros));
		}

		// The goal text is refreshed, win counts reset to 0–0, and the top bar slides in.
		RefreshGameMode ();
		SetWinCount (0, 0);
		PlayTopBarIn ();
	}

	public IEnumerator PlayModifiers()
	{
		_blur.Activate();

		int index = 0;
		// The loop is bounded by both lists, so modifiers beyond the available image slots are
		// dropped.
		while (index < _parameter.LevelData.ObjectiveAndModifiers.Count && index < _introAnimImages.Count)
		{
			_introAnimImages[index].sprite = _parameter.LevelData.ObjectiveAndModifiers[index];
            if (_parameter.LevelData.ObjectiveAndModifiersText != null && index < _parameter.LevelData.ObjectiveAndModifiersText.Count)
            {
			    // The label is the first Text under the image; it is cleared when no text exists
			    // for that index.
			    _introAnimImages[index].gameObject.GetComponentInChildren<Text>().text = _parameter.LevelData.ObjectiveAndModifiersText[index].Localize();
            }
            else
            {
                _introAnimImages[index].gameObject.GetComponentInChildren<Text>().text = string.Empty;
            }
			index++;
		}

		if (_parameter.LevelData.ObjectiveAndModifiers.Count > 0)
		{
			// The animation is chosen by modifier count; for example, 3 modifiers play
			// _introAnimList[2], so that list needs an entry for each count.
			index = Mathf.Max(0, _parameter.LevelData.ObjectiveAndModifiers.Count - 1);
			string animName = _introAnimList[index];
			_objectivesIntro.Play (animName);
			while (_objectivesIntro.IsPlaying (animName)) {
				yield return null;
			}
		}

		_blur.Deactivate ();

		foreach (Image image in _introAnimImages) {
			image.gameObject.SetActive (false);
		}

		// Once the animation ends, the same modifiers are shown in the bottom bar.
		InitBottomObjectivesView();
	}

	internal void SetWinCount (int blackWinCount, int whiteWinCount)
	{
		// Offline, the local counter always gets the white count. Online, the local player's
		// Photon custom property decides which colour's count is local.
		if (_parameter.IsOffline) {
			_pveTimerAnimator.SetBool ("CountdownSurvival", false);
			_pveLocal.SetWin (whiteWinCount, FlowController.Instance.LocalPlayerSkin.MainColor);
			_pveRemote.SetWin (blackWinCount, FlowController.Instance.RemotePlayerSkin.MainColor);
		} else {
			bool isWhite = (bool)PhotonNetwork.player.customProperties [Constants.kIsWhiteAttribute];
			if (isWhite) {
				_pvpLocal.SetWin (whiteWinCount, FlowController.Instance.LocalPlayerSkin.MainColor);
				_pvpRemote.SetWin (blackWinCount, FlowController.Instance.RemotePlayerSkin.MainColor);
			} else {
				_pvpLocal.SetWin (blackWinCount, FlowController.Instance.LocalPlayerSkin.MainColor);
				_pvpRemote.SetWin (whiteWinCount, FlowController.Instance.RemotePlayerSkin.MainColor);
			}
		}
	}

	public void ShareOnEveryplay ()
	{
    }

    public void OnQuitOutro()
    {
        _outroQuitFlag = true;
    }

    public void ShowDoubleXPAd()
    {
        // The callback runs with the ad's resulting status.
        AppODealManager.Instance.ShowRewarded("doublexp", true, RewardedAdCallback);
    }

    private void RewardedAdCallback(AppODealManager.AdStatus status)
    {
        // Any status ends the outro wait and hides the button. Only a finished ad grants the
        // result's XpDifference again.
        _outroQuitFlag = true;
        _doubleXPButton.SetActive(false);
        _outroDoubleXPFlag = (status == AppODealManager.AdStatus.finished);
        ResultHolder result = FindObjectOfType<ResultHolder>();
        if (_outroDoubleXPFlag)
        {
            UserDataManager.Instance.AddXP(result.XpDifference);
        }
    }

    public void PlayTopBarIn()
    {
        if (_parameter.IsOffline)
        {
            _pveTopBar.GetComponent<Animator>().SetTrigger("In");
        }
        else
        {
            _pvpTopBar.GetComponent<Animator>().SetTrigger("In");
        }
    }

    public void PlayTopBarOut()
    {
        if (_parameter.IsOffline)
        {
            _pveTopBar.GetComponent<Animator>().SetTrigger("Out");
        }
        else
        {
            _pvpTopBar.GetComponent<Animator>().SetTrigger("Out");
        }
    }

    public IEnumerator PlayOutro(bool lose, bool showDoubleXP)
	{
        
        _outroDoubleXPFlag = false;
        _doubleXPButton.SetActive(showDoubleXP);

        PlayTopBarOut();

        // Level outros play only on a win; a loss goes straight to the result screen.
        if (!lose)
        {
            if (_parameter.LevelData.Outros != null)
            {
                foreach (var outroPrefab in _parameter.LevelData.Outros)
                {
                    GameObject outroGo = Instantiate(outroPrefab);
                    outroGo.transform.SetParent(_introRoot, false);
                    InGameIntro intro = outroGo.GetComponent<InGameIntro>();
                    if (intro.UseBlur)
                    {
                        _blur.Activate();
                    }
                    else
                    {
                        _blur.Deactivate();
                    }
                    yield return StartCoroutine(intro.Play());
                    Destroy(outroGo);
                }
            }
        }
	    
        _blur.Activate();
        // The flag is reset before the result screen opens, so the wait below needs a fresh quit
        // or ad callback.
        _outroQuitFlag = false;
		_outroRoot.SetActive (true);
		// The animator trigger is "Lose" or "Win" depending on the result.
		_outroRoot.GetComponent<Animator>().SetTrigger( lose ? "Lose" : "Win");
        while (!_outroQuitFlag)
        {
            yield return null;
        }
	    if(!_outroDoubleXPFlag)
	    {
            bool ready = false;
	        ready = true;
            while (!ready)
            {
                yield return null;
            }
	    }
	    else
	    {
            // After a granted double XP, the outro stays up until UserDataManager reports its
            // request done.
            while (!UserDataManager.Instance.RequestDone)
	        {
	            yield return null;
	        }
	    }
		_outroRoot.GetComponent<Animator>().SetTrigger( "Out" );
		// This gives the Out animation 0.75 s before the root is disabled.
		yield return new WaitForSeconds(0.75f);
        _blur.Deactivate();
        _outroRoot.SetActive(false);
	}

    internal void EndGame()
    {
        // Stops the survival countdown animation when the game ends.
        _pveTimerAnimator.SetBool("CountdownSurvival", false);
    }
}
