/*
 * Drives the computer opponent. On a random timer that runs on the flow controller's logic time,
 * it lists every legal move for the AI side and the human side's moves, scores each AI move, and
 * sends one move to the board. Scoring rewards captures and moving pieces out of danger. It
 * penalises landing on attacked cells or on active traps, and adds a discounted best follow-up
 * from the destination. Players are looked up in Update rather than Awake, and the AI plays the
 * non-white side.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AIBehaviour : MonoBehaviour
{
    /// <summary>
    /// Bounds, in logic-time seconds, of the random interval between decisions.
    /// </summary>
    [SerializeField]
    private float _decisionTickMin = 1f;
    [SerializeField]
    private float _decisionTickMax = 3f;

    /// <summary>
    /// Counts down in Update. When it drops below zero, a decision is made and the timer is
    /// re-rolled.
    /// </summary>
    private float _nextDecisionTimer;
    private float _nextDefenseDecisionTimer;

    /// <summary>
    /// A roll of 0–99 at or below this value picks among the top-weighted moves. With 90, that is
    /// 91 rolls out of 100.
    /// </summary>
    [SerializeField]
    private int _probabilityOfChoosingBest = 90;

    /// <summary>
    /// Filled in by Update from the flow controller's player list: the non-white player is the AI
    /// and the white player is the human.
    /// </summary>
    private Player _AIPlayer;
    private Player _humanPlayer;
    private Board _board;
    private FlowController _flowController;

    private float GetNextTick()
    {
        // The float overload is inclusive at both ends, so the defaults give 1 to 3 seconds.
        return Random.Range(_decisionTickMin, _decisionTickMax);
    }
    
    // Use this for initialization
    private void Awake () 
    {
        // Delays the first decision by one random tick.
        _nextDecisionTimer = GetNextTick();
        _flowController = FindObjectOfType<FlowController>();
        _board = FindObjectOfType<Board>();
    }

    /// <summary>
    /// Builds one Move per reachable cell for each piece in the player's active set, taking the
    /// origin from the board. Weight is left at 0. The flag is passed straight to the board's move
    /// generator; MakeDecision sets it to true only for the human side.
    /// </summary>
    private List<Move> GetAllPossibleMove(Player player, bool protection)
    {
        List<Move> moves = new List<Move>();
        for (int i = 0; i < player.ActiveSet.AllPieces.Count; i++)
        {
            var piece = player.ActiveSet.AllPieces[i];
            var origin = _board.GetPiecePosition(piece);
            var possibles = _board.GetPossibleMoves(piece, origin, protection);

            for (int j = 0; j < possibles.Count; j++)
            {
                var move = new Move();
                move.PieceToMove = piece;
                move.Origin = origin;
                move.Destination = possibles[j];
                moves.Add(move);
            }
        }

        return moves;
    }

    /// <summary>
    /// Matches cells by x/y coordinates rather than by reference. Returns true as soon as any move
    /// ends on the cell.
    /// </summary>
    private bool IsThreatened(BoardCell origin, List<Move> possibleMoves)
    {
        foreach (var move in possibleMoves)
        {
            if (move.Destination.x == origin.x && move.Destination.y == origin.y)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Same check, but also reports the piece of the first matching move, or null when none
    /// matches.
    /// </summary>
    private bool IsThreatened(BoardCell origin, List<Move> possibleMoves, out PieceBase attackingPiece)
    {
        foreach (var move in possibleMoves)
        {
            if (move.Destination.x == origin.x && move.Destination.y == origin.y)
            {
                attackingPiece = move.PieceToMove;
                return true;
            }
        }

        attackingPiece = null;
        return false;
    }

    /// <summary>
    /// deepness is incremented on entry, so a top-level call runs with 1. The nested call runs with
    /// 2 and does not recurse, which limits the lookahead to one follow-up step. Strategic values
    /// are scaled by 10.
    /// </summary>
    private float GetMoveWeight(Move move, List<Move> HumanPossibleMoves, List<Move> AIPossibleMoves, int deepness = 0)
    {
        deepness++;
        // The copy without this move is what the follow-up evaluation receives, so the caller's
        // list is never changed. Remove uses reference equality, since Move does not override
        // Equals.
        List<Move> AIPossibleMovesCopy = new List<Move>(AIPossibleMoves);
        AIPossibleMovesCopy.Remove(move);

        float moveWeight = 0;

        PieceBase attackingPiece;
        // When the origin is attacked, moving away gains the piece's value times 10. If another AI
        // move also covers the origin, the attacker's value is subtracted first: a value-3 piece
        // attacked by a value-1 piece gains (3-1)*10=20 when covered and 30 when not.
        if (IsThreatened(move.Origin, HumanPossibleMoves, out attackingPiece))
        {       
            PieceBase defendingPiece; 
            if (IsThreatened(move.Origin, AIPossibleMoves, out defendingPiece))
            {
                moveWeight += (move.PieceToMove.GetStartegicValue() - attackingPiece.GetStartegicValue()) * 10;
            }
            else
            {
                moveWeight += move.PieceToMove.GetStartegicValue() * 10;
            }
        }

        // Landing on an attacked cell costs the mover's value times 10.
        if (IsThreatened(move.Destination, HumanPossibleMoves))
        {
            moveWeight -= move.PieceToMove.GetStartegicValue() * 10;
        }

        // A capture gains the captured piece's value times 10. On an attacked cell, the mover's
        // value is subtracted again, on top of the earlier penalty. A value-5 piece taking a
        // value-9 piece there scores -50+90-50, then +1 below, for a total of -9.
        if (move.Destination.OccupyingPiece != null)
        {
            if (IsThreatened(move.Destination, HumanPossibleMoves))
            {
                moveWeight += move.Destination.OccupyingPiece.GetComponent<PieceBase>().GetStartegicValue() * 10;
                moveWeight -= move.PieceToMove.GetStartegicValue() * 10;
            }
            else
            {
                moveWeight += move.Destination.OccupyingPiece.GetComponent<PieceBase>().GetStartegicValue() * 10;
            }
        }

        // Every piece gets a +1 nudge toward threatened cells.
        if (IsThreatened(move.Destination, HumanPossibleMoves))
        {
            moveWeight += 1;
        }

        // A trap anywhere under the destination cell that fires on landing or hovering costs the
        // mover's value times 10.
        Trap trap = move.Destination.GetComponentInChildren<Trap>();
        if (trap != null)
        {
            if (trap.ActivateOnLand || trap.ActivateOnHover)
            {
                moveWeight -= move.PieceToMove.GetStartegicValue() * 10;
            }
        }

        // Only positively scored moves get a follow-up. The same piece is scored again from the
        // destination, each result is divided by deepness+1 (2 at the first level), and the best
        // one is added. Follow-ups scoring 40 and -10 add 20.
        if (moveWeight > 0 && deepness < 2)
        {
            List<BoardCell> FuturePossibleMoves = _board.GetPossibleMoves(move.PieceToMove, move.Destination, false);
            List<float> futureMoveWeights = new List<float>();
            foreach (BoardCell item in FuturePossibleMoves)
            {
                Move futureMove = new Move();
                futureMove.Destination = item;
                futureMove.PieceToMove = move.PieceToMove;
                futureMove.Origin = move.Destination;

                futureMoveWeights.Add(GetMoveWeight(futureMove,HumanPossibleMoves,AIPossibleMovesCopy, deepness) / (deepness + 1));
            }

            // With no follow-up cells, nothing is added. Max would throw on an empty list.
            if (futureMoveWeights.Count > 0)
            {
                float futureMaxMove = futureMoveWeights.Max(x => x);
                moveWeight += futureMaxMove;
            }
        }

        return moveWeight;
    }

    /// <summary>
    /// Each weight is truncated to int by the foreach conversion. It draws an integer from 0 to the
    /// sum inclusive and returns the move whose running total first reaches the draw.
    /// </summary>
    private Move RandomWeighted(float[] weights, List<Move> moves)
    {
        int sum = 0;
        foreach (int w in weights)
            sum += w;

        int result = 0;
        float lastValue = 0;

        int rand = Random.Range(0,sum+1);

        for (result = 0; result < weights.Length; result++)
        {
            lastValue += weights[result];
            if (lastValue >= rand)
                break;
        }

        return moves[result];
    }

    private void MakeDecision()
    {
        List<Move> AIPossibleMoves = GetAllPossibleMove(_AIPlayer, false);
        // Pieces that are cooling down or already moving cannot be ordered. The human's moves are
        // left unfiltered so that threats from those pieces still count.
        AIPossibleMoves.RemoveAll(m => m.PieceToMove.IsCoolingDown() || m.PieceToMove.IsMoving);

        List<Move> humanPossibleMoves = GetAllPossibleMove(_humanPlayer, true);

        for (int i = 0; i < AIPossibleMoves.Count; i++)
        {
            AIPossibleMoves[i].Weight = GetMoveWeight(AIPossibleMoves[i], humanPossibleMoves, AIPossibleMoves,0);
        }

        // OrderByDescending is stable, so equal weights keep their generation order.
        List<Move> orderedMoves = AIPossibleMoves.OrderByDescending(m => m.Weight).ToList();
        Move chosenMove;
        if (orderedMoves.Count > 0)
        {
            // With one move, or a passing roll, it picks randomly among the moves whose weight
            // exactly equals the top weight.
            if (orderedMoves.Count == 1 || 
                Random.Range(0, 100) <= _probabilityOfChoosingBest)
            {
                List<Move> BestMoves = new List<Move>();
                float maxWeight = orderedMoves[0].Weight;

                for (int i = 0; i < orderedMoves.Count; i++)
                {
                    if (maxWeight == orderedMoves[i].Weight)
                        BestMoves.Add(orderedMoves[i]);
                }

                chosenMove = BestMoves[Random.Range(0, BestMoves.Count)];
            }
            else
            {
                // The integer Range excludes its maximum. With 10 moves this picks an index from 1
                // to 4, skipping the first-ranked move.
                int rand = Random.Range(1, (orderedMoves.Count / 2));
                chosenMove = orderedMoves[rand];
            }

            // A negative weight means no move this tick, while a weight of zero still plays.
            if (chosenMove.Weight >= 0)
            {
                ExecuteMove(chosenMove);
            }
        }
    }

    private void ExecuteMove(Move chosenMove)
    {
        // Sends the destination coordinates, the piece's logic id and the current scaled logic
        // time to the board.
        _board.RpcMovePieceToCell(chosenMove.Destination.x, chosenMove.Destination.y, chosenMove.PieceToMove.LogicId, FlowController.Instance.LogicScaledTime);
    }

	// Update is called once per frame
	private void Update () 
    {
        if (_flowController.GamePaused)
        {
            // Zeroing the timer means the first unpaused frame with a positive time delta drives
            // it below zero, so a decision follows resumption at once.
            _nextDecisionTimer = 0;
            return;
        }

        if (_AIPlayer == null || _humanPlayer == null)
        {
            // The lookup is retried every frame until both players exist.
            _AIPlayer = _flowController.Players.Find(p => !p.IsWhite);
            _humanPlayer = _flowController.Players.Find(p => p.IsWhite);
            if (_AIPlayer == null || _humanPlayer == null)
            {
                return;
            }
        }

        // The timer is scaled by the logic time scale, so a scale of 0 stops decisions.
        _nextDecisionTimer -= Time.deltaTime * FlowController.Instance.LogicTimeScale;

        if (_nextDecisionTimer < 0)
        {
            _nextDecisionTimer = GetNextTick();
            MakeDecision();
        }
	}
}
