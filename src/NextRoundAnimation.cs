/*
 * Plays the win or lose clip by name, tints the icon with the given skin's main color, and fills
 * the icon and the localized victory or defeat text from the game mode for the objective.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextRoundAnimation : MonoBehaviour
{
    [SerializeField]
    private Image _icon;

    [SerializeField]
    private Text _text;

    [SerializeField]
    private string _animWinName;

    [SerializeField]
    private string _animLoseName;

    public void Play(bool lose, Skin useSkin, GameObjective objective)
    {
		GetComponent<Animation>().Play(lose ? _animLoseName : _animWinName);
		_icon.color = useSkin.MainColor;
		_icon.sprite = GameDataManager.Instance.GetGameMode(objective).Icon;
		_text.text = (lose ? GameDataManager.Instance.GetGameMode(objective).DefeatText : GameDataManager.Instance.GetGameMode(objective).VictoryText).Localize();
	}
}
