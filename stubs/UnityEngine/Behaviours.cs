// Stands in for Unity's engine: Behaviour, MonoBehaviour, ScriptableObject and
// StateMachineBehaviour. The engine (Lifecycle, in Engine.cs) sends the messages these classes declare.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        internal bool awoken;          // Awake has run
        internal bool switchedOn;      // OnEnable has run and OnDisable has not since
        internal bool started;         // Start has run
        internal bool held;            // made while a scene is built: wakes when the build ends

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                Lifecycle.Sync(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabledValue && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine at once up to its first yield; it then belongs to this behaviour and
        // stops when this object is deactivated or destroyed.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            SerializedFields.Initialise(instance);
            return instance;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
