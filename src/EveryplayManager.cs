using UnityEngine;
using Facebook.Unity;

public class EveryplayManager : MonoBehaviour{

	// Variables
	public static EveryplayManager Instance;

	/// <summary>
	/// Recording needs both the player's opt-in (the key only has to exist, its value is not read)
	/// and device support; either missing makes StartRecording do nothing.
	/// </summary>
	public bool CanRecord{ get { return PlayerPrefs.HasKey(Chezz.Constants.kEveryplayKey) && IsSupported; } }
	public bool IsSupported{ get { return Everyplay.IsSupported () && Everyplay.IsRecordingSupported (); } }

	void Awake(){

		if (Instance == null){

			Instance = this; // Set singleton as this

		}

		// Else destroy the duplication
		else{
			
			// A later copy destroys its whole game object, so keep no other needed components on
			// it.
			Destroy (gameObject);

		}

	}

	void Start(){
		
		Everyplay.SetTargetFPS(30);

	}

	public void SetIsLowMemoryDevice(bool value){

		Everyplay.SetLowMemoryDevice(value);

	}

	public void ShowSharingModal(){

		Everyplay.ShowSharingModal ();

	}

	// Start recording
	public void StartRecording(System.Collections.Generic.Dictionary<string, object> metaData = null){

		// If can record, start
		if (CanRecord){
			
			Everyplay.StartRecording(); // Start recording
			// Metadata is set only after recording starts, and only when given.
			if(metaData != null)
			{
				Everyplay.SetMetadata(metaData);
			}
		}

	}

	// Stop recording
	public void StopRecording(){

		// If recording, stop
		if (Everyplay.IsRecording()){

			// Guarded so stopping when idle is a no-op.
			Everyplay.StopRecording(); // Stop recording

		}

	}


}
