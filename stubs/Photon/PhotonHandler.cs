// Stands in for Photon PUN Classic: PhotonHandler, the object PhotonNetwork keeps alive across
// scenes (made on the first connect). Its Update sends the OnPhotonSerializeView streams of the
// views this client owns, at PhotonNetwork's send rate, and at the end of a frame that made new ones. It also holds the best region that the
// region probe found, kept in PlayerPrefs.
using System;
using UnityEngine;

public class PhotonHandler : MonoBehaviour
{
    private const string BestRegionKey = "PhotonBestRegion";

    private float _sinceSerialize;

    public static CloudRegionCode BestRegionCodeInPreferences
    {
        get
        {
            CloudRegionCode region;
            return Enum.TryParse(PlayerPrefs.GetString(BestRegionKey, ""), out region) ? region : CloudRegionCode.none;
        }
        internal set { PlayerPrefs.SetString(BestRegionKey, value.ToString()); }
    }

    private void Update()
    {
        _sinceSerialize += Time.deltaTime;
        if (_sinceSerialize < 1f / PhotonNetwork.SendRateOnSerialize) return;
        _sinceSerialize = 0f;
        PhotonNetwork.SendSerializeViews();
    }

    private void LateUpdate()
    {
        PhotonNetwork.SendHeld();
    }
}
