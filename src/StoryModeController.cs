/*
 * Builds the story-mode map for the player's current story and keeps it in step with user data.
 * OnEnterMenu subscribes Refresh to the user-data refresh event and OnQuitMenu removes it. Each
 * Refresh rebuilds the map view and its level nodes, then a coroutine sizes the scroll content and
 * scrolls to the current level. Update separately swaps the online and offline store objects when
 * the backend authentication flag changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GameSparks.Core;

public class StoryModeController : MonoBehaviour
{
    [SerializeField] private List<StoryData> _stories;

    [SerializeField] private ScrollRect _scrollRect = default;

    [SerializeField] private Transform _contentRoot = default;

    [SerializeField] private GameObject _storeOnline = default;

    [SerializeField] private GameObject _storeOffline = default;

    private bool _isOnline = true;

    private StoryData _currentStory;

    private StoryMapView _storyMapView;

    /// <summary>
    /// Formatted with a chapter index, giving one PlayerPrefs flag per chapter that records whether
    /// its unlock has already been shown.
    /// </summary>
    private const string kSeenChapterKey = "SeenChapter_{0}";

    public void OnEnterMenu()
    {
        if (UserDataManager.Instance != null)
            UserDataManager.Instance.OnUserDataRefreshed.AddListener(Refresh);

        Refresh();
    }

    public void OnQuitMenu()
    {
        if (UserDataManager.Instance != null)
            UserDataManager.Instance.OnUserDataRefreshed.RemoveListener(Refresh);
    }

    #region User Logic
    private void Refresh()
    {
        // The previous map view is destroyed first, so repeated refreshes from user-data events
        // never stack views under the content root.
        if (_storyMapView != null)
        {
            Destroy(_storyMapView.gameObject);
            _storyMapView = null;
        }

        _currentStory = _stories[UserDataManager.Instance.UserProfile.CurrentStory];
        var view = Instantiate(_currentStory.MenuPrefab);
        view.transform.SetParent(_contentRoot, false);
        _storyMapView = view.GetComponent<StoryMapView>();

        CreateNodes();

        StartCoroutine(SetupVisuals());
    }

    IEnumerator SetupVisuals()
    {
        // The chapter rects and node anchors are read at the end of the frame, not in the same
        // call that instantiated the view.
        yield return new WaitForEndOfFrame();

        int currentLvl = Mathf.Min(UserDataManager.Instance.UserProfile.CurrentLevel, _storyMapView.Nodes.Count - 1);
        int levelCount = 0;
        int chapterIdx = 0;
		var rTransform = _contentRoot as RectTransform;
        // Content height restarts at zero and grows only by the heights of the chapters the loop
        // reaches.
        rTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0f);
        if (currentLvl >= 0 && currentLvl < _storyMapView.Nodes.Count)
        {
            // Walks chapters while the current level is at or past the chapter's first level.
            // Example: with chapters of 10 levels and currentLvl 12, chapters 0 and 1 are added,
            // and the loop stops with chapterIdx 2.
            while (currentLvl >= levelCount && chapterIdx < _currentStory.Chapters.Count)
            {
                rTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rTransform.rect.height + _storyMapView.GetChapterViewRect(chapterIdx).height);
                // Chapter 0 plays no unlock animation. Later chapters pass false the first time
                // they are reached and true afterwards, once their flag is set.
                if (chapterIdx > 0)
                {
                    string key = string.Format(kSeenChapterKey, chapterIdx);
                    if (PlayerPrefs.GetInt(key, 0) == 0)
                    {
                        PlayerPrefs.SetInt(key, 1);
                        _storyMapView.PlayChapterUnlockAnim(chapterIdx, false);
                    }
                    else
                        _storyMapView.PlayChapterUnlockAnim(chapterIdx, true);
                }
                levelCount += _currentStory.Chapters[chapterIdx].Levels.Count;
                chapterIdx++;
            }

            chapterIdx = Mathf.Max(chapterIdx, 1); // make sure we don't have a 0 here

            float normalizedMin = (_storyMapView.Nodes[currentLvl] as RectTransform).anchorMin.y;
            float normalizedInChapter = 1f / chapterIdx;
            // Each reached chapter gets an equal share of the scroll range. With chapterIdx 2 and
            // the node's anchorMin.y at 0.3, the result is 1 * 0.5 + 0.3 * 0.5 = 0.65.
            _scrollRect.verticalNormalizedPosition = (chapterIdx-1) * normalizedInChapter + normalizedMin * normalizedInChapter;
        }
    }

    /// <summary>
    /// Fills the map view's node slots in order while walking the chapters' level lists, and stops
    /// early when the story has no more chapters. Example: a 3-level chapter puts normal nodes in
    /// slots 0 and 1, puts its boss node in slot 2, and slot 3 starts the next chapter.
    /// </summary>
    private void CreateNodes()
    {
        int currentChapter = 0;
        int levelInChapter = 0;
        for (int i = 0; i < _storyMapView.Nodes.Count; i++)
        {
            ChapterData chapter = _currentStory.Chapters[currentChapter];
            if (levelInChapter >= chapter.Levels.Count)
            {
                currentChapter++;
                if (currentChapter >= _currentStory.Chapters.Count)
                    break;

                chapter = _currentStory.Chapters[currentChapter];
                levelInChapter = 0;
            }

            LevelData level = chapter.Levels[levelInChapter];
            GameObject node;
            if (levelInChapter == chapter.Levels.Count - 1)
                node = Instantiate(chapter.BossNodePrefab);
            else
                node = Instantiate(chapter.NodePrefab);

            node.transform.SetParent(_storyMapView.Nodes[i], false);
            StoryMapNodeView nodeView = node.GetComponent<StoryMapNodeView>();

            // Admins see every node unlocked. Otherwise, nodes past CurrentLevel are locked and
            // get no level data, the current node is unlocked, and earlier nodes are completed.
            // Node labels are 1-based.
            if (UserDataManager.Instance.UserProfile.IsAdmin)
            {
                nodeView.SetLevelData(level, i, (i+1).ToString(), level.objective);
                nodeView.SetNodeStatus(NodeStatus.Unlock);
            }
            else if (i > UserDataManager.Instance.UserProfile.CurrentLevel)
                nodeView.SetNodeStatus(NodeStatus.Lock);
            else if (i == UserDataManager.Instance.UserProfile.CurrentLevel)
            {
                nodeView.SetLevelData(level, i, (i+1).ToString(), level.objective);
                nodeView.SetNodeStatus(NodeStatus.Unlock);
            }
            else
            {
                nodeView.SetLevelData(level, i, (i+1).ToString(), level.objective);
                nodeView.SetNodeStatus(NodeStatus.Completed);
            }

            levelInChapter++;
        }
    }
    #endregion

    #region Store Offline Logic
    private void StoreStatusRefresh(bool connected)
	{
		_isOnline = connected;
		_storeOnline.SetActive(connected);
		_storeOffline.SetActive(!connected);
	}

	/// <summary>
	/// Polls every frame and refreshes the store objects only when the flag differs from the last
	/// value seen.
	/// </summary>
	void Update () 
	{
		if (GS.Authenticated != _isOnline)
		{
			StoreStatusRefresh(GS.Authenticated);
		}		
	}
    #endregion
}
