/*
 * Singleton that signs the local user into the native game services and reports achievement
 * completion. Start authenticates if needed, and on either outcome calls LoadAchievements.
 * LoadAchievements only logs the achievement descriptions and the achievement list, and does so
 * only when the user is authenticated. CompleteAchievement reports full progress for a global ID
 * and logs the result.
 */
using System;
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

public class AchievementsManager : MonoBehaviour 
{
	/// <summary>
	/// Set by the first instance to wake. Later duplicates destroy their whole GameObject.
	/// </summary>
	public static AchievementsManager Instance;
	
	private void Awake ()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	private void Start() 
	{
		if (!NPBinding.GameServices.LocalUser.IsAuthenticated) 
		{
			NPBinding.GameServices.LocalUser.Authenticate((bool success, string error) => {
				
				if (success) {
					
					// Print logged-in user's details
					Debug.Log("Local User Details : " + NPBinding.GameServices.LocalUser.ToString());
				}
				else {
					
					Debug.Log("Sign-In Failed with error " + error);
				}
                
                // Runs after both success and failure. LoadAchievements re-checks authentication,
                // so a failed sign-in simply loads nothing.
                LoadAchievements();
			});
		}
		else 
		{
		    LoadAchievements();
		}
	}

	private void LoadAchievements()
	{
		// Cache reference
		var gameServices	= NPBinding.GameServices;

		if (gameServices.LocalUser.IsAuthenticated)
		{
            // Both loads start together and complete independently. A null array signals failure,
            // and the error text is logged.
            gameServices.LoadAchievementDescriptions((AchievementDescription[] descriptions, string error) => 
            {
                if (descriptions == null) 
                {
                    Debug.Log("Couldn't load achievement description list with error = " + error);
                } 
                else 
                {
                    int _descriptionsCount  = descriptions.Length;
                    Debug.Log(string.Format("Successfully loaded achievement description list. Count={0}.", _descriptionsCount));

                    for (int _iter = 0; _iter < _descriptionsCount; _iter++) 
                    {
                        Debug.Log(string.Format("[Index {0}]: {1}", _iter, descriptions[_iter]));
                    }
                }
            });

            // Load achievements
            gameServices.LoadAchievements((achievements, error) => 
            {
                if (achievements == null) 
                {
                    Debug.Log("Couldn't load achievement list with error = " + error);
                } 
                else 
                {
                    int _achievementsCount  = achievements.Length;
                    Debug.Log(string.Format("Successfully loaded achievement list. Count={0}.", _achievementsCount));

                    for (int _iter = 0; _iter < _achievementsCount; _iter++) 
                    {
                        Debug.Log(string.Format("[Index {0}]: {1}", _iter, achievements[_iter]));
                    }
                }
            });
		}
	}

    public void CompleteAchievement(string id)
    {
	    Debug.Log("Achievement : " + id);

		// Fixed progress of 100. The callback only logs, so a failed report is not retried.
		double _progress	= 100;

		NPBinding.GameServices.ReportProgressWithGlobalID(id, _progress, (status, error) => 
        {
		        if (status) 
                {
			        Debug.Log(string.Format("Successfully reported progress={0} to achievement with ID={1}.", _progress, id));
		        }
		        else 
                {
			        Debug.LogError(string.Format("Failed to report progress of achievement with ID={0} Error={1}.", id, error));
		        }
		});
    }
}
