/*
 * Shows a countdown before a round. StartCountdown sets the seconds; Update lowers the timer only
 * offline or on the master client, and other clients receive the value through Photon
 * serialization. Once the timer reaches zero, the stored callback runs and the root is hidden.
 * Tutorial levels skip the countdown and call the callback at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class Countdown : Photon.MonoBehaviour
{
    [SerializeField]
    private Text _text;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private GameObject _root;
    [SerializeField]
    private GameObject _noRegenModifier;
    private float _countdownTimer;
    private float _startTime;

    private System.Action _onCountDownEnd;

    /// <summary>
    /// Finds the GameParameter lazily; StartCountdown fills the same field.
    /// </summary>
    public bool IsOffline
    {
        get
        {
            if (_parameter == null) _parameter = FindObjectOfType<GameParameter>();
            return _parameter.IsOffline;
        }
    }

    private GameParameter _parameter;

    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // We own this player: send the others our data
            stream.Serialize(ref _countdownTimer);
        }
        else
        {
            // Network player, receive data
            stream.Serialize(ref _countdownTimer);
        }
    }

    internal void StartCountdown(int startTime, System.Action OnCountDownEnd)
    {

        if (_parameter == null)
            _parameter = FindObjectOfType<GameParameter>();

        if(_parameter.LevelData.Modifier == LevelModifier.Tutorial)
        {
            OnCountDownEnd();
        }
        else
        {
            gameObject.SetActive(true);
            _noRegenModifier.SetActive(_parameter.LevelData.noRegenWhiteBetweenRound);
            _countdownTimer = startTime;
            _startTime = startTime;
            _onCountDownEnd = OnCountDownEnd;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_countdownTimer > 0f)
        {
            if (!_root.activeSelf)
                _root.SetActive(true);

            if (IsOffline || PhotonNetwork.isMasterClient)
                _countdownTimer -= Time.deltaTime;
            // Example: with startTime 3 and 1.2 seconds elapsed, 1.8 remains, so the text shows
            // "2" and the fill is (3 - 1.8) / 3 = 0.4.
            _text.text = Mathf.Ceil(_countdownTimer).ToString();
            _image.fillAmount = (_startTime - _countdownTimer) / _startTime;
        }
        else
        {
            // Checking the root's state makes the callback fire once per countdown, because the
            // root is hidden right after it.
            if (_root.activeSelf)
            {
                if (_onCountDownEnd != null)
                    _onCountDownEnd();
                _root.SetActive(false);
            }
        }
    }
}
