/*
 * Fills this Text once with the opponent's name. Offline games take it from the level data;
 * otherwise it comes from the first other Photon player, once that player has a non-empty name.
 */
using UnityEngine;

public class ShowRemotePlayerName : MonoBehaviour {

	/// <summary>
	/// Set after the name is written so Update stops checking.
	/// </summary>
	private bool _isSet;

	private void Update() {
		if ( !_isSet && FlowController.Instance != null ) {
			if ( FlowController.Instance.IsOffline ) {
				GetComponent<UnityEngine.UI.Text>().text = FindObjectOfType<GameParameter>().LevelData.OpponentName;
				_isSet = true;
			} else  {
				if ( PhotonNetwork.otherPlayers.Length>0 && !string.IsNullOrEmpty(PhotonNetwork.otherPlayers[0].name) ) {
					GetComponent<UnityEngine.UI.Text>().text = PhotonNetwork.otherPlayers[0].name;
					_isSet = true;
				}
            }	
		}
	}
}
