/*
 * Resets the object's world rotation after every Update, so it stays unrotated whatever its
 * parents do.
 */
using UnityEngine;

public class FixGlobalRotation : MonoBehaviour {
    void LateUpdate() {
        transform.rotation = Quaternion.identity;
    }
}
