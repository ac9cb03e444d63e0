/*
 * Shows the user's profile picture in the attached RawImage and refreshes it whenever the user
 * data manager signals that user data was refreshed. Each refresh shows the texture available at
 * that moment, which may be a default. It then waits in a coroutine until the profile's picture
 * request finishes, and assigns the texture again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class FacebookPic : MonoBehaviour
{
    RawImage _rawImage;

    // Use this for initialization
    void Start()
    {
        _rawImage = GetComponent<RawImage>();
        UserDataManager.Instance.OnUserDataRefreshed.AddListener(Refresh);
        Refresh();
    }

    void OnDestroy()
    {
        UserDataManager.Instance.OnUserDataRefreshed.RemoveListener(Refresh);
    }

    void Refresh()
    {
        if (UserDataManager.Instance != null && UserDataManager.Instance.UserProfile != null)
        {
            _rawImage.texture = UserDataManager.Instance.UserProfile.GetProfileTexture();
            // The coroutine runs on the manager, so the wait keeps going even if this object is
            // disabled or destroyed first.
            UserDataManager.Instance.StartCoroutine(DoWaitForPicture());
        }
    }

    IEnumerator DoWaitForPicture()
    {
        while (UserDataManager.Instance.UserProfile.IsRequestingFBPicture)
        {
            yield return null;
        }

        // The picture may have been destroyed (a scene change) while the request was pending.
        if (_rawImage != null)
            _rawImage.texture = UserDataManager.Instance.UserProfile.GetProfileTexture();
    }

}
