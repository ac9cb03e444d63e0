/*
 * Clicks the attached Button when Escape, which is Unity's key for the Android back button, is
 * released, but only while the button is active and interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class AndroidBackButton : MonoBehaviour
{
    Button _btn;

    private void Awake()
    {
        _btn = GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && _btn.IsActive() && _btn.interactable)
        {
            _btn.onClick.Invoke();
        }
    }
}
