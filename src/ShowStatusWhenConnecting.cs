using UnityEngine;

/// <summary>
/// Draws a centred 400 by 100 box with an animated "Connecting" label and Photon's detailed
/// connection state. The component disables itself once the client is in a room.
/// </summary>
public class ShowStatusWhenConnecting : MonoBehaviour
{
    public GUISkin Skin;
    
    void OnGUI()
    {
        if (this.Skin != null)
        {
            GUI.skin = this.Skin;
        }

        float width = 400;
        float height = 100;
        Rect offsetRect = new Rect((Screen.width-width)*0.5f, (Screen.height - height) * 0.5f, width, height);
        GUILayout.BeginArea(offsetRect, GUI.skin.box);

        string connectingDots = this.GetConnectingDots();
        // Requires the active skin to have at least one custom style.
        GUILayout.Label("Connecting"+connectingDots, GUI.skin.customStyles[0]);
        GUILayout.Label("Status: " + PhotonNetwork.connectionStateDetailed);

        GUILayout.EndArea();

        if (PhotonNetwork.inRoom)
        {
            this.enabled = false;
        }
    }
    
    private string GetConnectingDots()
    {
        string cd = string.Empty;
        // Cycles 0–3 dots three steps per second. At 1.5 s, floor(4.5)=4 and 4%4=0, so no dots are
        // shown.
        int dotCount = Mathf.FloorToInt(Time.timeSinceLevelLoad * 3) % 4;

        for (int i = 0; i < dotCount; i++)
        {
            cd += " .";
        }

        return cd;
    }
}
