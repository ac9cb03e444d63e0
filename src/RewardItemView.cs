/*
 * Fills one reward entry as either a pawn count or an item, activating the matching root and
 * hiding the other one.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardItemView : MonoBehaviour
{
	[SerializeField]
	private Text _pawnCount;
	[SerializeField]
	private Text _title;

	[SerializeField]
	private GameObject _pawnRoot;
	[SerializeField]
	private GameObject _itemRoot;
	[SerializeField]
	private Image _itemIcon;

	public void ShowPawn(int count)
	{
		_pawnCount.text = count.ToString ();
		// The third format section makes 0 show as "0", while other values carry a sign, such as
		// "+5".
		_title.text = string.Format("txt_pawnnbr".Localize(count.ToString("+#;-#;0")));
		_pawnRoot.SetActive(true);
		_itemRoot.SetActive(false);
	}

	public void ShowItem(Item item)
	{
		_itemIcon.sprite = item.InMenuIcon;
		_title.text = item.Name;
		_pawnRoot.SetActive(false);
		_itemRoot.SetActive(true);
	}
}
