/*
 * Builds the "puzzleProgressionStarted" analytics event at version 1. It describes a puzzle
 * section when it begins: its id, its moves amount and the power-ups available. Each value is set
 * by a chained setter that adds one parameter.
 */
using System.Collections.Generic;

namespace DRAVETIA.Event
{
    /// <summary>
    ///  Inform that a Progression section has been started.
    /// </summary>
    public sealed class EventPuzzleProgressionStarted : EventEntity<EventPuzzleProgressionStarted>
    {

        private const string EVENT_NAME = "puzzleProgressionStarted";
        private const int EVENT_VERSION = 1;

        internal const string REPR_PUZZLE_ID = "puzzle_id";
        /// <summary>
        /// puzzle_moves_amount and power_ups_available are different strings from the
        /// player_moves_amount and power_ups_used keys of the completed and failed events.
        /// </summary>
        internal const string REPR_PUZZLE_MOVES_AMOUNT = "puzzle_moves_amount";
        internal const string REPR_AVAILABLE_POWER_UPS = "power_ups_available";

        public EventPuzzleProgressionStarted() : 
                base(EVENT_NAME) { }

        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }

        public EventPuzzleProgressionStarted SetLevelId(int levelId)
        {
            this.AddParam(EventPuzzleProgressionStarted.REPR_PUZZLE_ID, levelId);
            return this;
        }
        public EventPuzzleProgressionStarted SetLevelMovesAmount(int movesAmount)
        {
            this.AddParam(EventPuzzleProgressionStarted.REPR_PUZZLE_MOVES_AMOUNT, movesAmount);
            return this;
        }
        /// <summary>
        /// The whole dictionary goes under power_ups_available as one parameter value.
        /// </summary>
        public EventPuzzleProgressionStarted SetPowerUpsAvailable (Dictionary<string, object> availablePowerUps)
        {
            this.AddParam(EventPuzzleProgressionStarted.REPR_AVAILABLE_POWER_UPS, availablePowerUps);
            return this;
        }
    }
}
