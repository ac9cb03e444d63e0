// More of the game's data and prefabs (see Assets.cs): the "how to play" intros that the help
// popup, the army tutorial and the in-game tutorial button show, and the beginner tutorial level
// with its scripted steps (TutorialBeginner and the TutorialStep* classes), blank art.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class GameAssets
    {
        public static List<GameObject> HowToPlay, ArmyIntros;
        public static LevelData Tutorial;

        /// <summary>Called by Assets.Build once the levels exist.</summary>
        public static void Build()
        {
            HowToPlay = Wire.List(Intro("Intro_Move"), Intro("Intro_Capture"), Intro("Intro_Cooldown"));
            ArmyIntros = Wire.List(Intro("Intro_Army"));
            LevelData first = Assets.Story.Chapters[0].Levels[0];
            first.Intros = HowToPlay;
            first.ShowTutoButton = true;

            // The beginner tutorial: the two kings only, no AI; the steps spawn the rest. It ends
            // after its steps as one lost round (TutorialBeginner), so one round finishes it.
            Tutorial = Assets.Data<LevelData>("Tutorial", "Name", "Tutorial", "OpponentName", "Trainer", "Modifier", LevelModifier.Tutorial,
                "objective", GameObjective.Tutorial, "WinCountToFinish", 1, "AISkin", Assets.DefaultSkinSet.SkinAway, "ModifierPrefab", BeginnerSteps(),
                "Parameters", Wire.List(new PieceParameterData { X = 4, Y = 0, Type = PieceType.King, IsWhite = true },
                    new PieceParameterData { X = 4, Y = 7, Type = PieceType.King, IsWhite = false }));
        }

        /// <summary>An intro: in, idle (until dismissed or read), out.</summary>
        static GameObject Intro(string name)
        {
            GameObject intro = Wire.Prefab(name);
            Wire.Child<Text>(intro, "Text").text = "txt_" + name.ToLower();
            Wire.Anim(intro, "IntroIdle").clip.length = 8f;
            return Wire.Add<InGameIntro>(intro, "anim", intro.GetComponent<Animation>(), "animIn", "IntroIn", "animIdle", "IntroIdle",
                "animOut", "IntroOut", "useBlur", true).gameObject;
        }

        /// <summary>The TutorialBeginner canvas and its steps, in order.</summary>
        static GameObject BeginnerSteps()
        {
            GameObject root = Wire.Prefab("TutorialBeginner");
            Wire.Add<Canvas>(root);
            var steps = new List<TutorialStepBase>();
            steps.Add(Step<TutorialStepDialogWithDelay>(root, "Welcome", "_delay", -1f, "_useBlur", true));
            steps.Add(Step<TutorialStepSpawnAndMove>(root, "MoveQueen", "_x", 3, "_y", 0, "_pieceType", PieceType.Queen, "_pieceId", "Queen0white"));
            steps.Add(Step<TutorialStepWaitForPieceToMove>(root, "MoveKing", "_pieceId", "King0white"));
            steps.Add(Step<TutorialStepDialogWithDelay>(root, "Cooldown", "_delay", 3f));
            steps.Add(Step<TutorialStepSpawnAndWaitForCapture>(root, "TakePawn", "_x", 3, "_y", 6, "_pieceType", PieceType.Pawn, "_pieceId", "Pawn0black"));
            TutorialStepBase select = Step<TutorialStepSpawnEnemyAndWaitSelection>(root, "SelectQueen", "_pieceToSelect", "Queen0white",
                "_pieces", new[] { new TutorialSpawnParameters { X = 5, Y = 4, PieceType = PieceType.Knight, PieceId = "Knight0black" } });
            Wire.Child<TutorialHideOnPieceSelect>(select.gameObject, "Hint", "_pieceId", "Queen0white");
            steps.Add(select);
            steps.Add(Step<TutorialStepWaitForCapture>(root, "TakeKnight", "_pieceId", "Knight0black"));
            steps.Add(Step<TutorialStepDialogWithDelay>(root, "WellDone", "_delay", 2f, "_useBlur", true));
            Wire.Add<TutorialBeginner>(root, "_dialogs", steps.ToArray());
            return root;
        }

        static TutorialStepBase Step<T>(GameObject root, string name, params object[] fieldsAndValues) where T : TutorialStepBase
        {
            T step = Wire.Set(Wire.Child<T>(root, name, fieldsAndValues), "_animInName", "StepIn", "_animOutName", "StepOut");
            Wire.Child<Text>(step.gameObject, "Text").text = "txt_tuto_" + name.ToLower();
            return step;
        }
    }
}
