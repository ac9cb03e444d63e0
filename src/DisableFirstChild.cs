/*
 * Each frame, deactivates the first child if it is active, so that child never stays shown.
 */
using UnityEngine;

public class DisableFirstChild : MonoBehaviour
{
    void Update ()
    {
		if( transform.childCount > 0 
            && transform.GetChild( 0 ).gameObject.activeSelf )
        {
            transform.GetChild( 0 ).gameObject.SetActive( false );
        }
	}
}
