/*
 * Adds a signed amount to the profile's PawnCount, refreshes the top bar, then shows a floating
 * "+N" or "-N" label built from a gain or a loss prefab under _animParent. A coroutine plays the
 * label's Animation and destroys the label once the clip stops, so each prefab needs an Animation
 * component and a child Text.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class CurrencyController : MonoBehaviour
{
	public static CurrencyController Instance;

	[SerializeField]
	private Transform _animParent;
	[SerializeField]
	private GameObject _gainCurrencyPrefab;
	[SerializeField]
	private GameObject _loseCurrencyPrefab;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	public void PlayModifyCurrency(int gain)
	{
		UserDataManager.Instance.UserProfile.PawnCount += gain;
		TopBarController.Instance.Refresh();
		GameObject go;
		// A gain of 0 takes the loss prefab, and "+#;-#" formats 0 as a bare "+".
		if (gain > 0)
		{
			go = Instantiate(_gainCurrencyPrefab);
		}
		else
		{
			go = Instantiate(_loseCurrencyPrefab);
		}
		
		go.transform.SetParent(_animParent, false);
		go.GetComponentInChildren<Text>().text = gain.ToString("+#;-#");

		StartCoroutine(DoPlayAndDestroy(go));
	}

	IEnumerator DoPlayAndDestroy(GameObject currencyGo)
	{
		Animation anim = currencyGo.GetComponent<Animation>();
		anim.Play();
		while (anim.isPlaying)
			yield return null;

		GameObject.Destroy(currencyGo);
	}
}
