/*
 * Polls each frame until the first other player in the Photon room carries a Facebook id property.
 * It then downloads that user's square profile picture once and shows it on this object's
 * RawImage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RemotePlayerPic : MonoBehaviour {

	private bool _isSet;

	private void Update() {
		if ( !_isSet && PhotonNetwork.otherPlayers.Length > 0 ) {
			string fbId = (string)PhotonNetwork.otherPlayers[0].customProperties[Chezz.Constants.kFBId];
			if ( !string.IsNullOrEmpty(fbId) ) {
				StartCoroutine(getFBPicture(fbId));
				_isSet = true;
			}
		}
	}

	public IEnumerator getFBPicture(string facebookID)
	{
		var www = new WWW("http://graph.facebook.com/"+facebookID+"/picture?type=square");
		yield return www;
		// LoadImageIntoTexture replaces the placeholder 100x100 size with the downloaded image's
		// size.
		Texture2D tempPic = new Texture2D(100,100);
		www.LoadImageIntoTexture(tempPic);
		GetComponent<RawImage>().texture = tempPic;
	}
}
