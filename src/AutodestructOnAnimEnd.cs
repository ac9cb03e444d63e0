using UnityEngine;

// this class destroys this game object once its animation has stopped playing
public class AutodestructOnAnimEnd : MonoBehaviour
{
    Animation _anim;

    void Awake()
    {
        _anim = GetComponent<Animation>();
    }

	void Update ()
    {
		// Also destroys on the first frame if the animation has not been started.
		if( !_anim.isPlaying )
        {
            Destroy( gameObject );
        }
	}
}
