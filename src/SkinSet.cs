/*
 * Scriptable asset pairing a home and away Skin with the price, texts and icons used to sell them.
 */
using UnityEngine;

[System.Serializable]
public class SkinSet : ScriptableObject
{
    /// <summary>
    /// The equipped set is matched by asset name, not this Id.
    /// </summary>
    [SerializeField]
    public string Id;

    [SerializeField]
    public string Name;
    
    [SerializeField]
    public Skin SkinHome;

    [SerializeField]
    public Skin SkinAway;

    [SerializeField]
    public int Price;

    [SerializeField]
    [TextArea]
    public string LongDescription;

    [SerializeField]
    public Sprite ShopIcon;
    [SerializeField]
    public Sprite MenuIcon;
    [SerializeField]
    public Sprite BtnImage;
}
