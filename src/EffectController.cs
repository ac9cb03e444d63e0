/*
 * Keeps a static handle to the scene's effect spawner, which clones the intercept prefab under the
 * effect root, places it and plays its animation.
 */
using UnityEngine;

public class EffectController : MonoBehaviour
{
    [SerializeField]
    private Transform _effectRoot;

    [SerializeField]
    private GameObject _intercept;

    public static EffectController Instance;

    void Awake()
    {
        Instance = this;
    }

    public void Intercept(Vector3 position)
    {
        GameObject go = Instantiate<GameObject>(_intercept);
        go.transform.SetParent(_effectRoot, false);
        go.transform.position = position;
        go.GetComponent<Animation>().Play();
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
