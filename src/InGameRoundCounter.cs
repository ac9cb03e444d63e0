/*
 * Builds a row of round icons under _listRoot and shows wins on it. SetRoundCount rebuilds the row
 * from a prefab, and SetWin then switches each icon's animator on or off and recolors its on
 * image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InGameRoundCounter : MonoBehaviour
{
    [SerializeField]
    private Transform _listRoot;

    private List<GameObject> _roundIcons;

    public void SetRoundCount(int roundCount, GameObject iconPrefab)
    {
        // Old icons are destroyed first, so a second call replaces the row instead of adding to
        // it.
        if (_roundIcons != null)
        {
            foreach (GameObject go in _roundIcons)
            {
                Destroy(go.gameObject);
            }
            _roundIcons.Clear();
        }

        _roundIcons = new List<GameObject>();

        for (int i = 0; i < roundCount; i++)
        {
            GameObject go = Instantiate(iconPrefab);
            go.transform.SetParent(_listRoot, false);
            _roundIcons.Add(go);
        }
    }

    public void SetWin(int winCount, Color color)
    {
        if (_roundIcons != null)
        {
            for (int i = 0; i < _roundIcons.Count; i++)
            {
                InGameRoundCounterIcon icon = _roundIcons[i].GetComponent<InGameRoundCounterIcon>();
                // Icons with an index below winCount turn on. With 3 icons and winCount 2, icons 0
                // and 1 are on and icon 2 is off.
                icon.GetComponent<Animator>().SetBool("on", i < winCount);
                icon.IconOn.color = color;
            }
        }
    }
}
