/*
 * Plays the post-game result screen in up to three stages: XP gain with level-up, rating change on
 * the rank bar, then pawn and item rewards. Each stage runs only when its difference in
 * ResultHolder is non-zero, and afterwards the screen returns to the story or main menu.
 * OnEnterMenu consumes the last result, sets the XP ring and level text from the pre-game XP, and
 * starts the sequence. Skip sets a shared _skip flag that cuts short the current animation or
 * wait, and the flag is cleared after each use.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using Chezz;

public class ResultScreenView : MonoBehaviour
{
	[SerializeField]
	private GameObject	root;
	[SerializeField]
	private Text		_xpGain;
	[SerializeField]
	private Image		_xpRadial;
	[SerializeField]
	private Text		_levelText;
	[SerializeField]
	private Animation	_xpAnimation;
	[SerializeField]
	private Animation	_rankAnimation;
	[SerializeField]
	private Animation	_rewardAnimation;
	[SerializeField]
	private Transform	_rewardRoot;
	[SerializeField]
	private GameObject	_rewardPrefab;
	[SerializeField]
	private GameObject	_rewardPrefabItem;
	[SerializeField]
	private float		_delayBetweenAnim = 1.0f;
	[SerializeField]
	private float		_delayAfterRankAndReward = 3.0f;
	[SerializeField]
	private RankBarController	_rankBarController;
	[SerializeField]
	private float		_xpSpeed = 1.0f;

	private bool		_skip;

	public bool IsShown { get; internal set; }

	private void OnEnable()
	{
		// Poses the rank and reward panels at the end of their out clips, so they start in their
		// out pose.
		SampleLastFrame(_rankAnimation, "ResultRankOut");
		SampleLastFrame(_rewardAnimation, "ResultRewardOut");
	}

	/// <summary>
	/// Applies the clip's pose at time 0 for one Sample and then disables the state so the clip
	/// does not keep playing. SampleLastFrame does the same at normalized time 1.
	/// </summary>
	void SampleFirstFrame(Animation anim, string clipName)
	{
		anim.clip = anim.GetClip(clipName);
		anim[clipName].enabled = true;
		anim[clipName].weight = 1.0f;
		anim[clipName].normalizedTime = 0.0f;
		anim.Sample ();
		anim[clipName].enabled = false;
	}

	void SampleLastFrame(Animation anim, string clipName)
	{
		anim.clip = anim.GetClip(clipName);
		anim[clipName].enabled = true;
		anim[clipName].weight = 1.0f;
		anim[clipName].normalizedTime = 1.0f;
		anim.Sample ();
		anim[clipName].enabled = false;
	}

	IEnumerator PlayRatingIncrease(int ratingDifference)
	{
		// The profile already holds the post-game rating, so subtracting the difference gives the
		// starting value for the bar.
		int oldRating = UserDataManager.Instance.UserProfile.rating - ratingDifference;
		
		yield return StartCoroutine(_rankBarController.PlayRatingUp(oldRating));

        UserDataManager.Instance.UserProfile.ratingHistory.Add(UserDataManager.Instance.UserProfile.rating);
        // Keeps at most 10 history entries by dropping the oldest one.
        if (UserDataManager.Instance.UserProfile.ratingHistory.Count > 10)
            UserDataManager.Instance.UserProfile.ratingHistory.RemoveAt(0);

		_skip = false;
	}

	IEnumerator PlayXpIncrease(int xpDifference)
	{
		bool playedLevelUp = false;

		float oldXp = UserDataManager.Instance.UserProfile.xp - xpDifference;
		float oldXpLevel = GameDataManager.Instance.GetLevelXpForXp (oldXp);
		float oldXpNextLevel = GameDataManager.Instance.GetNextLevelXpForXp (oldXp);

		_skip = false;

		// Nothing animates when GetNextLevelXpForXp returns a negative value for the old XP or a
		// non-positive value for the new XP.
		if (oldXpNextLevel >= 0)
		{
			float newXp = UserDataManager.Instance.UserProfile.xp;
			float newNextLevel = GameDataManager.Instance.GetNextLevelXpForXp (newXp);

			if (newNextLevel > 0)
			{
				float currentFillAmount = (newXp - oldXpLevel) / (oldXpNextLevel - oldXpLevel);
				float diffFillAmount = currentFillAmount - _xpRadial.fillAmount;

				while (diffFillAmount > 0.0f && !_skip) {
					float add = Time.deltaTime * _xpSpeed;
					diffFillAmount -= add;
					_xpRadial.fillAmount += add;

					if (_xpRadial.fillAmount >= 1.0f)
					{
						playedLevelUp = true;
						// The level number is read before the animation and written to the text
						// between the in and out clips.
						int lvl = UserDataManager.Instance.UserProfile.VisualLevel;
						_xpAnimation.Play("ResultLevelUpIn");

						while(_xpAnimation.isPlaying)
							yield return null;

						yield return StartCoroutine(SkipOrWait(_delayBetweenAnim));

						_levelText.text = lvl.ToString ();
						_xpAnimation.Play("ResultLevelUpOut");
						while(_xpAnimation.isPlaying)
							yield return null;

						_xpRadial.fillAmount = 0;
					}
					yield return null;
				}
				_skip = false;

				// Snaps the ring to its exact value after the loop ends or gets skipped. If a skip
				// came before the ring reached 1, the level-up animation plays here instead.
				if (currentFillAmount < 1.0f) {
					_xpRadial.fillAmount = currentFillAmount;
				} else {
					_xpRadial.fillAmount = currentFillAmount - 1.0f;

					if (!playedLevelUp)
					{
						_xpAnimation.Play("ResultLevelUpIn");
						while (_xpAnimation.isPlaying)
							yield return null;

						yield return StartCoroutine(SkipOrWait(_delayBetweenAnim));

						_levelText.text = UserDataManager.Instance.UserProfile.VisualLevel.ToString ();
						_xpAnimation.Play("ResultLevelUpOut");
						while (_xpAnimation.isPlaying)
							yield return null;
					}
				}
			}
		}

	}

	public void OnEnterMenu()
	{
		_skip = false;
		ResultHolder resultHolder = FindObjectOfType<ResultHolder> ();
		GameResultStatus result = resultHolder.GetAndConsumeLastResult ();

		_xpGain.text = string.Format("txt_xpnbr".Localize(resultHolder.XpDifference.ToString ("+#;-#")));

		float oldXp = UserDataManager.Instance.UserProfile.xp - resultHolder.XpDifference;
		float oldXpLevel = GameDataManager.Instance.GetLevelXpForXp (oldXp);
		// The displayed level is one more than GetLevelForXp returns.
		_levelText.text = (GameDataManager.Instance.GetLevelForXp(oldXp) + 1).ToString();

		float oldXpNextLevel = GameDataManager.Instance.GetNextLevelXpForXp (oldXp);
		if (oldXpNextLevel > 0)
		{
			float currentFillAmount = (oldXp - oldXpLevel) / (oldXpNextLevel - oldXpLevel);
			// An exactly full ring is shown as empty.
			_xpRadial.fillAmount = (currentFillAmount == 1.0f) ? 0 : currentFillAmount;
		}
		else
		{
			_xpRadial.fillAmount = 0;
		}

		StartCoroutine(ShowAndGoBackToMenu(result, resultHolder));
	}

	public void Skip()
	{
		_skip = true;
	}

	/// <summary>
	/// Waits for duration seconds of frame time or until _skip is set, whichever comes first, and
	/// always clears _skip at the end.
	/// </summary>
	IEnumerator SkipOrWait(float duration)
	{
		float t = 0;
		while (t < duration)
		{
			if (_skip)
			{
				break;
			}
			t += Time.deltaTime;
			yield return null;
		}
		_skip = false;
	}

	IEnumerator ShowAndGoBackToMenu(GameResultStatus status, ResultHolder resultHolder)
	{
		yield return StartCoroutine(ShowResultSteps(status, resultHolder));
		_skip = false;
		yield return StartCoroutine(SkipOrWait(_delayAfterRankAndReward));
		Close();
	}

	public IEnumerator ShowResultSteps(GameResultStatus status, ResultHolder resultHolder)
	{
		// When nothing changed, the screen navigates away at once without any animation.
		if (resultHolder.XpDifference == 0 && resultHolder.RatingDifference == 0 && resultHolder.PawnDifference == 0 && resultHolder.NewItems.Count == 0)
		{
			if(resultHolder != null && resultHolder.IsStoryMode)
			{
				MenuFlowController.Instance.GoToSubMenu(SubMenu.StoryMode, false);
			}
			else
			{
				MenuFlowController.Instance.GoToSubMenu(SubMenu.MainMenu, false);
			}
			yield break;
		}

		_skip = false;
		// The XP stage runs only while the profile level is at most XpPerLevel.Length.
		if (resultHolder.XpDifference != 0 && UserDataManager.Instance.UserProfile.level <= GameDataManager.Instance.XpPerLevel.Length)
		{
			_xpAnimation.Play("ResultXpIn");

			while(_xpAnimation.isPlaying)
			{
				if (_skip)
				{
					_skip = false;
					// A skip during the intro jumps the clip to its last frame.
					SampleLastFrame(_xpAnimation, _xpAnimation.clip.name);
					break;
				}
				yield return null;
			}

			yield return StartCoroutine(PlayXpIncrease(resultHolder.XpDifference));

			// If no later stage has anything to show, the XP panel stays up until
			// ShowAndGoBackToMenu closes the screen.
			if (resultHolder.RatingDifference == 0 && resultHolder.PawnDifference == 0 && resultHolder.NewItems.Count == 0)
			{
				yield break;
			}

			yield return StartCoroutine(SkipOrWait(_delayBetweenAnim));

			_xpAnimation.Play("ResultXpOut");
		}

		if (resultHolder.RatingDifference != 0)
		{
			int rating = UserDataManager.Instance.UserProfile.rating - resultHolder.RatingDifference;
			// The bar is drawn at the pre-game rating before it slides in, so PlayRatingUp starts
			// from the value already on screen.
			_rankBarController.Refresh(rating);
			_rankBarController.gameObject.SetActive(true);
			_rankAnimation.Play("ResultRankIn");

			while (_rankAnimation.isPlaying)
			{
				if (_skip)
				{
					_skip = false;
					SampleLastFrame(_rankAnimation, _rankAnimation.clip.name);
					break;
				}
				yield return null;
			}

			yield return StartCoroutine(PlayRatingIncrease(resultHolder.RatingDifference));

			if (resultHolder.PawnDifference == 0 && resultHolder.NewItems.Count == 0)
			{
				yield break;
			}

			yield return StartCoroutine(SkipOrWait(_delayAfterRankAndReward));
			_skip = false;
			_rankAnimation.Play("ResultRankOut");
		}

		// Reward stage: one pawn view if PawnDifference is non-zero, plus one item view per new
		// item ID, each also recorded as a resource-obtained event.
		if (resultHolder.PawnDifference != 0 || resultHolder.NewItems.Count > 0)
		{
			_rewardAnimation.Play("ResultRewardIn");
			if (resultHolder.PawnDifference != 0)
			{
				GameObject go = Instantiate(_rewardPrefab);
				go.transform.SetParent(_rewardRoot, false);
				RewardItemView view = go.GetComponent<RewardItemView>();
				view.ShowPawn (resultHolder.PawnDifference);

				DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(
					new DRAVETIA.Event.EventResourceObtained()
					.SetItemId ("PawnReward")
					.SetFlowName (MenuFlowController.Instance.CurrentSubMenu.ToString () + "_ResultReward")
					.SetItemType (Constants.kCurrencyName)
					.SetItemAmount (resultHolder.PawnDifference)
				);
			}
			if (resultHolder.NewItems != null)
			{
				foreach (string itemId in resultHolder.NewItems)
				{
					GameObject go = Instantiate(_rewardPrefabItem);
					go.transform.SetParent(_rewardRoot, false);
					RewardItemView view = go.GetComponent<RewardItemView>();
					Item item = GameDataManager.Instance.GetItem(itemId);

					// Each item is recorded with type "Crown" and an amount of 1.
					DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(
						new DRAVETIA.Event.EventResourceObtained()
						.SetItemId (item.Id)
						.SetFlowName (MenuFlowController.Instance.CurrentSubMenu.ToString () + "_ResultReward")
						.SetItemType ("Crown")
						.SetItemAmount (1)
					);

					view.ShowItem (item);
				}
			}

			while (_rewardAnimation.isPlaying)
			{
				if (_skip)
				{
					_skip = false;
					SampleLastFrame(_rewardAnimation, _rewardAnimation.clip.name);
					break;
				}
				yield return null;
			}
		}
	}

	/// <summary>
	/// Story-mode results go back to the story menu, and all other results go to the main menu.
	/// </summary>
	public void Close()
	{
		ResultHolder resultHolder = FindObjectOfType<ResultHolder> ();
		if(resultHolder != null && resultHolder.IsStoryMode)
		{
			MenuFlowController.Instance.GoToSubMenu(SubMenu.StoryMode, false);
		}
		else
		{
			MenuFlowController.Instance.GoToSubMenu(SubMenu.MainMenu, true);
		}
	}
}
