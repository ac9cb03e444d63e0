/*
 * Builds the "puzzleProgressionFailed" analytics event at version 1, the failure counterpart of
 * the completed event. It records the same id, score, played time, moves and power-up keys but has
 * no stars setter. It adds a player_failed_reasons string. Every setter calls AddParam once and
 * returns this, so calls can be chained.
 */
using System.Collections.Generic;

namespace DRAVETIA.Event
{
    /// <summary>
    ///  Inform that a Progression section has been failed.
    /// </summary>
    public sealed class EventPuzzleProgressionFailed : EventEntity<EventPuzzleProgressionFailed>
    {

        private const string EVENT_NAME = "puzzleProgressionFailed";
        private const int EVENT_VERSION = 1;

        /// <summary>
        /// puzzle_id, player_score and played_time match the strings used by
        /// EventPuzzleProgressionCompleted.
        /// </summary>
        internal const string REPR_PUZZLE_ID = "puzzle_id";
        internal const string REPR_PLAYER_SCORE = "player_score";
        internal const string REPR_PLAYED_TIME = "played_time";
        /// <summary>
        /// The same key the completed event uses.
        /// </summary>
        internal const string REPR_PLAYER_MOVES_AMOUNT = "player_moves_amount";
        internal const string REPR_PLAYER_FAILED_REASONS = "player_failed_reasons";
        internal const string REPR_USED_POWER_UPS = "power_ups_used";

        public EventPuzzleProgressionFailed() : 
                base(EVENT_NAME) { }

        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }

        /// <summary>
        /// Takes an int level id and records it under puzzle_id.
        /// </summary>
        public EventPuzzleProgressionFailed SetLevelId(int levelId)
        {
            this.AddParam(EventPuzzleProgressionFailed.REPR_PUZZLE_ID, levelId);
            return this;
        }
        public EventPuzzleProgressionFailed SetPlayerScore(int score)
        {
            this.AddParam(EventPuzzleProgressionFailed.REPR_PLAYER_SCORE, score);
            return this;
        }
        public EventPuzzleProgressionFailed SetPlayedTime(int playedTime)
        {
            this.AddParam(EventPuzzleProgressionFailed.REPR_PLAYED_TIME, playedTime);
            return this;
        }
        public EventPuzzleProgressionFailed SetPlayerMovesAmount(int movesAmount)
        {
            this.AddParam(EventPuzzleProgressionFailed.REPR_PLAYER_MOVES_AMOUNT, movesAmount);
            return this;
        }
        /// <summary>
        /// Reasons are passed as one string, so the caller must join several reasons into one
        /// before this call.
        /// </summary>
        public EventPuzzleProgressionFailed SetPlayerFailedReasons(string failReasons)
        {
            this.AddParam(EventPuzzleProgressionFailed.REPR_PLAYER_FAILED_REASONS, failReasons);
            return this;
        }
        /// <summary>
        /// As in the completed event, this writes the dictionary under power_ups_used.
        /// </summary>
        public EventPuzzleProgressionFailed SetRemnantPowerUps(Dictionary<string,object> usedPowerUps)
        {
            this.AddParam(EventPuzzleProgressionFailed.REPR_USED_POWER_UPS, usedPowerUps);
            return this;
        }
    }


}
