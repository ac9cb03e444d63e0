/*
 * Holds one board square's grid coordinates, occupying piece, trap and targeted flag, and drives
 * the square's colour and markers. HighLight and UnHighlight change the square and, when it is
 * occupied, the piece's indicators; clicks are raised as an event that carries the cell.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class OnBoardCellClickEvent : UnityEvent<BoardCell> {}

public class BoardCell : MonoBehaviour
{
    /// <summary>
    /// Grid coordinates, assigned by Board.Init to match the cell's index in Board.BoardCells.
    /// </summary>
    public int x;
    public int y;

    [SerializeField] private Color _unselectedColor;
    [SerializeField] private Image _image;
    [SerializeField] private GameObject _commanderQueue;
    public Trap Trap {get; set;}

    private GameObject _occupyingPiece;

    public GameObject OccupyingPiece
    {
        get { return _occupyingPiece; }
        set
        {
            _occupyingPiece = value;
        }
    }

    private bool _isTargeted;
    public bool IsTargeted 
    {
        get
        {
            return _isTargeted;
        }
        set
        {
            _isTargeted = value;
        }
    }
    public OnBoardCellClickEvent OnBoardCellClick = new OnBoardCellClickEvent ();

    private void Awake()
    {
        _commanderQueue.SetActive(false);
        _image.color = _unselectedColor;
    }

    public void ShowCommanderOrder(bool show)
    {
        _commanderQueue.SetActive(show);
    }

    /// <summary>
    /// Colours the square and, if a piece is on it, shows that piece's targeted indicator in the
    /// same colour.
    /// </summary>
    public void HighLight(Color color)
    {
        if (_occupyingPiece != null)
        {
                PieceBase pb = _occupyingPiece.GetComponent<PieceBase>();
                pb.OnBeingTargeted.SetActive(true);
                pb.OnBeingTargeted.GetComponent<Image>().color = color;
        }

        _image.color = color;
    }

    /// <summary>
    /// Undoes HighLight, hides any castling marker and the commander marker, and restores the
    /// unselected colour.
    /// </summary>
    public void UnHighlight()
    {
        if (_occupyingPiece != null)
        {

            var piece = _occupyingPiece.GetComponent<PieceBase>();
            piece.OnBeingTargeted.SetActive(false);
            if (piece.OnCastlingTarget != null)
            {
                piece.OnCastlingTarget.SetActive(false);
            }
        }
        _commanderQueue.SetActive(false);
        _image.color = _unselectedColor;

           
    }

    public void OnClick()
    {
        OnBoardCellClick.Invoke(this);
    }

    /// <summary>
    /// Clears only the occupant; IsTargeted and the highlight stay as they were.
    /// </summary>
    public void EmptyCell()
    {
        _occupyingPiece = null;
    }
}
