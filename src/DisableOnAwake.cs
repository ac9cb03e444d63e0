using UnityEngine;

// this class disables this gameobject during the awake
public class DisableOnAwake : MonoBehaviour
{
	/// <summary>
	/// Lets an object be authored active in the scene yet start hidden.
	/// </summary>
	void Awake ()
    {
        gameObject.SetActive( false );
	}	
}
