/*
 * Writes the remote player's level into this object's text once, after the flow is initialized and
 * another networked player exists.
 */
using UnityEngine.UI;
using UnityEngine;

public class ShowRemotePlayerLevel : MonoBehaviour
{
    private bool _isSet;

    private void Update()
    {
        if (!_isSet && FlowController.Instance != null && FlowController.Instance.Players != null && PhotonNetwork.otherPlayers.Length > 0 && FlowController.Instance.IsInit)
        {
            Player enemy = FlowController.Instance.Players.Find(p => !p.IsLocal());

            if (enemy != null)
            {
                // The shown level is the stored Level plus one, so 0 displays "1".
                GetComponent<Text>().text = (enemy.Level + 1).ToString();
                _isSet = true;
            }
        }
    }
}
