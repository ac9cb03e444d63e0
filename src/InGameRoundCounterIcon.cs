/*
 * Exposes the on and off images of one round icon, read-only, so the round counter can recolor
 * them.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameRoundCounterIcon : MonoBehaviour
{
    [SerializeField]
    private Image _iconOn;

    [SerializeField]
    private Image _iconOff;

    public Image IconOn
    {
        get
        {
            return _iconOn;
        }
    }

    public Image IconOff
    {
        get
        {
            return _iconOff;
        }
    }
}
