/*
 * Once, at Start, replaces the text of an attached Text, TextMesh or both with its localized
 * value, using the text as authored as the lookup key.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeText : MonoBehaviour
{
    Text _text;
    TextMesh _textMesh;

    void Awake()
    {
        _text = GetComponent<Text>();
        _textMesh = GetComponent<TextMesh>();
    }

    void Start()
    {
        Localize();
    }

    void Localize()
    {
        if (_text != null)
        {
            _text.text = _text.text.Localize();
        }

        if (_textMesh != null)
        {
            _textMesh.text = _textMesh.text.Localize();
        }
    }
}
