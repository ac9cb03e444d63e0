using UnityEngine;

namespace DRAVETIA
{
    /// <summary>
    /// A component singleton created on first use, on its own GameObject that survives scene loads.
    /// </summary>
    public abstract class SingletonUnity<T> : MonoBehaviour where T : SingletonUnity<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject holder = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(holder);
                    instance = holder.AddComponent<T>();
                }
                return instance;
            }
        }
    }
}
