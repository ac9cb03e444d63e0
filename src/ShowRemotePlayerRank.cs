/*
 * Writes the remote player's localized rank name into this object's text once, colored with that
 * rank's color, after another networked player exists.
 */
using UnityEngine.UI;
using UnityEngine;

public class ShowRemotePlayerRank : MonoBehaviour
{
    private bool _isSet;

    private void Update()
    {
		if (!_isSet && FlowController.Instance != null && FlowController.Instance.Players != null && PhotonNetwork.otherPlayers.Length > 0)
		{
			Player enemy = FlowController.Instance.Players.Find(p => !p.IsLocal());
			// If the player list has no non-local entry yet, the check repeats next frame.
			if (enemy != null)
            {
                Text rankText = GetComponent<Text>();
                rankText.text = GameDataManager.Instance.GetRank(enemy.Rating).Name.Localize();
                rankText.color = GameDataManager.Instance.GetRank(enemy.Rating).Color;
                _isSet = true;
            }
        }
    }
}
