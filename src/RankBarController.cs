/*
 * Draws rank progress from GameDataManager's ordered Ranks list: current rank, next rank, the
 * rating each one starts at, and a slider for the position within the current rank. Refresh draws
 * any rating passed to it. PlayRatingUp moves the shown rating one point at a time from an old
 * value toward the profile's rating and plays a PopupRankController transition when the rank
 * changes. Skip sets a flag that makes PlayRatingUp jump straight to the final rating.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

public class RankBarController : MonoBehaviour
{
	[SerializeField]
	private Image _currentRankIcon;
	[SerializeField]
	private Text _currentRankName;
	[SerializeField]
	private Text _currentRankRating;
	[SerializeField]
	private Image _nextRankIcon;
	[SerializeField]
	private Text _nextRankName;
	[SerializeField]
	private Text _nextRankRating;
	[SerializeField]
	private Text _currentRating;
	[SerializeField]
	private Slider _slider;
	[SerializeField]
	private Image _sliderBar;
	[SerializeField]
	private Animation _ratingUpAnimation;
	[SerializeField]
	private Text _animRatingDiff;
	[SerializeField]
	private Animation _ratingDownAnimation;
	[SerializeField]
	private Text _animRatingDownDiff;
	[SerializeField]
	private PopupRankController _rankController;
	[SerializeField]
	private AudioClip _rankChange;

	private bool _skip;

	public void Skip() { _skip = true; }

	public void OnEnterMenu()
	{
		Refresh(UserDataManager.Instance.UserProfile.rating);
	}

	public void Refresh(int rating)
	{
		Rank currentRank = GameDataManager.Instance.GetRank(rating);
		int currentRankIndex = GameDataManager.Instance.Ranks.IndexOf(currentRank);
		// Defaults to the last rank, then gets replaced in both branches below.
		Rank nextRank = GameDataManager.Instance.Ranks[GameDataManager.Instance.Ranks.Count - 1];

		_sliderBar.color = currentRank.Color;

		// Any rank below the top one: the bar runs from the start of this rank to the start of the
		// next.
		if (currentRankIndex < GameDataManager.Instance.Ranks.Count - 1)
		{
			nextRank = GameDataManager.Instance.Ranks[currentRankIndex + 1];
			int prevRankMaxRank = -1;
			if (currentRankIndex > 0)
				prevRankMaxRank = GameDataManager.Instance.Ranks[currentRankIndex - 1].MaxRank;

			_currentRankIcon.sprite = currentRank.Icon;
			_currentRankName.text = currentRank.Name.Localize();
			_currentRankName.color = currentRank.Color;
			// A rank starts one above the previous rank's MaxRank; the lowest rank starts at 0.
			_currentRankRating.text = (prevRankMaxRank + 1).ToString();

            _currentRating.text = rating.ToString();

			_nextRankName.text = nextRank.Name.Localize();
			_nextRankIcon.sprite = nextRank.Icon;
			_nextRankName.color = nextRank.Color;
			_nextRankRating.text = (currentRank.MaxRank + 1).ToString();

			// Example: previous MaxRank 999, current MaxRank 1499, rating 1200 gives a range of
			// 500, a position of 201 and a slider value of 0.402. For the lowest rank
			// prevRankMaxRank is -1, so the range is MaxRank + 1.
			float rangeForCurrentRank = currentRank.MaxRank - prevRankMaxRank;
			float currentPosInRank = rating - prevRankMaxRank;
			_slider.value = currentPosInRank / rangeForCurrentRank;
		}
		else
		{
			// At the top rank the bar shows the rank below it as current and the top rank as next,
			// with a full slider; this reads indices -1 and -2, so it needs at least three ranks.
			nextRank = currentRank;

			Rank prevRank = GameDataManager.Instance.Ranks[currentRankIndex - 1];
			Rank prevPrevRank = GameDataManager.Instance.Ranks[currentRankIndex - 2];

			_currentRankIcon.sprite = prevRank.Icon;
			_currentRankName.text = prevRank.Name.Localize();
			_currentRankName.color = prevRank.Color;
			_currentRankRating.text = (prevPrevRank.MaxRank + 1).ToString();

			_currentRating.text = rating.ToString();

			_nextRankName.text = nextRank.Name.Localize();
			_nextRankIcon.sprite = nextRank.Icon;
			_nextRankName.color = nextRank.Color;
			_nextRankRating.text = (prevRank.MaxRank + 1).ToString();

			_slider.value = 1.0f;
		}
	}

	internal IEnumerator PlayRatingUp(int oldRating)
	{
		int newRating = UserDataManager.Instance.UserProfile.rating;
		Rank oldRank = GameDataManager.Instance.GetRank(oldRating);
		Refresh(oldRating);

		// No label animation plays when the rating did not change.
		int ratingDiff = (newRating - oldRating);
		if (ratingDiff > 0)
		{
			_ratingUpAnimation.gameObject.SetActive(true);
			_ratingUpAnimation.Play();
			_animRatingDiff.text = ratingDiff.ToString("+#;-#");
		}
		else if (ratingDiff < 0)
		{
			_ratingDownAnimation.gameObject.SetActive(true);
			_ratingDownAnimation.Play();
			_animRatingDownDiff.text = ratingDiff.ToString("+#;-#");
		}

		_skip = false;
		// Steps one point roughly every 0.075 s plus frame time, so a 20-point change takes about
		// 1.5 s without any rank changes.
		while (oldRating != newRating && !_skip)
		{
			if (oldRating < newRating)
				++oldRating;
			else
				--oldRating;

			Refresh(oldRating);
			Rank currentRank = GameDataManager.Instance.GetRank(oldRating);
			// Ranks are compared by reference, so this depends on GetRank returning entries from
			// the same list.
			if (currentRank != oldRank)
			{
				AudioManager.Instance.Play(_rankChange);
				yield return new WaitForSeconds(0.5f);
				yield return StartCoroutine(_rankController.GoToRank(oldRank, currentRank));
				oldRank = currentRank;
			}
			yield return new WaitForSeconds(0.075f);
		}

		// After a skip, the bar jumps to the final rating and plays at most one transition, from
		// the last rank shown to the final rank.
		if (_skip)
		{
			Refresh(newRating);
			Rank newRank = GameDataManager.Instance.GetRank(newRating);
			if (newRank != oldRank)
			{
				yield return new WaitForSeconds(0.1f);
				yield return StartCoroutine(_rankController.GoToRank(oldRank, newRank));
				oldRank = newRank;
			}
		}
	}
}
