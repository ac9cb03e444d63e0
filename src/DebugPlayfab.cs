/*
 * Shows the current profile's player id, experience and level as text labels, reading them from a
 * UserDataManager looked up in the scene on each Refresh; nothing changes while that manager or
 * its profile is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugPlayfab : MonoBehaviour {

    [SerializeField]
    private Text _playerId;

    [SerializeField]
    private Text _win;

    [SerializeField]
    private Text _loss;

    [SerializeField]
    private Text _xp;

    [SerializeField]
    private Text _level;

	// Use this for initialization
	void Start () {
        Refresh();
	}

    public void Refresh(){
        var data = FindObjectOfType<UserDataManager>();
        if (data != null && data.UserProfile != null)
        {
            _playerId.text = string.Format("Player ID : {0}", data.UserProfile.Id);
            _xp.text = string.Format("xp : {0}", data.UserProfile.xp);
            _level.text = string.Format("Level : {0}", data.UserProfile.level);
        }
    }
}
