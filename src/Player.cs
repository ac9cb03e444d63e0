/*
 * Sets up and drives one side of a chess-style match, either offline against a level's scripted
 * opponent or online through Photon. Offline, Start builds the side from the level's piece
 * parameters. Online, OnPhotonInstantiate builds the local side and publishes its Photon custom
 * properties, while the opponent's instance waits in a coroutine until its PieceSet holds as many
 * pieces as the parameter list. DoInitPieces and DoPlacePieces derive piece ids the same way, so
 * both must walk the parameters in the same order to match pieces. Taps arrive through
 * OnSelectPiece, and RemovePiece checks the level objective to decide a loss.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Chezz;
using ExitGames.Client.Photon;
using GameSparks.Api.Requests;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Player : Photon.MonoBehaviour
{
    /// <summary>
    /// Set in OnPhotonInstantiate: the local player for the own instance, the first other player
    /// for the opponent's. OnPhotonSerializeView also writes it.
    /// </summary>
    private PhotonPlayer _photonPlayer;

    private Board _board;

    private PieceSet _activeSet;

    private FlowController _flowController;

    /// <summary>
    /// While true, OnSelectPiece passes taps to the SkillController instead of selecting pieces.
    /// </summary>
    private bool _skillSelectionMode = false;

    /// <summary>
    /// Crown on this side's king, resolved by InitCurrentItem; null hides the crown sprite in
    /// UpdateKingView.
    /// </summary>
    private Item _currentItem;

    /// <summary>
    /// Skin resolved by InitCurrentItem; Reset reuses it to rebuild the owned online side.
    /// </summary>
    private Skin _currentSkin;

    private int _level;

    private int _rating;

    /// <summary>
    /// Finds the scene's GameParameter on first read, so this works before OnPhotonInstantiate has
    /// cached it.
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

    public PhotonPlayer PhotonPlayer
    {
        get
        {
            return _photonPlayer;
        }
        set
        {
            _photonPlayer = value;
        }
    }

    public PieceSet ActiveSet
    {
        get
        {
            return _activeSet;
        }
    }

    public bool IsWhite;

    public bool IsInit;

    public string DisplayName;

    public Item CurrentItem
    {
        get
        {
            return _currentItem;
        }
    }

    public int Level
    {
        get { return _level; }
    }

    public int Rating
    {
        get { return _rating; }
    }

    /// <summary>
    /// Both branches serialize the same fields in the same order, so reads line up with writes; a
    /// new field must go in both.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.Serialize(ref DisplayName);
            stream.Serialize(ref IsWhite);
            stream.Serialize(ref _photonPlayer);
            stream.Serialize(ref _level);
            stream.Serialize(ref _rating);
        }
        else
        {
            stream.Serialize(ref DisplayName);
            stream.Serialize(ref IsWhite);
            stream.Serialize(ref _photonPlayer);
            stream.Serialize(ref _level);
            stream.Serialize(ref _rating);
        }
    }

    /// <summary>
    /// Caches scene objects that Start, OnPhotonInstantiate and RemovePiece use later.
    /// </summary>
    private void Awake()
    {
        _flowController = FindObjectOfType<FlowController>();
        _board = FindObjectOfType<Board>();
    }

    /// <summary>
    /// Acts only offline; online setup runs in OnPhotonInstantiate. The white side is the human: it
    /// takes the profile name, crown and home skin, registers with the SkillController and calls
    /// Board.Init with false. The black side takes the level's opponent name and AI skin.
    /// </summary>
    private void Start()
    {
        if (IsOffline)
        {
            Skin skin;
            if (IsWhite)
            {
                DisplayName = FindObjectOfType<UserDataManager>().UserProfile.DisplayName;
                InitCurrentItem();
                _board.Init(false);
                SkillController.Instance.SetPlayer(this, _currentItem);
                skin = GameDataManager.Instance.GetCurrentSkinSet().SkinHome;
                _level = _parameter.LevelData.AILevel;
            }
            else
            {
                DisplayName = _parameter.LevelData.OpponentName;
                skin = _parameter.LevelData.AISkin;
            }

            // Keeps only the parameters for this side's colour.
            DoInitPieces(_parameter.LevelData.Parameters.FindAll(p => p.IsWhite == IsWhite).ToList(), skin);
        }
    }

    private GameParameter _parameter;

    /// <summary>
    /// Photon calls this for each network instantiation of the object. The local client's instance
    /// configures the local player and calls Board.Init with true only for black. It also sets
    /// custom properties, which the other client's InitCurrentItem reads. Any other instance stands
    /// for the opponent, whose pieces are created on its own client. That instance only reads its
    /// colour and waits for those pieces.
    /// </summary>
    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        if (_parameter == null)
        {
            _parameter = FindObjectOfType<GameParameter>();
        }
        if (info.sender.ID == PhotonNetwork.player.ID)
        {
            IsWhite = (bool)PhotonNetwork.player.customProperties[Constants.kIsWhiteAttribute];
            Debug.Log("My player is white ? : " + IsWhite);
            var pieceParams = _parameter.LevelData.Parameters.FindAll(p => p.IsWhite == IsWhite).ToList();
            _photonPlayer = PhotonNetwork.player;
            DisplayName = UserDataManager.Instance.UserProfile.DisplayName;
            SkinSet skinSet = GameDataManager.Instance.GetCurrentSkinSet();
            Skin skin = IsWhite ? skinSet.SkinHome : skinSet.SkinAway;
            _photonPlayer.name = DisplayName;
            // Each call sets one key; kKingEquippedCrown and kEquippedSkin are read back by
            // InitCurrentItem on the other client.
            _photonPlayer.SetCustomProperties(new Hashtable() { { Constants.kFBId, UserDataManager.Instance.UserProfile.ExternalId } });
            _photonPlayer.SetCustomProperties(new Hashtable() { { Constants.kKingEquippedCrown, UserDataManager.Instance.UserProfile.KingEquippedCrown } });
            _photonPlayer.SetCustomProperties(new Hashtable() { { Constants.kEquippedSkin, skin.Id } });
            PhotonNetwork.player.SetCustomProperties(new Hashtable() { { Constants.kUserId, UserDataManager.Instance.UserProfile.Id } });

            _level = UserDataManager.Instance.UserProfile.level;
            _rating = UserDataManager.Instance.UserProfile.rating;

            _board.Init(!IsWhite);
            InitCurrentItem();
            SkillController.Instance.SetPlayer(this, _currentItem);
            DoInitPieces(pieceParams, skin);
        }
        else
        {
            // With two players in the room, this is the opponent.
            _photonPlayer = PhotonNetwork.otherPlayers[0];
            bool otherIsWhite = (bool)_photonPlayer.customProperties[Constants.kIsWhiteAttribute];
            IsWhite = otherIsWhite;
            Debug.Log("not my player : waiting for other pieces white ? : " + otherIsWhite);
            var pieceParams = _parameter.LevelData.Parameters.FindAll(p => p.IsWhite == otherIsWhite).ToList();
            StartCoroutine(WaitForPieces(pieceParams));
        }
    }

    /// <summary>
    /// Each frame, finds the PieceSet of this colour and refreshes its list. It stops once the
    /// count reaches the parameter count, for example 16 pieces for 16 parameters. It then hooks
    /// selection on each piece and marks the player initialized.
    /// </summary>
    private IEnumerator WaitForPieces(List<PieceParameterData> pieceParams)
    {
        Debug.Log("param count " + pieceParams.Count);
        while (_activeSet == null || _activeSet.AllPieces == null || (_activeSet.AllPieces.Count < pieceParams.Count))
        {
            _activeSet = FindObjectsOfType<PieceSet>().ToList().Find(s => s.IsWhite == IsWhite);
            if(_activeSet != null)
            {
                _activeSet.RefreshPieceList();
            }

            yield return null;
            if (_activeSet != null && _activeSet.AllPieces != null)
                Debug.Log("piece count : " + _activeSet.AllPieces.Count + " param count " + pieceParams.Count);
            else
                Debug.Log("no active set for " + IsWhite);
        }

        Debug.Log("Add listener");
        foreach (var piece in _activeSet.AllPieces)
        {
            // Clearing listeners first means OnSelectPiece is never registered twice on a piece.
            piece.OnSelectPiece.RemoveAllListeners();
            piece.OnSelectPiece.AddListener(OnSelectPiece);
        }
        Debug.Log("other guy init end");
        IsInit = true;
    }

    /// <summary>
    /// Resolves skin and crown. Online, this runs only while _currentItem is null and reads the ids
    /// from the owner's Photon properties. Offline, it reruns every time: white takes the profile
    /// crown and home skin, black takes the level's AI crown and skin. An empty crown id gives no
    /// item. An id missing from the king's AvailableItems also gives null from Find.
    /// </summary>
    private void InitCurrentItem()
    {
        if (_currentItem == null || IsOffline)
        {
            string crownId;
            string skinId;
            if(IsOffline)
            {
                if(IsWhite)
                {
                    crownId = UserDataManager.Instance.UserProfile.KingEquippedCrown;
                    skinId = GameDataManager.Instance.GetCurrentSkinSet().SkinHome.Id;
                }
                else
                {
                    // A missing AI crown becomes an empty id, which gives no item below.
                    if(_parameter.LevelData != null && _parameter.LevelData.AICrown != null)
                        crownId = _parameter.LevelData.AICrown.Id;
                    else
                        crownId = string.Empty;
                    skinId = _parameter.LevelData.AISkin.Id;
                }
            }
            else
            {
                crownId = (string)_photonPlayer.customProperties[Constants.kKingEquippedCrown];
                skinId = (string)_photonPlayer.customProperties[Constants.kEquippedSkin];
            }
            _currentSkin = GameDataManager.Instance.GetSkin(skinId);
            if (string.IsNullOrEmpty(crownId))
            {
                _currentItem = null;
            }
            else
            {
                _currentItem = GameDataManager.Instance.GetPieceData(PieceType.King).AvailableItems.Find(item => item.Id == crownId);
            }
        }
    }

    /// <summary>
    /// Re-resolves the crown, then shows or hides the king's crown sprite. If the set has no king,
    /// the view is left unchanged.
    /// </summary>
    public void UpdateKingView()
    {
        InitCurrentItem();
        if (_activeSet.King != null)
        {
            if (_currentItem == null)
            {
                _activeSet.King.Crown.gameObject.SetActive(false);
            }
            else
            {
                _activeSet.King.Crown.gameObject.SetActive(true);
                _activeSet.King.Crown.sprite = GameDataManager.Instance.GetItem(_currentItem.Id).InGameIcon;
            }
        }        
    }

    /// <summary>
    /// Creates or reuses this side's pieces from the parameter list. Each id is the type, a
    /// zero-based index within that type, and the colour. For example, the second Pawn parameter
    /// for white gives "Pawn1white".
    /// </summary>
    void DoInitPieces(List<PieceParameterData> pieceParams, Skin skin)
    {
        Debug.Log("init start : " + IsWhite);
        if (_activeSet == null)
        {
            // The board creates the set only once; later Reset calls reuse it.
            _activeSet = _board.InitBoardSide(IsWhite).GetComponent<PieceSet>();
        }
        _activeSet.CellSelectionColor = skin.ArmyColor;

        //Reset all pieces
        foreach (var piece in _activeSet.AllPieces)
        {
            piece.Reset();
        }

        Dictionary<PieceType, int> countByType = new Dictionary<PieceType, int>();
        foreach (var pieceParam in pieceParams)
        {
            if (!countByType.ContainsKey(pieceParam.Type))
            {
                countByType[pieceParam.Type] = 0;
            }

            // Post-increment: the first piece of a type gets suffix 0, the next gets 1.
            string countSuffix = (countByType[pieceParam.Type]++).ToString();

            string id = pieceParam.Type.ToString() + countSuffix + (IsWhite ? "white" : "black");
            //search for an existing piece with the same id (in case our king still stand after a new loop for example)
            PieceBase piece = _activeSet.GetPieceWithId(id);
            if (piece == null)
            {
                // A missing piece is recreated when there is no level data, in round zero, for a
                // king, or when this colour's noRegen...BetweenRound flag is off. Otherwise, a
                // piece lost in an earlier round stays gone. && binds tighter than ||, so the two
                // colour checks form one term.
                if(_parameter.LevelData == null || FlowController.Instance.RoundCount == 0 || pieceParam.Type == PieceType.King || (!_parameter.LevelData.noRegenBlackBetweenRound || IsWhite) && (!_parameter.LevelData.noRegenWhiteBetweenRound || !IsWhite))
                    piece = ActiveSet.InstantiatePiece(pieceParam.Type, id, this, skin);   
            }
            // These level stats are overwritten in the loop below for online sides and the offline
            // white side, so only the offline black side keeps them.
            if(piece != null)
                piece.SetStats(pieceParam.Speed, pieceParam.Cooldown);
            ActiveSet.Reset();
        }

        var gameDataManager = FindObjectOfType<GameDataManager>();
        Debug.Log("init piece with skin : " + skin.Name);
        foreach (var piece in _activeSet.AllPieces)
        {
            piece.OnSelectPiece.RemoveAllListeners();
            piece.OnSelectPiece.AddListener(OnSelectPiece);
            // The offline black side's pieces are not activated here.
            if (!IsOffline || IsWhite)
            {
                piece.SetStats(gameDataManager.GetPieceSpeed(piece.Type), gameDataManager.GetPieceCooldown(piece.Type));
                piece.ActivatePiece();
            }
        }
        IsInit = true;
        Debug.Log("my init end");
    }

    /// <summary>
    /// Callable as a Photon RPC; the coroutine does the work.
    /// </summary>
    [PunRPC]
    public void PlacePieces()
    {
        StartCoroutine(DoPlacePieces());
    }

    public void AddPiece(PieceBase piece)
    {
        _activeSet.AllPieces.Add(piece);
        piece.OnSelectPiece.RemoveAllListeners();
        piece.OnSelectPiece.AddListener(OnSelectPiece);
        if (IsLocal())
        {
            piece.ActivatePiece();
        }        
    }

    /// <summary>
    /// Only the offline game or the owning client moves pieces, sending each parameter's piece to
    /// its X, Y cell. It rebuilds ids exactly as DoInitPieces does. Online, a piece not yet present
    /// is polled for up to 5 seconds of frame time, then skipped.
    /// </summary>
    public IEnumerator DoPlacePieces()
    {
        if (IsOffline || _photonPlayer.isLocal)
        {
            var pieceParams = _parameter.LevelData.Parameters.FindAll(p => p.IsWhite == IsWhite).ToList();

            Dictionary<PieceType, int> countByType = new Dictionary<PieceType, int>();
            foreach (var pieceParam in pieceParams)
            {
                if (!countByType.ContainsKey(pieceParam.Type))
                {
                    countByType[pieceParam.Type] = 0;
                }

                string countSuffix = (countByType[pieceParam.Type]++).ToString();

                string id = pieceParam.Type.ToString() + countSuffix + (IsWhite ? "white" : "black");

                var piece = _activeSet.GetPieceWithId(id);

                if (piece == null && !IsOffline)
                {
                    float timeout = 5;
                    while(piece == null && timeout > 0)
                    {
                        timeout -= Time.deltaTime;
                        piece = _activeSet.GetPieceWithId(id);
                        yield return null;
                    }
                }

                if (piece != null) { 
                    piece.Reset();
                    CmdMovePieceToCell(pieceParam.X, pieceParam.Y, piece);
                }
            }
        }

        yield break;
    }

    /// <summary>
    /// Offline, the white side is the local human. Online, a side with no PhotonPlayer yet counts
    /// as local.
    /// </summary>
    internal bool IsLocal()
    {
        if (IsOffline)
            return IsWhite;
        return _photonPlayer != null ? _photonPlayer.isLocal : true;
    }

    /// <summary>
    /// Activates every piece of this set, including a remote side's, so any piece can be tapped
    /// while taps go to the SkillController.
    /// </summary>
    public void StartSelectionMode()
    {
        _skillSelectionMode = true;
        foreach (var piece in ActiveSet.AllPieces)
        {
            piece.ActivatePiece(false);
        }
    }

    /// <summary>
    /// Local sides keep their pieces active; other sides are deactivated again here.
    /// </summary>
    public void StopSelectionMode()
    {
        _skillSelectionMode = false;
        //Else it's done with OnSelectPiece callback
        if (!IsLocal())
        {
            foreach (var piece in _activeSet.AllPieces)
            {
                piece.DeActivatePiece(false);
            }
        }
    }

    /// <summary>
    /// Outside selection mode, unselects every other non-null piece of this set and selects the
    /// tapped one, so a side has at most one selected piece.
    /// </summary>
    private void OnSelectPiece(PieceBase selectedPiece)
    {
        if(_skillSelectionMode)
        {
            FindObjectOfType<SkillController>().PieceSelected(selectedPiece);
        }
        else
        {
            foreach (var piece in _activeSet.AllPieces)
            {
                if (piece != selectedPiece && piece != null)
                    piece.UnSelect(false);
            }
            selectedPiece.Select();
        }
    }

    /// <summary>
    /// Offline, runs the board move directly, stamped with the flow controller's scaled time.
    /// Online, sends it as an RPC to all clients, including this one, stamped with
    /// PhotonNetwork.time.
    /// </summary>
    internal void CmdMovePieceToCell(int x, int y, PieceBase piece)
    {
        if (IsOffline)
        {
            _board.RpcMovePieceToCell(x, y, piece.LogicId, FlowController.Instance.LogicScaledTime); 
        }
        else
        {
            _board.PhotonView.RPC("RpcMovePieceToCell", PhotonTargets.All, new object[] { x, y, piece.LogicId, PhotonNetwork.time });
        }
    }

    /// <summary>
    /// Does nothing while the game is paused. Removes the piece from this set and kills it; online,
    /// only the owning client sends the Die RPC to all. It then checks this side's loss conditions,
    /// using TakeKing when there is no level data. A loss is losing the king under TakeKing, the
    /// last piece under Destruction, or the white king under Survival. Each ends the game through
    /// the flow controller, passing the colour offline or the PhotonPlayer online.
    /// </summary>
    internal void RemovePiece(PieceBase pieceTaken, PieceBase pieceTaking = null)
    {
        if (!_flowController.GamePaused)
        {
            _activeSet.AllPieces.Remove(pieceTaken);
            if (IsOffline)
            {
                pieceTaken.Die();
            }
            else if (pieceTaken.photonView.isMine)
                pieceTaken.PhotonView.RPC("Die", PhotonTargets.All);

            GameObjective objective = _parameter.LevelData != null ? _parameter.LevelData.objective : GameObjective.TakeKing;

            if(objective == GameObjective.TakeKing && pieceTaken.Type == PieceType.King)
            {
                if (IsOffline)
                    _flowController.LocalEndGame(IsWhite);
                else
                    _flowController.LoseGame(this.PhotonPlayer);
            }

            if (objective == GameObjective.Destruction)
            {
                if(_activeSet.AllPieces.Count == 0)
                {
                    if (IsOffline)
                        _flowController.LocalEndGame(IsWhite);
                    else
                        _flowController.LoseGame(this.PhotonPlayer);
                }
            }

            if(objective == GameObjective.Survival && pieceTaken.Type == PieceType.King && IsWhite)
            {
                if (IsOffline)
                    _flowController.LocalEndGame(IsWhite);
                else
                    _flowController.LoseGame(this.PhotonPlayer);
            }
        }
    }

    /// <summary>
    /// Rebuilds this side for a new round. Offline, both sides rebuild with their skins. Online,
    /// only the owning client rebuilds, using the skin stored by InitCurrentItem. The opponent's
    /// instance waits for its king before refreshing the crown.
    /// </summary>
    internal void Reset()
    {
        if(IsOffline)
        {
            DoInitPieces(_parameter.LevelData.Parameters.FindAll(p => p.IsWhite == IsWhite).ToList(), IsWhite ? GameDataManager.Instance.GetCurrentSkinSet().SkinHome : _parameter.LevelData.AISkin);
            UpdateKingView();
        }
        else if(photonView.isMine)
        {
            DoInitPieces(_parameter.LevelData.Parameters.FindAll(p => p.IsWhite == IsWhite).ToList(), _currentSkin); 
            UpdateKingView();
        }
        else
        {
            StartCoroutine(DoWaitForOpponentKing());
        }
    }

    /// <summary>
    /// Yields each frame until this set has a king, then updates the crown.
    /// </summary>
    IEnumerator DoWaitForOpponentKing()
    {
        while (ActiveSet.King == null)
            yield return null;
        UpdateKingView();
    }
}
