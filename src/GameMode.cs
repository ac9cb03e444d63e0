/*
 * Serializable record of one game mode's name, result texts and icons.
 */
using UnityEngine;

[System.Serializable]
public class GameMode
{
    public string Name;
    public string VictoryText;
    public string DefeatText;
    public Sprite Icon;
    public Sprite MenuIcon;
}
