/*
 * Builds the grid of BoardCell objects under a UI root, attaches level traps to cells, spawns each
 * side's piece set, and works out which cells a piece may move to. Init must run once before
 * anything else, because Reset, the move generators and the move coroutine all index the
 * _boardCells array it creates. The move generators share IsValideCell for bounds and ownership
 * checks. GetPossibleMoves and HighlightPossibleMove pick generators by MoveType and then drop
 * cells marked IsTargeted. Moves go through RpcMovePieceToCell, which is called directly offline
 * or by Photon RPC online; it finds the piece by LogicId, frees its old cell and hands the piece
 * its destination.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Rtr = Chezz.Constants;

public class Board : MonoBehaviour
{
    /// <summary>
    /// Looks up the PhotonView on this object the first time it is read and reuses it after that.
    /// </summary>
    public PhotonView PhotonView 
    { 
        get
        {
            if (_photonView == null)
            {
                _photonView = GetComponent<PhotonView>();
            }
            return _photonView;
        }
    }

    public bool IsInit { get { return _isInit;} }
    public int YCellCount { get {return _yCellCount;} }

    /// <summary>
    /// Finds the scene's GameParameter on first use and caches it; Init fills the same field, so
    /// either one may do the lookup.
    /// </summary>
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

    public Transform TopSpawnPoint { get {return _topSpawnPoint;}}
    public Transform BottomSpawnPoint { get {return _bottomSpawnPoint;}}
    public bool PlayFromBlackSide { get { return _playFromBlackSide;}}
    /// <summary>
    /// Indexed as [x, y], with x from 0 to _xCellCount - 1 and y from 0 to _yCellCount - 1; this is
    /// the live array, not a copy.
    /// </summary>
    public BoardCell[,] BoardCells { get { return _boardCells;}}

    [SerializeField] private Transform bg;
    [SerializeField] private RectTransform _boardCellsRoot;
    [SerializeField] private GameObject _boardCellPrefab;
    [SerializeField] private string _whiteSetPrefab;
    [SerializeField] private string _blackSetPrefab;
    [SerializeField] private Transform _topSpawnPoint;
    [SerializeField] private Transform _bottomSpawnPoint;
    [SerializeField] private int _xCellCount = 8;
    [SerializeField] private int _yCellCount = 8;

    private BoardCell[,] _boardCells;

    private bool _playFromBlackSide;
    private bool _isInit;

    private PhotonView _photonView;
    private GameParameter _parameter;

    /// <summary>
    /// Maps a piece's LogicId to the PieceBase found for it, so repeated moves of the same piece
    /// skip the scene search; Reset empties it.
    /// </summary>
    private Dictionary<string, PieceBase> _pieceCache = new Dictionary<string, PieceBase>();

    private void Awake()
    {
    }

    /// <summary>
    /// Runs only once: after _isInit is set, later calls do nothing, even if they pass the other
    /// side.
    /// </summary>
    public void Init(bool playFromBlackSide)
    {
        if (!_isInit)
        {
            if (_parameter == null)
            {
                _parameter = FindObjectOfType<GameParameter>();
            }
            // A y scale of -1 mirrors the background vertically to match the mirrored cell rows
            // used for the black side.
            bg.localScale = playFromBlackSide ? new Vector3(1f, -1f, 1f) : Vector3.one;
            _playFromBlackSide = playFromBlackSide;
            // Cells are square and sized from the board's width alone. For example, a width of 800
            // with 8 columns gives cellSize 100, boardSidePos 400 and cellSidePos 50, so column 0
            // is centred at -350 and column 7 at 350.
            var totalSize = ((RectTransform) transform).rect.width;
            var cellSize = totalSize/_xCellCount;
            var boardSidePos = totalSize/2f;
            var cellSidePos = cellSize/2f;
            _boardCells = new BoardCell[_xCellCount,_yCellCount];
            var cells = new List<BoardCell>();
            // All cells are created and given coordinates first; the second loop then parents,
            // positions and stores them.
            for (var i = 0; i < _xCellCount; i++)
            {
                for (var j = 0; j < _yCellCount; j++)
                {
                    var cellGo = Instantiate(_boardCellPrefab);
                    cellGo.name = string.Format("Cell_{0}_{1}", i, j);
                    var boardCell = cellGo.GetComponent<BoardCell>();
                    boardCell.x = i;
                    boardCell.y = j;
                    cells.Add(boardCell);
                }
            }

            foreach (var cell in cells)
            {
                cell.transform.SetParent(_boardCellsRoot, false);
                // Each cell is moved to the front of the root's child list, so cells draw behind
                // anything already under the root, and their order among themselves ends up
                // reversed.
                cell.transform.SetAsFirstSibling();
                // For the black side the rows are mirrored: with 8 rows, y = 0 sits at 7*100 - 400
                // + 50 = 350 (the top), while on the white side it sits at -350.
                if (_playFromBlackSide)
                {
                    cell.transform.localPosition = new Vector3(
                        cellSize*cell.x - boardSidePos + cellSidePos,
                        cellSize*(_yCellCount - 1 - cell.y) - boardSidePos + cellSidePos, 0);
                }
                else
                {
                    cell.transform.localPosition = new Vector3(
                        cellSize*cell.x - boardSidePos + cellSidePos,
                        cellSize*cell.y - boardSidePos + cellSidePos, 0);
                }
                _boardCells[cell.x, cell.y] = cell;
            }

            // Each trap is parented to the cell at its coordinates and centred on it; coordinates
            // outside the grid would make the index throw.
            if (_parameter.LevelData != null && _parameter.LevelData.Traps != null)
            {
                foreach (var trapData in _parameter.LevelData.Traps)
                {
                    var trap = Instantiate(trapData.Prefab);
                    trap.transform.SetParent(_boardCells[trapData.x, trapData.y].transform, false);
                    trap.transform.localPosition = Vector3.zero;
                    _boardCells[trapData.x, trapData.y].Trap = trap.GetComponent<Trap>();
                }
            }
            _isInit = true;
        }
    }

    /// <summary>
    /// Clears per-match state without rebuilding the grid, so Init must already have run, or
    /// _boardCells is null here.
    /// </summary>
    public void Reset()
    {
        _pieceCache.Clear();
        // Only active Trap objects are found and reset.
        var traps = FindObjectsOfType<Trap>();
        foreach (var trap in traps)
        {
            trap.Reset();
        }
        foreach (var boardCell in _boardCells)
        {
            boardCell.OccupyingPiece = null;
            boardCell.IsTargeted = false;
        }
    }

    /// <summary>
    /// Offline, the set prefab is loaded from Resources by the same name that is used online for
    /// PhotonNetwork.Instantiate.
    /// </summary>
    public GameObject InitBoardSide(bool isWhite)
    {
        GameObject setGo;
        if (IsOffline)
        {
            setGo = Instantiate(Resources.Load(isWhite ? _whiteSetPrefab : _blackSetPrefab), Vector3.zero,
                Quaternion.identity) as GameObject;
        }
        else
        {
            setGo = PhotonNetwork.Instantiate(isWhite ? _whiteSetPrefab : _blackSetPrefab, Vector3.zero, Quaternion.identity, 0);
        }
        
        var set = setGo.GetComponent<PieceSet>();
        // Passing false keeps the prefab's local values, so the set is placed relative to the
        // board rather than at the world origin.
        set.transform.SetParent(transform, false);
        set.IsWhite = isWhite;
        return setGo;
    }


    /// <summary>
    /// Reachable both as a Photon RPC and as a direct call; invalid coordinates or a null id are
    /// logged and ignored before any coroutine starts.
    /// </summary>
    [PunRPC]
    public void RpcMovePieceToCell(int x, int y, string pieceId, double startTime)
    {
        if (pieceId == null || x < 0 || y < 0 || x >= _xCellCount || y >= _yCellCount)
        {
            Debug.Log("ignoring move to cell " + x + ", " + y + " for piece : " + pieceId);
            return;
        }
        StartCoroutine(DoMovePieceToCell(x, y, pieceId, startTime));
    }

    /// <summary>
    /// Finds the piece, frees the cell it occupied and gives it the new cell, spread over frames if
    /// the piece has not appeared yet.
    /// </summary>
    IEnumerator DoMovePieceToCell(int x, int y, string pieceId, double startTime)
    {
        PieceBase piece = null;
        if (_pieceCache.ContainsKey(pieceId))
        {
            piece = _pieceCache[pieceId];
        }
        // Online, the piece may not have arrived yet: wait up to about 5 seconds of frame time.
        float timeout = 5;
        while (piece == null && timeout > 0)
        {
            timeout -= Time.deltaTime;
            // While the piece is missing, every PieceBase in the scene is searched by LogicId each
            // frame, and the result is written to the cache even when it is still null.
            piece = FindObjectsOfType<PieceBase>().ToList().Find(pb=>pb.LogicId == pieceId);
            _pieceCache[pieceId] = piece;
            yield return null;
        }
        if (piece != null)
        {
            // A locally owned piece that is cooling down or already moving drops this move; a
            // remotely owned piece still applies it.
            if (piece.IsCoolingDown() || piece.IsMoving)
            {
                if (piece.Owner.IsLocal()) {
                    yield break;
                }
            }
            // The old cell is emptied so it no longer counts as occupied by this piece for the
            // move generators.
            BoardCell cell = GetPiecePosition(piece);
            if (cell != null)
            {
                cell.EmptyCell();
            }
            // The last argument is true only when the piece's owner is not local.
            piece.SetDestination(_boardCells[x, y], startTime, !piece.Owner.IsLocal());
        }
        else
        {
            Debug.Log("could not find piece with id : " + pieceId);
        }
    }

    /// <summary>
    /// Scans every cell and compares OccupyingPiece with the piece's GameObject; returns null when
    /// the piece is on no cell.
    /// </summary>
    public BoardCell GetPiecePosition(PieceBase piece)
    {
        for (int i = 0; i < _xCellCount; i++)
        {
            for (int j = 0; j < _yCellCount; j++)
            {
                if (_boardCells[i, j].OccupyingPiece == piece.gameObject)
                {
                    return _boardCells[i, j];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// When includeProtection is true, cells that hold the mover's own pieces are included too.
    /// Castling is never added here, and a null origin returns an empty list.
    /// </summary>
    public List<BoardCell> GetPossibleMoves(PieceBase pieceToMove, BoardCell origin, bool includeProtection = false)
    {
        List<BoardCell> possibleMoves = new List<BoardCell>();
        if (origin != null)
        {
            switch (pieceToMove.MoveType)
            {
                case PieceType.Pawn:
                    possibleMoves.AddRange(GetPawnsMove(origin, pieceToMove, includeProtection));
                    break;
                case PieceType.Tower:
                    possibleMoves.AddRange(GetVerticalLine(origin, pieceToMove, includeProtection));
                    possibleMoves.AddRange(GetHorizontal(origin, pieceToMove, includeProtection));
                    break;
                case PieceType.Knight:
                    possibleMoves.AddRange(GetKnightCells(origin, pieceToMove, includeProtection));
                    break;
                case PieceType.Bishop:
                    possibleMoves.AddRange(GetDiagonal(origin, pieceToMove, includeProtection));
                    break;
                case PieceType.King:
                    possibleMoves.AddRange(GetAroundCell(origin, pieceToMove, includeProtection));
                    break;
                case PieceType.Queen:
                    possibleMoves.AddRange(GetDiagonal(origin, pieceToMove, includeProtection));
                    possibleMoves.AddRange(GetVerticalLine(origin, pieceToMove, includeProtection));
                    possibleMoves.AddRange(GetHorizontal(origin, pieceToMove, includeProtection));
                    break;
                default:
                    break;
            }
            // The line generators may end a ray on a targeted cell; this removes such cells along
            // with any other targeted ones.
            possibleMoves.RemoveAll(bc => {return bc.IsTargeted;});
        }

        return possibleMoves;
    }

    /// <summary>
    /// Same generators as GetPossibleMoves, but the origin comes from GetPiecePosition, ally cells
    /// are excluded, and a king also gets castling cells. Each result is highlighted as a side
    /// effect.
    /// </summary>
    public List<BoardCell> HighlightPossibleMove(PieceBase pieceToMove)
    {
        List<BoardCell> possibleMoves = new List<BoardCell>();
        List<BoardCell> castlingMoves = new List<BoardCell>();
        BoardCell origin = GetPiecePosition(pieceToMove);
        if (origin != null)
        {
            switch (pieceToMove.MoveType)
            {
                case PieceType.Pawn:
                    possibleMoves.AddRange(GetPawnsMove(origin, pieceToMove));
                    break;
                case PieceType.Tower:
                    possibleMoves.AddRange(GetVerticalLine(origin, pieceToMove));
                    possibleMoves.AddRange(GetHorizontal(origin, pieceToMove));
                    break;
                case PieceType.Knight:
                    possibleMoves.AddRange(GetKnightCells(origin, pieceToMove));
                    break;
                case PieceType.Bishop:
                    possibleMoves.AddRange(GetDiagonal(origin, pieceToMove));
                    break;
                case PieceType.King:
                    possibleMoves.AddRange(GetAroundCell(origin, pieceToMove));
                    // Holding the castling cells separately lets the loop below mark them
                    // differently from ordinary moves.
                    castlingMoves = CheckCastling(origin, pieceToMove).ToList();
                    possibleMoves.AddRange(castlingMoves);
                    break;
                case PieceType.Queen:
                    possibleMoves.AddRange(GetDiagonal(origin, pieceToMove));
                    possibleMoves.AddRange(GetVerticalLine(origin, pieceToMove));
                    possibleMoves.AddRange(GetHorizontal(origin, pieceToMove));
                    break;
                default:
                    break;
            }
            possibleMoves.RemoveAll(bc => {return bc.IsTargeted;});

            foreach (var target in possibleMoves)
            {
                if (castlingMoves.Contains(target))
                {
                    // A castling cell always holds the ally tower, so that tower's castling marker
                    // is turned on instead of the cell being coloured.
                    target.OccupyingPiece.GetComponent<PieceBase>().OnCastlingTarget.SetActive(true);
                }
                else if (pieceToMove.IsCoolingDown())
                {
                    target.HighLight(pieceToMove.CellSelectionColorOnCooldown);
                }
                else
                {
                    target.HighLight(pieceToMove.CellSelectionColor);
                }
            }
        }
        return possibleMoves;
    }

    /// <summary>
    /// Returns the cells of unmoved towers that an unmoved king can castle with, and arms each such
    /// tower to run CastlingAction on its next click.
    /// </summary>
    private IEnumerable<BoardCell> CheckCastling(BoardCell origin, PieceBase pieceToMove)
    {
        List<BoardCell> cells = new List<BoardCell>();

        if (!pieceToMove.HasMovedOnce)
        {
            // The king must be in column 4 of its home row: row 0 when Forward is positive, or the
            // last row when it is negative.
            if ((pieceToMove.Forward > 0 && origin.y == 0 && origin.x == 4) || (pieceToMove.Forward < 0 && origin.y == YCellCount - 1 && origin.x == 4))
            {
                // With includeAlly set, each horizontal ray stops at the first occupied cell, so
                // only the nearest piece on each side is checked and any piece in between prevents
                // castling on that side.
                var horizontalCells = GetHorizontal(origin, pieceToMove, true);

                foreach (var boardCell in horizontalCells)
                {
                    if (boardCell.OccupyingPiece != null)
                    {
                        var tower = boardCell.OccupyingPiece.GetComponent<PieceBase>();
                        if (tower.Type == PieceType.Tower && !tower.HasMovedOnce)
                        {
                            // The tower is armed as soon as the highlight is computed, not when
                            // the castling is chosen.
                            tower.ActionOnNextClick = CastlingAction;
                            cells.Add(boardCell);
                        }
                    }
                }
            }
        }

        return cells;
    }

    /// <summary>
    /// Moves the clicked tower and its owner's king to fixed columns: a tower in column 0 goes to 3
    /// and the king to 2, a tower in the last column goes to 5 and the king to 6. Towers in other
    /// columns do nothing.
    /// </summary>
    void CastlingAction(PieceBase selectedPiece)
    {
        if (selectedPiece.Type == PieceType.Tower)
        {
            var towerPosition = GetPiecePosition(selectedPiece);
            var king = selectedPiece.Owner.ActiveSet.King;
            if (towerPosition.x == 0)
            {
                // Offline, both moves run right away with the local logic time; online, both are
                // sent to all clients, the sender included, stamped with the network time.
                if (IsOffline)
                {
                    RpcMovePieceToCell(3, towerPosition.y, selectedPiece.LogicId, FlowController.Instance.LogicScaledTime);
                    RpcMovePieceToCell(2, towerPosition.y, king.LogicId, FlowController.Instance.LogicScaledTime);
                }
                else
                {
                    PhotonView.RPC ("RpcMovePieceToCell", PhotonTargets.All, 3, towerPosition.y, selectedPiece.LogicId, PhotonNetwork.time);
                    PhotonView.RPC ("RpcMovePieceToCell", PhotonTargets.All, 2, towerPosition.y, king.LogicId, PhotonNetwork.time);
                }
            }
            else if (towerPosition.x == _xCellCount - 1)
            {
                if (IsOffline)
                {
                    RpcMovePieceToCell(5, towerPosition.y,selectedPiece.LogicId, FlowController.Instance.LogicScaledTime);
                    RpcMovePieceToCell(6, towerPosition.y, king.LogicId, FlowController.Instance.LogicScaledTime);
                }
                else
                {
                    PhotonView.RPC ("RpcMovePieceToCell", PhotonTargets.All, 5, towerPosition.y, selectedPiece.LogicId, PhotonNetwork.time);
                    PhotonView.RPC ("RpcMovePieceToCell", PhotonTargets.All, 6, towerPosition.y, king.LogicId, PhotonNetwork.time);
                }
            }
        }
    }

    /// <summary>
    /// Checks the two forward diagonals for captures, then one step forward if empty, and two steps
    /// if the pawn has never moved and both cells are free.
    /// </summary>
    private IEnumerable<BoardCell> GetPawnsMove(BoardCell origin, PieceBase pieceToMove, bool includeProtection = false)
    {
        List<BoardCell> cells = new List<BoardCell>();
        var i = origin.x;
        // Forward sets the direction. For example, a pawn at (4,1) with Forward 1 checks (3,2) and
        // (5,2) for captures, then (4,2), then (4,3).
        var j = origin.y + pieceToMove.Forward;
        if (i >= 0 && j >= 0 && i < _xCellCount && j < _yCellCount)
        {
            int xAttackCell = origin.x - 1;
            if (xAttackCell >= 0 && xAttackCell < _xCellCount && _boardCells[xAttackCell, j].OccupyingPiece != null)
            {
                var enemy = _boardCells[xAttackCell, j].OccupyingPiece.GetComponent<PieceBase>();
                // A diagonal is offered only when it holds an opposing piece, or any piece when
                // includeProtection asks for guarded cells; an empty diagonal is never offered.
                if (enemy.Owner != pieceToMove.Owner || includeProtection)
                {
                    cells.Add(_boardCells[xAttackCell, j]);
                }
            }
            xAttackCell = origin.x + 1;
            if (xAttackCell >= 0 && xAttackCell < _xCellCount && _boardCells[xAttackCell, j].OccupyingPiece != null)
            {
                var enemy = _boardCells[xAttackCell, j].OccupyingPiece.GetComponent<PieceBase>();
                if (enemy.Owner != pieceToMove.Owner || includeProtection)
                {
                    cells.Add(_boardCells[xAttackCell, j]);
                }
            }
            if (_boardCells[i, j].OccupyingPiece == null)
            {
                cells.Add(_boardCells[i, j]);
                // The double step is tried only when the single step was free, so a blocked first
                // cell also blocks the second.
                if (!pieceToMove.HasMovedOnce)
                {
                    i = origin.x;
                    j = origin.y + pieceToMove.Forward + pieceToMove.Forward;
                    if (i >= 0 && j >= 0 && i < _xCellCount && j < _yCellCount && _boardCells[i, j].OccupyingPiece == null)
                    {
                        cells.Add(_boardCells[i, j]);
                    }
                }
            }
        }
        return cells;
    }

    /// <summary>
    /// Compares squared world distances, which keep the same order as true distances without a
    /// square root; returns null only when there are no cells.
    /// </summary>
    internal BoardCell GetClosestCell(PieceBase pieceBase)
    {
        BoardCell closest = null;
        var smallestSqrMagnitude = float.MaxValue;
        foreach (var boardCell in _boardCells)
        {
            var diff = boardCell.transform.position - pieceBase.transform.position;
            var sqrMagnitude = diff.sqrMagnitude;
            if (sqrMagnitude < smallestSqrMagnitude)
            {
                smallestSqrMagnitude = sqrMagnitude;
                closest = boardCell;
            }
        }
        return closest;
    }

    /// <summary>
    /// A cell qualifies when it is inside the grid and is empty, holds a piece with a different
    /// Owner, or includeAlly allows own pieces.
    /// </summary>
    private bool IsValideCell(int i, int j, PieceBase pieceToMove, bool includeAlly)
    {
        if (i >= 0 && j >= 0 && i < _xCellCount && j < _yCellCount)
        {
            var cell = _boardCells[i, j];
            if (cell.OccupyingPiece == null || cell.OccupyingPiece.GetComponent<PieceBase>().Owner != pieceToMove.Owner || includeAlly)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Tries the eight L-shaped offsets independently; pieces in between never block a knight.
    /// </summary>
    private IEnumerable<BoardCell> GetKnightCells(BoardCell origin, PieceBase pieceToMove, bool includeProtection = false)
    {
        List<BoardCell> cells = new List<BoardCell>();


        var i = origin.x + 2;
        var j = origin.y + 1;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }
        i = origin.x + 2;
        j = origin.y - 1;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }
        i = origin.x - 2;
        j = origin.y - 1;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }
        i = origin.x - 2;
        j = origin.y + 1;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }
        i = origin.x + 1;
        j = origin.y - 2;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }
        i = origin.x - 1;
        j = origin.y - 2;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }
        i = origin.x + 1;
        j = origin.y + 2;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }
        i = origin.x - 1;
        j = origin.y + 2;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }

        return cells;
    }


    /// <summary>
    /// Tries the eight neighbouring cells; there is no check here for whether they are attacked.
    /// </summary>
    private IEnumerable<BoardCell> GetAroundCell(BoardCell origin, PieceBase pieceToMove, bool includeProtection = false)
    {
        List<BoardCell> cells = new List<BoardCell>();

        var i = origin.x + 1;
        var j = origin.y;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }
        i = origin.x + 1;
        j = origin.y + 1;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }
        i = origin.x;
        j = origin.y + 1;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }
        i = origin.x - 1;
        j = origin.y + 1;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }
        i = origin.x - 1;
        j = origin.y - 1;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }
        i = origin.x + 1;
        j = origin.y - 1;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }
        i = origin.x - 1;
        j = origin.y;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }
        i = origin.x;
        j = origin.y - 1;
        if (IsValideCell(i, j, pieceToMove, includeProtection))
        {
            cells.Add(_boardCells[i, j]);
        }
        return cells;
    }

    /// <summary>
    /// Walks four diagonal rays. Each ray stops before a cell that fails IsValideCell, and stops
    /// after adding the first occupied or targeted cell.
    /// </summary>
    private IEnumerable<BoardCell> GetDiagonal(BoardCell origin, PieceBase pieceToMove, bool includeProtection = false)
    {
        List<BoardCell> cells = new List<BoardCell>();

        // For example, from (2,0) with an ally on (4,2), this ray adds only (3,1); with an
        // opponent on (4,2), it adds (3,1) and (4,2), then stops.
        for (int i = origin.x + 1, j = origin.y + 1; i < _xCellCount && j < _yCellCount; i++, j++)
        {
            if (!IsValideCell(i, j, pieceToMove, includeProtection))
            {
                break;
            }
            cells.Add(_boardCells[i, j]);
            if (_boardCells[i, j].OccupyingPiece != null || _boardCells[i, j].IsTargeted)
            {
                break;
            }
        }

        for (int i = origin.x - 1, j = origin.y + 1; i >= 0 && j < _yCellCount; i--, j++)
        {
            if (!IsValideCell(i, j, pieceToMove, includeProtection))
            {
                break;
            }
            cells.Add(_boardCells[i, j]);
            if (_boardCells[i, j].OccupyingPiece != null || _boardCells[i, j].IsTargeted)
            {
                break;
            }
        }

        for (int i = origin.x + 1, j = origin.y - 1; i < _xCellCount && j >= 0; i++, j--)
        {
            if (!IsValideCell(i, j, pieceToMove, includeProtection))
            {
                break;
            }
            cells.Add(_boardCells[i, j]);
            if (_boardCells[i, j].OccupyingPiece != null || _boardCells[i, j].IsTargeted)
            {
                break;
            }
        }

        for (int i = origin.x - 1, j = origin.y - 1; i >= 0 && j >= 0; i--, j--)
        {
            if (!IsValideCell(i, j, pieceToMove, includeProtection))
            {
                break;
            }
            cells.Add(_boardCells[i, j]);
            if (_boardCells[i, j].OccupyingPiece != null || _boardCells[i, j].IsTargeted)
            {
                break;
            }
        }

        return cells;
    }

    /// <summary>
    /// Same ray rules as GetDiagonal, along the row to the right and then to the left.
    /// </summary>
    private IEnumerable<BoardCell> GetHorizontal(BoardCell origin, PieceBase pieceToMove, bool includeAlly = false)
    {
        List<BoardCell> cells = new List<BoardCell>();

        for (int i = origin.x + 1, j = origin.y; i < _xCellCount; i++)
        {
            if (!IsValideCell(i, j, pieceToMove, includeAlly))
            {
                break;
            }
            cells.Add(_boardCells[i, j]);
            if (_boardCells[i, j].OccupyingPiece != null || _boardCells[i, j].IsTargeted)
            {
                break;
            }
        }

        for (int i = origin.x - 1, j = origin.y; i >= 0; i--)
        {
            if (!IsValideCell(i, j, pieceToMove, includeAlly))
            {
                break;
            }
            cells.Add(_boardCells[i, j]);
            if (_boardCells[i, j].OccupyingPiece != null || _boardCells[i, j].IsTargeted)
            {
                break;
            }
        }

        return cells;
    }

    /// <summary>
    /// Same ray rules as GetDiagonal, up the column and then down, keeping x fixed.
    /// </summary>
    private List<BoardCell> GetVerticalLine(BoardCell origin, PieceBase pieceToMove, bool includeProtection = false)
    {
        List<BoardCell> cells = new List<BoardCell>();

        for (int i = origin.x, j = (origin.y + 1); j < _yCellCount; j++)
        {
            if (!IsValideCell(i, j, pieceToMove, includeProtection))
            {
                break;
            }
            cells.Add(_boardCells[i, j]);
            if (_boardCells[i, j].OccupyingPiece != null || _boardCells[i, j].IsTargeted)
            {
                break;
            }
        }

        for (int i = origin.x, j = origin.y - 1; j >= 0; j--)
        {
            if (!IsValideCell(i, j, pieceToMove, includeProtection))
            {
                break;
            }
            cells.Add(_boardCells[i, j]);
            if (_boardCells[i, j].OccupyingPiece != null || _boardCells[i, j].IsTargeted)
            {
                break;
            }
        }

        return cells;
    }
}
