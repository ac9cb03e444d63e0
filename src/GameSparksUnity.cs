/*
 * Adds the GameSparks platform component at start and, in preview builds, labels the bottom-left
 * corner of the screen.
 */
using UnityEngine;
using GameSparks.Core;
using GameSparks.Platforms;


public class GameSparksUnity : MonoBehaviour
{
    public GameSparksSettings settings;
    void Start()
    {
        gameObject.AddComponent<DefaultPlatform>();  // This is the default platform.
    }
    void OnGUI() 
    {
        if (GameSparksSettings.PreviewBuild == true)
        {
            GUILayout.BeginArea( new Rect(0, 0, Screen.width, Screen.height));
            GUILayout.BeginVertical();
            // Flexible space takes up the height above the row, pushing the label to the bottom;
            // Space(10) then indents it 10 pixels.
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.Space(10);
            GUILayout.Label("GameSparks Preview mode", GUILayout.Width(200), GUILayout.Height(25));
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
    }
}
