/*
 * Builds a mailto link from the serialized recipient, subject and body, optionally adds the app
 * version and user and device identifiers to the body, then passes the link to the platform's URL
 * handler.
 */
using UnityEngine;
using System;

public class MailTo : MonoBehaviour {

	[SerializeField]
	private string _to;

	[SerializeField]
	private string _subject;

	[SerializeField]
	private string _msg;

	[SerializeField]
	private bool _addVersion;

	[SerializeField]
	private bool _addUserId;

	public void Send() {
		string to = EscapeURL(_to);
		string subject = Uri.EscapeDataString(_subject);
		string msg = Uri.EscapeDataString(_msg);

		if(_addVersion)
		{
			msg += "(" + Application.version + ")";
		}

		if(_addUserId && UserDataManager.Instance != null)
		{
			msg += "(GS-" + UserDataManager.Instance.UserProfile.Id + ")" + 
				"(NdId-" + SystemInfo.deviceUniqueIdentifier + ")";

			// The old device id is added only when a non-empty value is stored under this key.
			if(PlayerPrefs.GetString("OLD_DEVICE_ID", string.Empty) != string.Empty)
			{
				msg += " (OdId-" + PlayerPrefs.GetString("OLD_DEVICE_ID") + ")";
			}
		}			

		Application.OpenURL("mailto:" + to + "?subject=" + subject + "&body=" + msg);
	}

	/// <summary>
	/// Leaves reserved characters such as '@' unescaped, unlike the data escaping used for the
	/// subject and body.
	/// </summary>
	private string EscapeURL (string s)
	{
		return Uri.EscapeUriString(s);
	}
}
