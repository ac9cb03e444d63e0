/*
 * Holds one side's prefab names, icons and colour and creates pieces for that side: from Resources
 * offline, or through PhotonNetwork.Instantiate online. InstantiatePiece assigns the logic id,
 * owner and skin right after spawning; SetOwner is what releases the piece's Start coroutine.
 * Piece lookups scan every PieceBase in the scene. King caches its first match, while AllPieces
 * caches a colour-filtered list until Reset clears it or RefreshPieceList rebuilds it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class PieceSet : Photon.MonoBehaviour
{
    [SerializeField]
    private Sprite _queenIcon;

    [SerializeField]
    private Sprite _knightIcon;

    [SerializeField]
    private Sprite _pawnIcon;

    /// <summary>
    /// Synced through OnPhotonSerializeView. It filters AllPieces and forms the king's logic id.
    /// </summary>
    public bool IsWhite;

    [SerializeField]
    private string _queenPrefab;

    [SerializeField]
    private string _kingPrefab;

    [SerializeField]
    private string _towerPrefab;

    [SerializeField]
    private string _bishopPrefab;

    [SerializeField]
    private string _knightPrefab;

    [SerializeField]
    private string _pawnPrefab;

    [SerializeField]
    private Color _cellSelectionColor;

    private GameParameter _parameter;

    private PieceBase _king;

    private List<PieceBase> _allPieces;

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

    /// <summary>
    /// The id is "King0" plus the colour, e.g. "King0white". When nothing matches, the field stays
    /// null and the next access searches again.
    /// </summary>
    public PieceBase King
    {
        get
        {
            if (_king == null)
            {
                _king = GetPieceWithId("King0" + (IsWhite ? "white" : "black"));
            }

            return _king;
        }
    }

    public List<PieceBase> AllPieces
    {
        get
        {
            if (_allPieces == null)
            {
                // Filters on each piece's IsWhite, which SetOwner copies from its player. Pieces
                // created after caching are missing until the list is refreshed or reset.
                _allPieces = FindObjectsOfType<PieceBase>().ToList().FindAll(p => p.IsWhite == IsWhite);
            }

            return _allPieces;
        }
    }

    public Sprite KnightIcon
    {
        get { return _knightIcon; }
    }

    public Sprite QueenIcon
    {
        get { return _queenIcon; }
    }

    public Sprite PawnIcon
    {
        get { return _pawnIcon; }
    }

    /// <summary>
    /// Both branches serialize IsWhite: the owner writes it and receivers overwrite their copy.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.Serialize(ref IsWhite);
        }
        else
        {
            stream.Serialize(ref IsWhite);
        }
    }

    public void RefreshPieceList()
    {
        _allPieces = FindObjectsOfType<PieceBase>().ToList().FindAll(p => p.IsWhite == IsWhite);
    }

    public PieceBase GetPieceWithId(string id)
    {
        return FindObjectsOfType<PieceBase>().ToList().Find(pb => pb.LogicId == id);
    }

    public void Reset()
    {
        _allPieces = null;
    }

    public PieceBase InstantiatePiece(PieceType type, string logicId, Player owner, Skin skin)
    {
        return InstantiatePiece(GetPrefabName(type), logicId, owner, skin);
    }

    /// <summary>
    /// Offline, the prefab id is loaded from Resources. Online, the same id is passed to
    /// PhotonNetwork.Instantiate with group 0.
    /// </summary>
    public PieceBase InstantiatePiece(string prefabId, string logicId, Player owner, Skin skin)
    {
        GameObject newPiece;
        if (IsOffline)
        {
            newPiece = Instantiate(Resources.Load(prefabId), Vector3.zero, Quaternion.identity) as GameObject;
        }
        else
        {
            newPiece = PhotonNetwork.Instantiate(prefabId, Vector3.zero, Quaternion.identity, 0);
        }
        var pBase = newPiece.GetComponent<PieceBase>();
        pBase.LogicId = logicId;
        pBase.SetOwner(owner);
        pBase.SetSkin(skin);
        return pBase;
    }

    /// <summary>
    /// Any type not listed here yields an empty prefab name.
    /// </summary>
    internal string GetPrefabName(PieceType pieceType)
    {
        switch (pieceType)
        {
            case PieceType.Pawn:
                return _pawnPrefab;
            case PieceType.Tower:
                return _towerPrefab;
            case PieceType.Knight:
                return _knightPrefab;
            case PieceType.Bishop:
                return _bishopPrefab;
            case PieceType.King:
                return _kingPrefab;
            case PieceType.Queen:
                return _queenPrefab;
        }

        return string.Empty;
    }

}
