/*
 * Scriptable shop product asset with an id, amount, name, icon and description.
 */
using UnityEngine;

[System.Serializable]
public class Product : ScriptableObject
{
    [SerializeField]
    public string Id;

    [SerializeField]
    public int Amount;

    [SerializeField]
    public string Name;

    [SerializeField]
    public Sprite Icon;

    [SerializeField]
    public string Description;
}
