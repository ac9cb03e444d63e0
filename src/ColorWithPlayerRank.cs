/*
 * Tints an optional image and text once with a rank's color, for either the local or the remote
 * player as set by _localPlayer. Update polls each frame until the flow controller is ready. The
 * local side takes its rank from the stored profile rating. The remote side takes it from the
 * first non-local player in the flow's player list. One successful pass sets _isSet, which ends
 * all further work.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorWithPlayerRank : MonoBehaviour
{
    [SerializeField]
    private bool _localPlayer;

    [SerializeField]
    private Image _image;

    [SerializeField]
    private Text _text;

    private bool _isSet;

    private void Update()
    {
        if (!_isSet && FlowController.Instance != null)
        {
            if (_localPlayer && FlowController.Instance.LocalPlayerSkin != null)
            {
                if (_image != null)
                {
                    _image.color = GameDataManager.Instance.GetRank(UserDataManager.Instance.UserProfile.rating).Color;
                }

                if (_text != null)
                {
                    _text.color = GameDataManager.Instance.GetRank(UserDataManager.Instance.UserProfile.rating).Color;
                }
                _isSet = true;
            }
            else if (!_localPlayer && FlowController.Instance.RemotePlayerSkin != null)
            {
                Player enemy = FlowController.Instance.Players.Find(p => !p.IsLocal());

                // While no remote player is in the list, _isSet stays false and the search repeats
                // on the next frame.
                if (enemy != null)
                {
                    // A rating of zero or less leaves both colors unchanged but still counts as
                    // done.
                    if (enemy.Rating > 0)
                    {
                        if (_image != null)
                        {
                            _image.color = GameDataManager.Instance.GetRank(enemy.Rating).Color;
                        }

                        if (_text != null)
                        {
                            _text.color = GameDataManager.Instance.GetRank(enemy.Rating).Color;
                        }
                    }
                    _isSet = true;
                }
            }
        }
    }
}
