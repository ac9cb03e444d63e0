/*
 * Keeps the player's game friends as a list of PlayerBasicInfo, rebuilt from the answer to a
 * ListGameFriendsRequest each time OnLoginOver is called, and handed to readers through
 * FriendInfo.
 */
using System.Collections.Generic;
using GameSparks.Api.Requests;
using UnityEngine;

/// <summary>
/// The player's GameSparks friends, loaded again each time the login is over.
/// </summary>
public class FriendListController : MonoBehaviour
{
    private List<PlayerBasicInfo> _friendInfo = new List<PlayerBasicInfo>();

    /// <summary>
    /// Hands out the same list instance every time, so a caller holding it sees it cleared and
    /// refilled in place when a later answer comes in.
    /// </summary>
    public List<PlayerBasicInfo> FriendInfo { get { return _friendInfo; } }

    public void OnLoginOver()
    {
        new ListGameFriendsRequest().Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log("Error loading friends : " + response.Errors.JSON);
                // On an error the earlier list is left as it was, not cleared.
                return;
            }

            _friendInfo.Clear();
            foreach (var friend in response.Friends)
            {
                _friendInfo.Add(new PlayerBasicInfo
                {
                    id = friend.Id,
                    displayName = friend.DisplayName,
                    fbId = friend.ExternalIds != null ? friend.ExternalIds.GetString("FB") : null
                });
            }
        });
    }
}
