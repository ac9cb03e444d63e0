/*
 * Stats for one piece type. Speed and cooldown start from a base value and are adjusted by each
 * stat entry whose unlock level has been reached.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PieceData : ScriptableObject
{
	[SerializeField]
	public PieceType Type;
	[SerializeField]
	private float _baseSpeed = 300;
	[SerializeField]
	private float _baseCooldown = 4;
	[SerializeField]
	private List<Stat> _speed;
	[SerializeField]
	private List<Stat> _cooldown;
    [SerializeField]
    private List<Item> _availableItems;

    public List<Item> AvailableItems
    {
        get
        {
            return _availableItems;
        }
    }

    /// <summary>
    /// Only SpeedIncrease entries count. Example: base 300, with +20 unlocked at level 1 and +30 at
    /// level 3, gives 320 at level 2.
    /// </summary>
    public float GetSpeedForLevel(int level)
	{
		float newSpeed = _baseSpeed;
		for (int i = 0; i < _speed.Count; i++)
		{
			if (_speed[i].Type == StatType.SpeedIncrease && _speed[i].UnlockLevel <= level)
			{
				newSpeed += _speed[i].Value;
			}
		}
		return newSpeed;
	}

    internal int GetLevelCount()
    {
        return _speed.Count + _cooldown.Count;
    }

    public int GetSpeedCount()
	{
		return _speed.Count;
	}

	public int GetCooldownCount()
	{
		return _cooldown.Count;
	}

	/// <summary>
	/// Uses the same scheme but subtracts CooldownDecrease values, with no clamping of the result.
	/// </summary>
	public float GetCooldownForLevel(int level)
	{
		float newCooldown = _baseCooldown;
		for (int i = 0; i < _cooldown.Count; i++)
		{
			if (_cooldown[i].Type == StatType.CooldownDecrease && _cooldown[i].UnlockLevel <= level)
			{
				newCooldown -= _cooldown[i].Value;
			}
		}
		return newCooldown;
	}
}
