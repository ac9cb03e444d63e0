/*
 * Hides its object unless the flow controller reports an offline, non-fake-ranked session. Once
 * the object is hidden, Update stops running.
 */
using UnityEngine;


public class OfflineOnly : MonoBehaviour {

		void Start ()
		{
			if(FlowController.Instance != null && (!FlowController.Instance.IsOffline || FlowController.Instance.IsFakeRanked))
			{
				gameObject.SetActive(false);
			}
		}

		void Update ()
		{
			if(FlowController.Instance != null && (!FlowController.Instance.IsOffline || FlowController.Instance.IsFakeRanked))
			{
				gameObject.SetActive(false);
			}
		}
	}
