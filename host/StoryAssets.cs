// The story chapter's levels (see Assets.cs), which between them play what the game's levels hold:
// each objective (take the king, destruction, survival), traps on the board, the storm, and a boss
// in two rounds on the chapter's last node; with the trap and storm prefabs they use, blank art.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static class StoryAssets
    {
        public static GameObject Pit, Spikes, Mud, Storm;
        public static LevelData DestructionLevel, TrapLevel, SurvivalLevel, BossLevel, BossRound2;

        /// <summary>The chapter's levels in map order; the last is the boss node's.</summary>
        public static LevelData[] Levels(GameObject ai)
        {
            // A pit drops the piece that lands in it (its animator's Fall state ends it), spikes
            // kill the first piece that crosses or lands on them, mud halves speed and doubles cooldown.
            Pit = Trap("Trap_Pit", true, false, 0, new TrapActivation { Type = TrapActivationType.PlayAnimation, ValueName = "Fall" });
            Spikes = Trap("Trap_Spikes", true, true, 1, new TrapActivation { Type = TrapActivationType.DestroyPiece });
            Mud = Trap("Trap_Mud", true, false, 0, new TrapActivation { Type = TrapActivationType.ModifySpeed, Value = 0.5f },
                new TrapActivation { Type = TrapActivationType.ModifyCooldown, Value = 2f });
            Storm = Wire.Prefab("Storm");
            Wire.Add<StormModifier>(Storm);

            LevelData first = Assets.Level("Story1", ai, "Sentry");

            // Destruction: the side left with no piece loses, against a raiding party.
            DestructionLevel = Assets.Level("Story2", ai, "Raider");
            Wire.Set(DestructionLevel, "objective", GameObjective.Destruction, "WinCountToFinish", 1,
                "Parameters", Layout("K40 Q30 T00 T70 B20 B50 P11 P21 P31 P41 P51 P61 k47 n17 n67 b27 b57 p16 p26 p36 p46 p56 p66"));

            TrapLevel = Assets.Level("Story3", ai, "Marsh witch");
            TrapLevel.Traps = Wire.List(Place(Pit, 3, 3), Place(Pit, 4, 4), Place(Spikes, 2, 4), Place(Spikes, 5, 3), Place(Mud, 1, 3), Place(Mud, 6, 4));

            // Survival in the storm: a few pieces hold out against the whole army for 40 seconds.
            SurvivalLevel = Assets.Level("Story4", ai, "Storm lord");
            Wire.Set(SurvivalLevel, "objective", GameObjective.Survival, "objectiveValue", 40f, "WinCountToFinish", 1, "ModifierPrefab", Storm,
                "Parameters", Layout("K40 T30 T50 P21 P31 P41 P51 P61").Concat(SurvivalLevel.Parameters.Where(p => !p.IsWhite)).ToList());

            // The boss: two rounds to win in which no one's losses come back, then his elite,
            // faster guard with the player's losses kept; a retry starts again from the first round.
            BossLevel = Assets.Level("Story5", ai, "Warlord");
            Wire.Set(BossLevel, "noRegenWhiteBetweenRound", true, "noRegenBlackBetweenRound", true);
            BossRound2 = Assets.Level("Story5Round2", ai, "Warlord");
            Wire.Set(BossRound2, "noRegenWhiteBetweenRound", true, "WinCountToFinish", 1, "FirstRound", BossLevel,
                "Parameters", BossRound2.Parameters.Where(p => p.IsWhite).Concat(Layout("k47 q37 t07 t77 n17 n67 b27 b57", 200f, 3f)).ToList());
            BossLevel.NextRound = BossRound2;

            return new[] { first, DestructionLevel, TrapLevel, SurvivalLevel, BossLevel };
        }

        /// <summary>Pieces in short words: "K40" is a white king on x=4, y=0, lower case is black (P T N B Q K).</summary>
        public static List<PieceParameterData> Layout(string words, float speed = 150f, float cooldown = 4f)
        {
            const string letters = "ptnbqk";
            PieceType[] types = { PieceType.Pawn, PieceType.Tower, PieceType.Knight, PieceType.Bishop, PieceType.Queen, PieceType.King };
            return words.Split(' ').Select(w => new PieceParameterData { Type = types[letters.IndexOf(char.ToLower(w[0]))], IsWhite = char.IsUpper(w[0]),
                X = w[1] - '0', Y = w[2] - '0', Speed = speed, Cooldown = cooldown }).ToList();
        }

        static GameObject Trap(string name, bool onLand, bool onHover, int maxActivation, params TrapActivation[] activations)
        {
            GameObject trap = Wire.Prefab(name);
            Wire.Add<Trap>(trap, "_activateOnLand", onLand, "_activateOnHover", onHover, "_maxActivation", maxActivation, "_activations", activations);
            return trap;
        }

        static TrapPlacement Place(GameObject trap, int x, int y)
        {
            return new TrapPlacement { Prefab = trap, x = x, y = y };
        }
    }
}
