/*
 * View for one carousel piece: it holds the piece type and name, applies a skin's sprite for that
 * type and its army colour, and shows a crown icon with an optional equip animation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ArmyPieceView : MonoBehaviour
{
    [SerializeField] private PieceType _type;
    public PieceType Type
    {
        get { return _type; }
    }
    
    [SerializeField] private Image _image;
    public Image Image
    {
        get { return _image; }
    }
    /// <summary>
    /// ArmyController passes this through Localize to show the piece name.
    /// </summary>
    public string Name;

    [SerializeField] private Image _item;
    [SerializeField] private Animation _equipAnimation;

    public void SetSkin(Skin skin)
    {
        _image.sprite = skin.GetSprite(_type);
        _image.color = skin.ArmyColor;
    }

    public void SetItem(Item item, bool noAnim)
    {
        _item.sprite = item.InGameIcon;
        if (!noAnim)
        {
            _equipAnimation.Play();
        }
    }
}
