using UnityEngine;

/// <summary>
/// The popup where a player creates a friend challenge; MenuFlowController holds it as InviteCreatorPopup.
/// </summary>
public class InviteCreatorController : MonoBehaviour
{
}
