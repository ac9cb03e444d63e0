/*
 * Every frame, moves this transform back to the first sibling position.
 */
using UnityEngine;

public class ForceFirstSibling : MonoBehaviour 
{
	void Update () 
    {
		if( transform.GetSiblingIndex() != 0 )
        {
            transform.SetAsFirstSibling();
        }
	}
}
