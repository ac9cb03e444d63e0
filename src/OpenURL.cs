/*
 * Opens the serialized url through the platform whenever Open is called.
 */
using UnityEngine;

public class OpenURL : MonoBehaviour {

	[SerializeField]
	private string url;
	public void Open () {

		Application.OpenURL(url);

	}
}
