/*
 * Tints an optional image and text once with the main color of the local or remote player's skin,
 * chosen by _localPlayer. Update polls each frame until the flow controller and that skin exist,
 * then applies the color.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorWithPlayerSkin : MonoBehaviour
{
    [SerializeField]
    private bool _localPlayer;
    
    [SerializeField]
    private Image _image;

    [SerializeField]
    private Text _text;

    /// <summary>
    /// Set after the first tint, so the color is never refreshed and a skin assigned later is not
    /// picked up.
    /// </summary>
    private bool _isSet;

    private void Update()
    {
        if (!_isSet && FlowController.Instance != null)
        {
            if (_localPlayer && FlowController.Instance.LocalPlayerSkin != null)
            {
                if (_image != null)
                {
                    _image.color = FlowController.Instance.LocalPlayerSkin.MainColor;
                }

                if (_text != null)
                {
                    _text.color = FlowController.Instance.LocalPlayerSkin.MainColor;
                }
                _isSet = true;
            }
            else if (!_localPlayer && FlowController.Instance.RemotePlayerSkin != null)
            {
                if (_image != null)
                {
                    _image.color = FlowController.Instance.RemotePlayerSkin.MainColor;
                }
                
                if (_text != null)
                {
                    _text.color = FlowController.Instance.RemotePlayerSkin.MainColor;
                }
                _isSet = true;
            }
        }
    }
}
