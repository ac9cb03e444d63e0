using UnityEngine;

  public class Logout : MonoBehaviour
{
    /// <summary>
    /// Logs the local player out and falls back to device login
    /// </summary>
    public void OnLogoutClick()
    {
        // Logout happens first so the device login starts from a cleared session.
        LoginManager.Instance.Logout(false);
        LoginManager.Instance.OnClickDevice();
    }
}
