// Stand-in for the LeanTween tweening library. Tweens run on the engine's clock: a hidden
// DontDestroyOnLoad object's LeanTween component advances them every Update by Time.deltaTime,
// sets the value (world position, world euler angles, or a float handed to a callback) through
// the chosen ease, and drops each tween once it reaches its end value.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeOutQuint,
    easeInOutCubic,
    easeOutCirc,
    easeOutBack
}

/// <summary>One running tween; its setters chain.</summary>
public class LTDescr
{
    internal GameObject target;
    internal float time;
    internal float passed;
    internal LeanTweenType ease = LeanTweenType.linear;
    /// <summary>Sets the value for an eased ratio: 0 is the start, 1 the end.</summary>
    internal Action<float> apply;

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    /// <summary>Advances by deltaTime and sets the value; true once the end is reached.</summary>
    internal bool Step(float deltaTime)
    {
        passed += deltaTime;
        float ratio = time > 0f ? Math.Min(passed / time, 1f) : 1f;
        apply(ratio >= 1f ? 1f : Ease(ease, ratio));
        return ratio >= 1f;
    }

    static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeOutQuint:
                return 1f - (float)Math.Pow(1f - t, 5);
            case LeanTweenType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(2f - 2f * t, 3) / 2f;
            case LeanTweenType.easeOutCirc:
                return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
            case LeanTweenType.easeOutBack:
                const float overshoot = 1.70158f;
                return 1f + (overshoot + 1f) * (t - 1f) * (t - 1f) * (t - 1f) + overshoot * (t - 1f) * (t - 1f);
            default:
                return t;
        }
    }
}

public class LeanTween : MonoBehaviour
{
    static LeanTween _runner;
    static readonly List<LTDescr> _tweens = new List<LTDescr>();

    /// <summary>Moves the object's world position to 'to' over 'time' seconds.</summary>
    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform transform = gameObject.transform;
        Vector3 from = transform.position;
        return Add(gameObject, time, (r) => transform.position = Lerp(from, to, r));
    }

    /// <summary>Turns the object's world euler angles to 'to' (degrees, value by value) over 'time' seconds.</summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform transform = gameObject.transform;
        Vector3 from = transform.eulerAngles;
        return Add(gameObject, time, (r) => transform.eulerAngles = Lerp(from, to, r));
    }

    /// <summary>Hands onUpdate the value going from 'from' to 'to' each frame, ending with 'to'.</summary>
    public static LTDescr value(GameObject gameObject, Action<float> onUpdate, float from, float to, float time)
    {
        return Add(gameObject, time, (r) => onUpdate(from + (to - from) * r));
    }

    public static bool isTweening(GameObject gameObject)
    {
        return _tweens.Exists((t) => (object)t.target == gameObject);
    }

    /// <summary>Stops the object's tweens where they are.</summary>
    public static void cancel(GameObject gameObject)
    {
        _tweens.RemoveAll((t) => (object)t.target == gameObject);
    }

    static LTDescr Add(GameObject gameObject, float time, Action<float> apply)
    {
        if (_runner == null)
        {
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            _runner = go.AddComponent<LeanTween>();
        }
        var tween = new LTDescr { target = gameObject, time = time, apply = apply };
        _tweens.Add(tween);
        return tween;
    }

    static Vector3 Lerp(Vector3 a, Vector3 b, float r)
    {
        return new Vector3(a.x + (b.x - a.x) * r, a.y + (b.y - a.y) * r, a.z + (b.z - a.z) * r);
    }

    void Update()
    {
        // Callbacks may start or cancel tweens: step the ones running at the start of the frame.
        foreach (LTDescr tween in _tweens.ToArray())
        {
            if (!_tweens.Contains(tween))
            {
                continue;
            }
            if (tween.target == null || tween.Step(Time.deltaTime))
            {
                _tweens.Remove(tween);
            }
        }
    }

    void OnDestroy()
    {
        if ((object)_runner == this)
        {
            _tweens.Clear();
        }
    }
}
