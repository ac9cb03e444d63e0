/*
 * Keeps this object active only while the game is not offline, checking every frame.
 */
using UnityEngine;

public class DisableOnOffline : MonoBehaviour
{
    private void Update()
    {
        if (FlowController.Instance != null && FlowController.Instance.IsOffline == gameObject.activeSelf)
        {
            gameObject.SetActive(!FlowController.Instance.IsOffline);
        }
    }
}
