/*
 * Builds the "puzzleProgressionCompleted" analytics event at version 1. Each fluent setter writes
 * one parameter through the base AddParam and returns this. Five setters take integers: the puzzle
 * id, score, stars, moves and played time. One takes a dictionary of power-ups. The puzzle_id key
 * also appears in the started and failed events, and power_ups_used appears in the failed event.
 */
using System.Collections.Generic;

namespace DRAVETIA.Event
{
    /// <summary>
    ///  Inform that a Progression section(LEVEL,STAGE,AREA,ARC) has been completed.
    /// </summary>
    public sealed class EventPuzzleProgressionCompleted : EventEntity<EventPuzzleProgressionCompleted>
    {
        private const string EVENT_NAME = "puzzleProgressionCompleted";
        private const int EVENT_VERSION = 1;

        /// <summary>
        /// These keys are the strings the event reports its values under. The failed event reuses
        /// all of them except player_achieved_stars.
        /// </summary>
        internal const string REPR_PUZZLE_ID = "puzzle_id";
        internal const string REPR_PLAYER_SCORE = "player_score";
        internal const string REPR_PLAYER_ACHIEVED_STARS = "player_achieved_stars";
        internal const string REPR_PLAYER_MOVES_AMOUNT = "player_moves_amount";
        internal const string REPR_PLAYED_TIME = "played_time";
        internal const string REPR_USED_POWER_UPS = "power_ups_used";

        public EventPuzzleProgressionCompleted() :
                base(EVENT_NAME) { }

        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }

        /// <summary>
        /// The level id is stored under puzzle_id, the key the started and failed events use for
        /// the same id.
        /// </summary>
        public EventPuzzleProgressionCompleted SetLevelId(int levelId)
        {
            this.AddParam(EventPuzzleProgressionCompleted.REPR_PUZZLE_ID, levelId);
            return this;
        }
        public EventPuzzleProgressionCompleted SetPlayerScore(int score)
        {
            this.AddParam(EventPuzzleProgressionCompleted.REPR_PLAYER_SCORE, score);
            return this;
        }
        public EventPuzzleProgressionCompleted SetPlayerAchievedStars(int starsAmount)
        {
            this.AddParam(EventPuzzleProgressionCompleted.REPR_PLAYER_ACHIEVED_STARS, starsAmount);
            return this;
        }
        public EventPuzzleProgressionCompleted SetPlayerMovesAmount(int movesAmount)
        {
            this.AddParam(EventPuzzleProgressionCompleted.REPR_PLAYER_MOVES_AMOUNT, movesAmount);
            return this;
        }
        /// <summary>
        /// Played time is an int. Its unit is whatever the caller passes, because nothing here
        /// converts it.
        /// </summary>
        public EventPuzzleProgressionCompleted SetPlayedTime(int playedTime)
        {
            this.AddParam(EventPuzzleProgressionCompleted.REPR_PLAYED_TIME, playedTime);
            return this;
        }
        /// <summary>
        /// Despite the method name, the dictionary is written under the power_ups_used key.
        /// </summary>
        public EventPuzzleProgressionCompleted SetRemnantPowerUps(Dictionary<string, object> usedPowerUps)
        {
            this.AddParam(EventPuzzleProgressionCompleted.REPR_USED_POWER_UPS, usedPowerUps);
            return this;
        }
    }
}
