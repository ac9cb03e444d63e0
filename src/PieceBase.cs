/*
 * Drives one chess piece on a real-time board. A spawned piece gets an owner and a skin, and its
 * Start coroutine waits for a Board and for SetOwner before placing it at a spawn point. Clicks
 * and drags select the piece, which asks the Board for reachable cells and listens to their click
 * events. A chosen cell goes to the owner's CmdMovePieceToCell. SetDestination reparents the piece
 * under the target cell, and Update lerps its local position to zero, intercepting enemy pieces on
 * cells it passes. On arrival OnReachDestination handles capture, traps, cooldown and pawn
 * promotion, while Photon serialization mirrors identity and stats to other clients.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PieceBase : Photon.MonoBehaviour
{
    /// <summary>
    /// Raised by OnClick and OnDrag with this piece; listeners decide what selecting it means.
    /// </summary>
    public OnSelectPieceEvent OnSelectPiece = new OnSelectPieceEvent();

    [SerializeField]
    private Image _commanderSkill;

    [SerializeField]
    private Image _icon;

    [SerializeField]
    private Image _timer;

    [SerializeField]
    private Image _crown;

    [SerializeField]
    private Text _cooldownTimerText;

    [SerializeField]
    private PieceType _type;

    [SerializeField]
    private Image _shadow;

    [SerializeField]
    private GameObject _onBeingTargeted;

    [SerializeField]
    private GameObject _onCastlingTarget;

    /// <summary>
    /// Returned by GetStartegicValue for every case except a King under the Destruction objective,
    /// which is valued at 3.
    /// </summary>
    [SerializeField]
    private float _startegicValue;

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private GameObject _onDeathParticle;

    /// <summary>
    /// Images tinted with the skin's MainColor in SetSkin, separate from the icon, which takes
    /// ArmyColor.
    /// </summary>
    [SerializeField]
    private List<Image> _skinColoredImage;

    [SerializeField]
    private PieceSounds _sounds;

    [SerializeField]
    private Transform _tempFXRoot;

    private bool _isWhite;

    /// <summary>
    /// Identifier matched by PieceSet.GetPieceWithId; it is synced through OnPhotonSerializeView so
    /// every client's copy answers the same lookup.
    /// </summary>
    private string _logicId;

    private bool _isPromoted;

    private bool isSelected;

    private Board _board;

    private Player _owner;

    /// <summary>
    /// Set true only by SetOwner (or by serialization on remote copies); Start waits on it before
    /// resolving the skin and choosing a spawn point.
    /// </summary>
    private bool _isInit = false;

    private bool _hasMovedOnce;

    /// <summary>
    /// True from SetDestination until StopMovement; while set, Update interpolates the local
    /// position and OnClick will not unselect.
    /// </summary>
    private bool _isMoving;

    /// <summary>
    /// Local position relative to the destination cell when the move began; the lerp runs from here
    /// to Vector3.zero.
    /// </summary>
    private Vector3 _moveStart;

    /// <summary>
    /// Start time in the same clock Update reads: FlowController.LogicScaledTime offline,
    /// PhotonNetwork.time online.
    /// </summary>
    private double _startTime;

    private float _moveTotalTime;

    private BoardCell _destinationCell;

    /// <summary>
    /// Cell the piece was parented to when the move began; Update skips it so a piece never
    /// intercepts at its own origin.
    /// </summary>
    private GameObject _startingCell;

    /// <summary>
    /// Seconds of cooldown after each landing; replaced by SetStats and by serialization.
    /// </summary>
    private float _cooldown = 2.0f;

    /// <summary>
    /// Counts down in Update; any value above zero means IsCoolingDown is true.
    /// </summary>
    private float _cooldownTimer;

    private List<BoardCell> _possibleMoves;

    private GameParameter _parameter;

    /// <summary>
    /// Local-space units per second; move duration is distance divided by this value.
    /// </summary>
    private float _speed = 300.0f;

    /// <summary>
    /// Drag preview created by OnDrag; the null check there keeps it to one at a time, and DoDie
    /// destroys it.
    /// </summary>
    private GameObject _ghost;

    private bool isQuitting = false;
    /// <summary>
    /// One-shot callback: OnClick runs it in place of selection and then clears it, and UnSelect
    /// also clears it.
    /// </summary>
    private System.Action<PieceBase> _actionOnNextClick;

    /// <summary>
    /// Commander order: OnCellClick enqueues only when it is empty, so it holds at most one cell,
    /// which Update replays when the cooldown ends.
    /// </summary>
    private Queue<BoardCell> _moveQueue = new Queue<BoardCell>();

    private Color _cellSelectionColor;

    private Color _cellSelectionColorOnCooldown;

    private Skin _skin;

    private string _skinId;

    /// <summary>
    /// Type captured in Awake before any promotion; Reset and serialization restore _type from it.
    /// </summary>
    private PieceType _originalType;

    public Transform TempFXRoot
    {
        get
        {
            return _tempFXRoot;
        }
    }

    public GameObject OnBeingTargeted
    {
        get
        {
            return _onBeingTargeted;
        }
    }

    /// <summary>
    /// Looked up with GetComponent on every access; nothing is cached.
    /// </summary>
    public PhotonView PhotonView
    {
        get
        {
            return GetComponent<PhotonView>();
        }
    }

    public Image Crown
    {
        get { return _crown; }
    }

    public string LogicId
    {
        get
        {
            return _logicId;
        }

        set
        {
            _logicId = value;
        }
    }

    /// <summary>
    /// Lazily finds the scene's GameParameter; IsOffline and GetStartegicValue share the same
    /// cached field.
    /// </summary>
    public GameParameter Parameter
    {
        get
        {
            if (_parameter == null)
            {
                _parameter = FindObjectOfType<GameParameter>();
            }

            return _parameter;
        }
    }

    public bool IsOffline
    {
        get
        {
            if (_parameter == null)
            {
                _parameter = FindObjectOfType<GameParameter>();
            }

            return _parameter.IsOffline;
        }
    }

    internal float GetStartegicValue()
    {
        if (_parameter == null)
        {
            _parameter = FindObjectOfType<GameParameter>();
        }

        if (Type == PieceType.King && _parameter.LevelData.objective == GameObjective.Destruction)
            return 3.0f;
        else
            return _startegicValue;
    }

    public PieceType Type
    {
        get
        {
            return _type;
        }
    }

    /// <summary>
    /// Movement pattern, which can differ from _type: a King with the Horseman skill moves as a
    /// Knight, and with Mad as a random type. Update reads it to let knights jump past enemies.
    /// </summary>
    PieceType _moveType;

    public PieceType MoveType
    {
        get { return _moveType; }
    }

    /// <summary>
    /// When no owner has been assigned on this instance, falls back to the first Player in the
    /// scene that is not local.
    /// </summary>
    public Player Owner
    {
        get
        {
            if (_owner == null)
            {
                _owner = FindObjectsOfType<Player>().ToList().Find(p => !p.IsLocal());
            }

            return _owner;
        }
    }

    public bool IsMoving
    {
        get
        {
            return _isMoving;
        }
    }

    public bool HasMovedOnce
    {
        get
        {
            return _hasMovedOnce;
        }

        set
        {
            _hasMovedOnce = value;
        }
    }

    public Color CellSelectionColor
    {
        get
        {
            return _cellSelectionColor;
        }

        set
        {
            _cellSelectionColor = value;
        }
    }

    public Color CellSelectionColorOnCooldown
    {
        get
        {
            return _cellSelectionColorOnCooldown;
        }
    }

    /// <summary>
    /// Direction of travel along y: +1 for white, -1 for black. OnReachDestination uses the sign to
    /// pick the promotion row.
    /// </summary>
    public int Forward
    {
        get
        {
            return IsWhite ? 1 : -1;
        }
    }

    public Image Icon
    {
        get
        {
            return _icon;
        }
    }

    public List<BoardCell> PossibleMoves
    {
        get
        {
            return _possibleMoves;
        }
    }

    public Image Timer
    {
        get
        {
            return _timer;
        }
    }

    public float CooldownTimer
    {
        get
        {
            return _cooldownTimer;
        }
    }

    public float Cooldown
    {
        get
        {
            return _cooldown;
        }
    }

    public float Speed
    {
        get
        {
            return _speed;
        }
    }

    public System.Action<PieceBase> ActionOnNextClick
    {
        get
        {
            return _actionOnNextClick;
        }

        set
        {
            _actionOnNextClick = value;
        }
    }

    public GameObject OnCastlingTarget
    {
        get { return _onCastlingTarget; }
    }

    public bool IsWhite
    {
        get { return _isWhite; }
    }

    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
    }

    /// <summary>
    /// Writer and reader serialize the same fields in the same order, which the stream relies on.
    /// The enum travels as an int through tmpMoveType and is cast back afterwards.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        int tmpMoveType = (int)_moveType;
        if (stream.isWriting)
        {
            stream.Serialize(ref _logicId);
            stream.Serialize(ref _cooldown);
            stream.Serialize(ref _speed);
            stream.Serialize(ref _isPromoted);
            stream.Serialize(ref _isWhite);
            stream.Serialize(ref _isInit);
            stream.Serialize(ref _skinId);
            stream.Serialize(ref tmpMoveType);
        }
        else
        {
            stream.Serialize(ref _logicId);
            stream.Serialize(ref _cooldown);
            stream.Serialize(ref _speed);
            stream.Serialize(ref _isPromoted);
            stream.Serialize(ref _isWhite);
            stream.Serialize(ref _isInit);
            stream.Serialize(ref _skinId);
            stream.Serialize(ref tmpMoveType);
        }
        _moveType = (PieceType)tmpMoveType;
        // When the synced flag says the piece is not promoted but its type still differs from the
        // original, the type and icon revert to the original.
        if (!_isPromoted && _type != _originalType)
        {
            _type = _originalType;
            _icon.sprite = _skin.GetSprite(_type);
        }
    }

    public void SetStats(float speed, float cooldown)
    {
        _speed = speed;
        _cooldown = cooldown;
    }

    /// <summary>
    /// Resolves a Skin object from the synced _skinId when only the id is known, e.g. on a copy
    /// that received it through serialization.
    /// </summary>
    private void CheckSkin()
    {
        if (!string.IsNullOrEmpty(_skinId) && _skin == null)
        {
            SetSkin(GameDataManager.Instance.GetSkin(_skinId));
        }
    }

    /// <summary>
    /// Besides the sprite and colours, this stores _skinId so the skin can be serialized. The
    /// cooldown selection colour is MainColor at alpha 0.3.
    /// </summary>
    public void SetSkin(Skin skin)
    {
        _skin = skin;
        _skinId = skin.Id;
        _icon.sprite = skin.GetSprite(_type);
        _icon.color = skin.ArmyColor;
        _cellSelectionColor = skin.MainColor;
        _cellSelectionColorOnCooldown = new Color(skin.MainColor.r, skin.MainColor.g, skin.MainColor.b, .3f);
        foreach (var img in _skinColoredImage)
        {
            img.color = skin.MainColor;
        }
    }

    /// <summary>
    /// Marks the piece initialised, which releases Start. _moveType defaults to _type and is
    /// overridden only for a King whose owner holds Horseman or Mad.
    /// </summary>
    public void SetOwner(Player player)
    {
        _owner = player;
        _isWhite = player.IsWhite;
        _isInit = true;
        _moveType = _type;
        if (_type == PieceType.King && _owner.CurrentItem != null)
        {
            if (_owner.CurrentItem.Skill == Skill.Horseman)
            {
                _moveType = PieceType.Knight;
            }
            else if (_owner.CurrentItem.Skill == Skill.Mad)
            {
                _moveType = GetRandomPieceType();
            }
        }
    }

    /// <summary>
    /// Random.Range with ints excludes its maximum, so every PieceType value, King included, can
    /// come out. Pawn is returned only if the enum has no values.
    /// </summary>
    private PieceType GetRandomPieceType()
    {
        var allValues = System.Enum.GetValues(typeof(PieceType));
        if (allValues.Length > 0)
        {
            return (PieceType)allValues.GetValue(Random.Range(0, allValues.Length));
        }
        else
        {
            return PieceType.Pawn;
        }
    }

    /// <summary>
    /// Removes the CanvasGroup that DeActivatePiece adds, so the piece receives raycasts again.
    /// modifyColor requires a skin to be set.
    /// </summary>
    public void ActivatePiece(bool modifyColor = false)
    {
        var canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup != null)
        {
            Destroy(canvasGroup);
        }

        if (modifyColor)
        {
            Icon.color = _skin.ArmyColor;
        }
    }

    /// <summary>
    /// A CanvasGroup with blocksRaycasts off lets clicks pass through the piece. modifyColor dims
    /// the icon to alpha 0.75.
    /// </summary>
    public void DeActivatePiece(bool modifyColor = false)
    {
        var canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = false;
            canvasGroup.ignoreParentGroups = false;
        }

        if (modifyColor)
        {
            Icon.color = new Color(_skin.ArmyColor.r, _skin.ArmyColor.g, _skin.ArmyColor.b, .75f);
        }
    }

    private void Awake()
    {
        _originalType = _type;
        _isInit = false;
    }

    /// <summary>
    /// Runs as a coroutine: it hides the UI overlays, then polls once per frame until a Board
    /// exists and SetOwner has run.
    /// </summary>
    private IEnumerator Start()
    {
        _timer.transform.parent.gameObject.SetActive(false);
        _commanderSkill.gameObject.SetActive(false);
        _isPromoted = false;

        OnBeingTargeted.SetActive(false);
        if (OnCastlingTarget != null)
        {
            OnCastlingTarget.SetActive(false);
        }
        _board = FindObjectOfType<Board>();
        while (_board == null)
        {
            _board = FindObjectOfType<Board>();
            yield return null;
        }

        while (!_isInit)
        {
            yield return null;
        }
        CheckSkin();

        // Outside the tutorial, a piece spawns at the bottom when its colour matches the viewed
        // side. Example: with PlayFromBlackSide true, a black piece goes to BottomSpawnPoint and a
        // white one to TopSpawnPoint.
        if (Parameter.LevelData.Modifier != LevelModifier.Tutorial)
        {
            if ((_board.PlayFromBlackSide && !_isWhite) || (!_board.PlayFromBlackSide && _isWhite))
            {
                transform.position = _board.BottomSpawnPoint.position;
            }
            else
            {
                transform.position = _board.TopSpawnPoint.position;
            }
        }
    }

    /// <summary>
    /// Skipped once OnApplicationQuit has run, so no particle object is created while the
    /// application shuts down.
    /// </summary>
    void PlayDeath()
    {
        if (!isQuitting)
        {
            var death = Instantiate(_onDeathParticle);
            death.transform.SetParent(transform.parent);
            death.transform.position = transform.position;
        }
    }

    void OnApplicationQuit()
    {
        isQuitting = true;
    }

    [PunRPC]
    public void Die()
    {
        StartCoroutine(DoDie());
    }

    /// <summary>
    /// Hides the icon and clears highlights and the destination's targeted flag at once, then waits
    /// 0.5 s for the death effects before destroying the piece. Offline it is destroyed locally;
    /// online only the client whose view is mine calls PhotonNetwork.Destroy.
    /// </summary>
    IEnumerator DoDie()
    {
        if (_sounds)
        {
            _sounds.Die();
        }
        if (_ghost != null)
        {
            Destroy(_ghost);
        }
        PlayDeath();
        _icon.gameObject.SetActive(false);
        if (_possibleMoves != null)
        {
            foreach (BoardCell cell in _possibleMoves)
            {
                cell.UnHighlight();
            }
        }
        if (_destinationCell != null)
        {
            _destinationCell.IsTargeted = false;
        }
        yield return new WaitForSeconds(0.5f);
        if (IsOffline)
        {
            Destroy(gameObject);
        }
        else if (photonView.isMine)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Passes null as the second argument, where a capture in OnReachDestination passes the
    /// capturing piece.
    /// </summary>
    public void DestroyPiece()
    {
        Owner.RemovePiece(this, null);
    }

    /// <summary>
    /// A pending one-shot action takes priority over selection. A selected piece unselects on a
    /// second click only when it is not moving.
    /// </summary>
    public void OnClick()
    {
        if (_actionOnNextClick != null)
        {
            _actionOnNextClick.Invoke(this);
            _actionOnNextClick = null;
        }
        else
        {
            if (!isSelected)
            {
                OnSelectPiece.Invoke(this);
            }
            else
            {
                if (!_isMoving)
                {
                    UnSelect(false);
                }
            }
        }
    }

    /// <summary>
    /// Evaluates moves at once so highlights appear on the same frame; Update keeps re-evaluating
    /// them while the piece stays selected.
    /// </summary>
    public void Select()
    {
        isSelected = true;
        if (_sounds != null && !FlowController.Instance.GamePaused)
        {
            _sounds.Select();
        }

        if (_shadow != null)
        {
            _shadow.gameObject.SetActive(true);
        }
        if (_animator != null)
        {
            _animator.SetBool("IsSelected", true);
        }
        EvaluatePossibleMove();
    }

    /// <summary>
    /// Only a locally owned piece acts. Clicking its own cell unselects it. Otherwise, a ready
    /// piece sends the move command. A cooling piece whose commander skill allows it queues the
    /// cell, marked by the badge colour and cell indicator. Any other case plays the cooldown
    /// sound.
    /// </summary>
    public void OnCellClick(BoardCell cell)
    {
        if (Owner.IsLocal())
        {
            BoardCell myCell = this.GetComponentInParent<BoardCell>();
            if (myCell.x == cell.x && myCell.y == cell.y)
            {
                UnSelect(true);
            }
            else
            {
                if (!IsCoolingDown())
                {
                    Owner.CmdMovePieceToCell(cell.x, cell.y, this);
                    UnSelect(true);
                }
                else
                {
                    if (SkillController.Instance.EvaluateCommanderSkill(this))
                    {
                        if (_moveQueue.Count == 0)
                        {
                            _commanderSkill.color = FlowController.Instance.CommanderOrderGivenColor;
                            cell.ShowCommanderOrder(true);
                            _moveQueue.Enqueue(cell);
                        }
                    }
                    else
                    {
                        _sounds.PlayOnSelectButCooldown();
                    }
                }
            }
        }
    }

    /// <summary>
    /// keepShadow (or an active move) skips StopMovement so the shadow and animation stay on.
    /// Listeners are removed from every highlighted cell and the list is emptied, so the next
    /// evaluation rebuilds it from scratch.
    /// </summary>
    public void UnSelect(bool keepShadow = false)
    {
        _actionOnNextClick = null;
        isSelected = false;
        if (!_isMoving && !keepShadow)
        {
            StopMovement();
        }

        if (_possibleMoves != null)
        {
            foreach (BoardCell cell in _possibleMoves)
            {
                cell.OnBoardCellClick.RemoveListener(OnCellClick);
                cell.UnHighlight();
            }
            _possibleMoves.Clear();
        }
    }

    void StartMovement()
    {
        if (_shadow != null)
        {
            _shadow.gameObject.SetActive(true);
        }
        if (_animator != null)
        {
            _animator.SetBool("IsSelected", true);
        }
    }

    /// <summary>
    /// Re-registers the piece as occupant of its current parent cell before clearing the moving,
    /// selection and destination state.
    /// </summary>
    void StopMovement()
    {
        if (transform.parent != null)
        {
            this.GetComponentInParent<BoardCell>().OccupyingPiece = this.gameObject;
        }

        _isMoving = false;
        isSelected = false;
        if (_destinationCell != null)
        {
            _destinationCell.IsTargeted = false;
        }
        _destinationCell = null;
        if (_shadow != null)
        {
            _shadow.gameObject.SetActive(false);
        }
        if (_animator != null)
        {
            _animator.SetBool("IsSelected", false);
        }
    }

    [PunRPC]
    public void CancelCooldown()
    {
        // Zeroing the timer lets the next Update hide the timer panel and replay any queued
        // commander order.
        _cooldownTimer = 0.0f;
    }

    [PunRPC]
    public void CmdStartCooldown()
    {
        // Started on landing in OnReachDestination; Update counts it down.
        _cooldownTimer = _cooldown;
    }

    public bool IsCoolingDown()
    {
        return _cooldownTimer > 0.0f;
    }

    /// <summary>
    /// Asks the Board for reachable cells on every call, but rewires listeners only when the set
    /// changed, meaning a different count or a new cell. Cells that dropped out are unhooked and
    /// unhighlighted.
    /// </summary>
    public void EvaluatePossibleMove()
    {
        List<BoardCell> newPossibleMoves = _board.HighlightPossibleMove(this);
        if (_possibleMoves == null
            || !newPossibleMoves.All(pm => _possibleMoves.Contains(pm))
            || newPossibleMoves.Count != _possibleMoves.Count)
        {
            if (_possibleMoves != null)
            {
                foreach (BoardCell cell in _possibleMoves)
                {
                    if (!newPossibleMoves.Contains(cell))
                    {
                        cell.OnBoardCellClick.RemoveListener(OnCellClick);
                        cell.UnHighlight();
                    }
                }
            }
            _possibleMoves = newPossibleMoves;
            foreach (BoardCell cell in _possibleMoves)
            {
                // Removing before adding keeps each cell from holding OnCellClick twice.
                cell.OnBoardCellClick.RemoveListener(OnCellClick);
                cell.OnBoardCellClick.AddListener(OnCellClick);
            }
        }
    }

    void Update()
    {
        if (isSelected)
        {
            EvaluatePossibleMove();
        }

        if (_cooldownTimer > 0.0f)
        {
            // Scaled by LogicTimeScale, so a slowed or stopped logic clock slows or freezes
            // cooldowns.
            _cooldownTimer -= Time.deltaTime * FlowController.Instance.LogicTimeScale;
        }

        if (_cooldownTimer > 0.0f)
        {
            // Runs once at the start of each cooldown, when the panel is still hidden. It shows
            // the panel and shows or hides the commander badge, filled to the current item's
            // value, depending on whether the owner holds the Commander skill.
            if (_timer.transform.parent.gameObject.activeSelf == false)
            {
                if (Owner != null && Owner.CurrentItem != null && Owner.CurrentItem.Skill == Skill.Commander)
                {
                    if (!_commanderSkill.gameObject.activeSelf)
                    {
                        _commanderSkill.color = FlowController.Instance.CommanderNormalColor;
                        _commanderSkill.fillAmount = SkillController.Instance.CurrentItem.Value;
                        _commanderSkill.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (_commanderSkill.gameObject.activeSelf)
                    {
                        _commanderSkill.gameObject.SetActive(false);
                    }
                }
                _timer.transform.parent.gameObject.SetActive(true);
            }
            _cooldownTimerText.text = _cooldownTimer.ToString("0.0");
            // Fill grows from 0 to 1 as the cooldown elapses. Example: cooldown 2 with 0.5 s left
            // gives fill 0.75 and text "0.5".
            _timer.fillAmount = (_cooldown - _cooldownTimer) / _cooldown;
        }
        else
        {
            // The fill check makes this run once per expiry. A queued commander cell goes back
            // through OnCellClick, which now sees no cooldown and sends the move.
            if (_timer.fillAmount > 0.0f)
            {
                _timer.fillAmount = 0.0f;
                _timer.transform.parent.gameObject.SetActive(false);
                if (_moveQueue.Count > 0)
                {
                    _commanderSkill.color = FlowController.Instance.CommanderNormalColor;
                    var cell = _moveQueue.Dequeue();
                    cell.ShowCommanderOrder(false);
                    OnCellClick(cell);
                }
            }
        }

        if (_isMoving && this.transform.localPosition != Vector3.zero)
        {
            double curTime = IsOffline ? FlowController.Instance.LogicScaledTime : PhotonNetwork.time;
            double diffTime = curTime - _startTime;
            // Progress is elapsed time over total time. Example: distance 600 at speed 300 gives 2
            // s, so 0.5 s after the start the piece sits a quarter of the way.
            double progress = diffTime / _moveTotalTime;
            this.transform.localPosition = Vector3.Lerp(_moveStart, Vector3.zero, (float)progress);

            BoardCell closestCell = _board.GetClosestCell(this);
            if (closestCell.gameObject != _startingCell && closestCell != _destinationCell && !FlowController.Instance.GamePaused)
            {
                // A non-knight passing a cell held by an enemy is redirected there, using the
                // current time as the new start, so the capture happens at that cell. The return
                // skips the arrival check for this frame.
                if (closestCell.OccupyingPiece != null && MoveType != PieceType.Knight && closestCell.OccupyingPiece.GetComponent<PieceBase>().IsWhite != IsWhite)
                {
                    EffectController.Instance.Intercept(closestCell.transform.position);
                    _destinationCell.IsTargeted = false;
                    SetDestination(closestCell, curTime, forceNewDestination: true);
                    return;
                }
                else if (closestCell.Trap != null)
                {
                    closestCell.Trap.OnPieceHover(this);
                }
            }
            // Snaps exactly to the cell centre before arrival logic so the final lerp step leaves
            // no residual offset.
            if (progress >= 1.0f || this.transform.localPosition == Vector3.zero)
            {
                this.transform.localPosition = Vector3.zero;
                OnReachDestination();
            }
        }
    }

    /// <summary>
    /// Restores the piece to its starting state: temporary effects are destroyed, type and move
    /// type are re-derived as in SetOwner, and the icon, flags and cooldown are reset. It reads
    /// _owner directly, not the Owner fallback.
    /// </summary>
    internal void Reset()
    {
        if (isSelected)
        {
            UnSelect();
        }

        foreach (Transform tr in _tempFXRoot)
        {
            Destroy(tr.gameObject);
        }

        _type = _originalType;
        _moveType = _originalType;
        if (_type == PieceType.King && _owner.CurrentItem != null)
        {
            if (_owner.CurrentItem.Skill == Skill.Horseman)
            {
                _moveType = PieceType.Knight;
            }
            else if (_owner.CurrentItem.Skill == Skill.Mad)
            {
                _moveType = GetRandomPieceType();
            }
        }
        _icon.sprite = _skin.GetSprite(_type);
        _icon.color = _skin.ArmyColor;
        _hasMovedOnce = false;
        _isPromoted = false;
        _cooldownTimer = 0.0f;
        StopMovement();
    }

    void PlayTakingPiece()
    {
        if (_animator != null)
        {
            _animator.SetTrigger("TakePiece");
        }
    }

    void OnReachDestination()
    {
        if (_destinationCell != null)
        {
            BoardCell destination = _destinationCell;
            // A capture happens only when the occupant belongs to another owner. Online, removal
            // runs only on the client whose view of the enemy piece is mine, so it is not repeated
            // by each client.
            if (destination.OccupyingPiece != null)
            {
                if (destination.OccupyingPiece.GetComponent<PieceBase>().Owner != _owner)
                {
                    Debug.Log(this.name + " take " + destination.OccupyingPiece);
                    PlayTakingPiece();
                    var enemyPiece = destination.OccupyingPiece.GetComponent<PieceBase>();
                    if (IsOffline || (enemyPiece.PhotonView.isMine && enemyPiece.Owner != null))
                    {
                        enemyPiece.Owner.RemovePiece(enemyPiece, this);
                    }
                }
                else
                {
                    Debug.LogWarning("landing on our own piece !");
                }
            }

            if (_sounds != null && !FlowController.Instance.GamePaused)
            {
                _sounds.StopMoving(Owner.IsLocal());
            }

            if (destination.Trap != null)
            {
                destination.Trap.OnPieceLand(this);
            }

            // No cooldown starts while the game is paused, matching SetDestination, which also
            // skips flags then.
            if (!FlowController.Instance.GamePaused)
            {
                CmdStartCooldown();
            }

            // A white pawn promotes on the last row (y == YCellCount - 1) and a black pawn on row
            // 0. Online, promotion is sent by RPC to all clients.
            if (Type == PieceType.Pawn)
            {
                if (Forward > 0 && destination.y == _board.YCellCount - 1)
                {
                    if (IsOffline)
                    {
                        PromotePiece();
                    }
                    else
                    {
                        photonView.RPC("PromotePiece", PhotonTargets.All);
                    }
                }
                else if (Forward < 0 && destination.y == 0)
                {
                    if (IsOffline)
                    {
                        PromotePiece();
                    }
                    else
                    {
                        photonView.RPC("PromotePiece", PhotonTargets.All);
                    }
                }
            }
            else if (Type == PieceType.King && Owner.CurrentItem != null && Owner.CurrentItem.Skill == Skill.Mad)
            {
                // A Mad king rolls a new movement type after each landing.
                _moveType = GetRandomPieceType();
            }
        }
        StopMovement();
    }

    [PunRPC]
    void PromotePiece()
    {
        _type = PieceType.Queen;
        _moveType = _type;
        _icon.sprite = _skin.GetSprite(_type);
        _icon.color = _skin.ArmyColor;
        if (Owner.IsLocal())
        {
            SetStats(GameDataManager.Instance.GetPieceSpeed(_type), GameDataManager.Instance.GetPieceCooldown(_type));
        }
        _isPromoted = true;
    }

    /// <summary>
    /// Ignored while already moving unless forced, as interception does. Reparenting keeps the
    /// world position, so the local position becomes the offset to cover. Example: offset (300,
    /// 400, 0) gives distance 500, which at speed 300 takes about 1.67 s.
    /// </summary>
    public void SetDestination(BoardCell boardCell, double startTime, bool forceNewDestination = false)
    {
        if (_isMoving == false || forceNewDestination)
        {
            if (transform.parent != null)
            {
                _startingCell = transform.parent.gameObject;
            }
            if (_sounds != null && !FlowController.Instance.GamePaused)
            {
                _sounds.StartMoving(Owner.IsLocal());
            }
            if (OnCastlingTarget != null)
            {
                OnCastlingTarget.SetActive(false);
            }

            OnBeingTargeted.SetActive(false);
            if (_destinationCell != null)
            {
                _destinationCell.IsTargeted = false;
            }
            _destinationCell = boardCell;
            // While paused, the piece is repositioned without marking it as moved or the cell as
            // targeted, and it travels at ReplacementSpeed.
            if (!FlowController.Instance.GamePaused)
            {
                _hasMovedOnce = true;
                _destinationCell.IsTargeted = true;
            }
            _isMoving = true;
            transform.SetParent(_destinationCell.transform, true);
            transform.localScale = Vector3.one;

            float distance = Vector3.Distance(transform.localPosition, Vector3.zero);
            // A zero distance finishes immediately through StopMovement, with no arrival logic.
            if (Mathf.Approximately(distance, 0.0f))
            {
                StopMovement();
            }
            else
            {
                StartMovement();
                _startTime = startTime;
                _moveStart = transform.localPosition;
                float targetSpeed = _speed;
                if (FlowController.Instance.GamePaused)
                {
                    targetSpeed = FlowController.Instance.ReplacementSpeed;
                }
                _moveTotalTime = distance / targetSpeed;
            }
        }
    }

    /// <summary>
    /// Starts a drag once per ghost, and only when the piece is ready or the commander skill allows
    /// it. The ghost goes under the cell's parent as last sibling so it draws above the cells.
    /// </summary>
    public void OnDrag(object data)
    {
        if (_ghost == null)
        {
            if (!IsCoolingDown() || SkillController.Instance.EvaluateCommanderSkill(this))
            {
                OnSelectPiece.Invoke(this);

                _ghost = Instantiate(FlowController.Instance.GhostPrefabRed);

                var ghostDrag = _ghost.GetComponent<GhostDrag>();
                ghostDrag.Original = this;
                ghostDrag.SetSkin(_skin);
                if (Type == PieceType.King)
                {
                    ghostDrag.SetKingCrown(_crown.sprite);
                }
                _ghost.transform.SetParent(transform.parent.parent, false);
                _ghost.transform.SetAsLastSibling();
                _ghost.transform.position = transform.position;
            }
        }
    }
}
