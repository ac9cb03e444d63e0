/*
 * Opens the native game services achievements screen. The shared static callback only logs whether
 * the screen closed normally or with an error string.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

public class OpenNativeAchievement : MonoBehaviour {

	public void Open()
	{
        NPBinding.GameServices.ShowAchievementsUI( _onAchievementsUIClosed );
	}

    private static GameServices.GameServiceViewClosed _onAchievementsUIClosed = delegate (string _error){
        if(_error == null){
            Debug.Log("Closed achievements UI.");
        }else{
            Debug.Log("Error = " + _error);
        }
    };

}
