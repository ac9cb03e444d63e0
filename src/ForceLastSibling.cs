/*
 * Every frame, moves this transform back to the last sibling position.
 */
using UnityEngine;

public class ForceLastSibling : MonoBehaviour
{
	void Update ()
    {
		if( transform.GetSiblingIndex() != transform.parent.childCount-1 )
        {
            transform.SetAsLastSibling();
        }
	}
}
