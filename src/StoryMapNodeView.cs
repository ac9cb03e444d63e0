/*
 * One node of the story map. SetNodeStatus shows exactly one of the locked, unlocked and completed
 * visuals. SetLevelData stores the level and its index and writes the name into both the normal
 * and the completed labels. OnClickStartLevel hands the stored level and index to
 * MenuFlowController, so SetLevelData must run before the node is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryMapNodeView : MonoBehaviour
{
    [SerializeField]
    private GameObject _unlocked;
    [SerializeField]
    private GameObject _locked;
    [SerializeField]
    private GameObject _completed;
    [SerializeField]
    private Text _nameIndex;
    [SerializeField]
    private Text _completedNameIndex;

    [SerializeField]
    private Image _modeIcon;
    [SerializeField]
    private Image _modeIconCompleted;

    private LevelData _level;
    private int _levelIndex;
    private int _levelName;

    public void SetNodeStatus(NodeStatus status)
    {
        switch (status)
        {
            case NodeStatus.Lock:
                _unlocked.SetActive(false);
                _locked.SetActive(true);
                _completed.SetActive(false);
                break;
            case NodeStatus.Unlock:
                _unlocked.SetActive(true);
                _locked.SetActive(false);
                _completed.SetActive(false);
                break;
            case NodeStatus.Completed:
                _unlocked.SetActive(false);
                _locked.SetActive(false);
                _completed.SetActive(true);
                break;
            // Any other status leaves the visuals as they were.
            default:
                break;
        }
    }

    public void SetLevelData(LevelData level, int index, string levelName, GameObjective objective)
    {
        _level = level;
        _levelIndex = index;
        _nameIndex.text = levelName;
        _completedNameIndex.text = levelName;
        // Both icons get the same game-mode menu icon for the objective, and neither is set when
        // _modeIcon is unassigned.
        if (_modeIcon != null)
        {
            _modeIcon.sprite = GameDataManager.Instance.GetGameMode(objective).MenuIcon;
            _modeIconCompleted.sprite = GameDataManager.Instance.GetGameMode(objective).MenuIcon;
        }
    }

    public void OnClickStartLevel()
    {
        // Sends whatever level and index SetLevelData stored last.
        MenuFlowController.Instance.OnClickStoryNode(_level, _levelIndex);
    }
}
