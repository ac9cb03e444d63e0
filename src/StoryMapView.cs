/*
 * Holds the story map's node transforms and per-chapter views, and plays chapter unlock animations
 * on the required Animator. PlayChapterUnlockAnim fires the trigger named unlock_ followed by the
 * index, for example unlock_2; when skipping, it also hides that chapter's listed objects.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class StoryMapView : MonoBehaviour
{
    [SerializeField]
    private List<Transform> _nodes;

    [SerializeField]
    private List<RectTransform> _chapterSubViews;

    [SerializeField]
    private List<ChapterUnlockItems> _chapterSkipItems;

    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public List<Transform> Nodes {
        get
        {
            return _nodes;
        }
    }

    public void PlayChapterUnlockAnim(int chapterIdx, bool skip)
    {
        // A negative index does nothing. An index past the skip list still fires the trigger but
        // hides nothing.
        if (chapterIdx >= 0)
        {
            _animator.SetTrigger(string.Format("unlock_{0}", chapterIdx));

            if (skip && _chapterSkipItems != null && _chapterSkipItems.Count > chapterIdx)
            {
                ChapterUnlockItems items = _chapterSkipItems[chapterIdx];
                if (items != null)
                {
                    for (int i = 0; i < items.GOs.Count; i++)
                    {
                        // Null entries in a chapter's list are skipped.
                        if (items.GOs[i] != null)
                            items.GOs[i].SetActive(false);
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Out-of-range indexes return an empty Rect at the origin with zero size.
    /// </summary>
    public Rect GetChapterViewRect(int chapterIdx)
    {
        if (chapterIdx >= 0 && chapterIdx < _chapterSubViews.Count)
        {
            return _chapterSubViews[chapterIdx].rect;
        }
        return new Rect();
    }


    /// <summary>
    /// Serializable so each chapter's list of objects can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public class ChapterUnlockItems
    {
        public List<GameObject> GOs;
    }
}
