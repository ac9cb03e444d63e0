using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The first-login flow, the scripted beginner tutorial, the army tutorial and the how-to-play intros.
public class TutorialTests : IDisposable
{
    private readonly World world = new World();

    public void Dispose()
    {
        world.Dispose();
    }

    /// <summary>The flag as the backend stores it in the player's public data.</summary>
    private bool Saved(string flag)
    {
        JToken data = File.Exists(world.DataFile) ? JObject.Parse(File.ReadAllText(world.DataFile)).SelectTokens("$..PublicData").FirstOrDefault() : null;
        return data != null && (bool)JObject.Parse((string)data)[flag];
    }

    /// <summary>Dismisses each intro shown, until the condition holds.</summary>
    private static bool DismissIntrosUntil(Func<bool> condition)
    {
        return Engine.RunUntil(() =>
        {
            foreach (InGameIntro intro in UnityEngine.Object.FindObjectsOfType<InGameIntro>())
            {
                intro.OnDismiss();
            }
            return condition();
        }, 10);
    }

    [Fact]
    public void TheFirstLoginPointsToTrainingAndTheBeginnerTutorialRunsToItsEnd()
    {
        world.Launch();
        Assert.True(GameObject.Find("firstLoginTrainingArrow").activeInHierarchy);
        Assert.True(Engine.RunUntil(() => Saved("FirstTimeLoginSeen"), 5));

        MenuFlowController.Instance.GoToSubMenu(SubMenu.Training);
        Play.Start(Host.GameAssets.Tutorial);
        TutorialStepBase[] steps = UnityEngine.Object.FindObjectOfType<TutorialBeginner>().transform.Cast<Transform>().Select(t => t.GetComponent<TutorialStepBase>()).ToArray();
        // A step shows, plays its in-animation, then waits for the player.
        Func<string, bool> shown = name => Engine.RunUntil(() => steps.Single(s => s.name == name).gameObject.activeSelf, 5) && Engine.RunUntil(() => false, 0.6f) == false;
        Assert.True(shown("Welcome"));
        steps.OfType<TutorialStepDialogWithDelay>().First().CompleteImmediate();
        Assert.True(shown("MoveQueen"));
        Play.Move(3, 0, 3, 3);
        Assert.True(shown("MoveKing"));
        Play.Move(4, 0, 4, 1);
        Assert.True(shown("Cooldown"));
        Assert.True(shown("TakePawn"));
        Assert.True(Engine.RunUntil(() => !Play.At(3, 3).IsCoolingDown() && Play.At(3, 6) != null, 3));
        Play.Move(3, 3, 3, 6);
        Assert.True(shown("SelectQueen"));
        Assert.True(GameObject.Find("Hint").activeInHierarchy);
        Assert.True(Engine.RunUntil(() => !Play.At(3, 6).IsCoolingDown(), 3));
        // The hint listens to the queen once, beside her player.
        Assert.Equal(2, World.Field<System.Collections.Generic.List<Delegate>>(Play.At(3, 6).OnSelectPiece, "_calls").Count);
        Play.At(3, 6).OnClick();
        Assert.True(shown("TakeKnight"));
        Assert.Null(GameObject.Find("Hint"));
        Play.Cell(5, 4).OnClick();
        Assert.True(shown("WellDone"));

        // The end: the flag is saved and the match ends as a lost round.
        Assert.True(Engine.RunUntil(() => Play.Ended, 5));
        Assert.Equal(GameResultStatus.loose, Play.Result.GetLastResult());
        Assert.True(UserDataManager.Instance.UserProfile.Public.HasCompletedBeginnerTuto);
        Assert.True(Engine.RunUntil(() => Saved("HasCompletedBeginnerTuto"), 5));
        Play.QuitOutro(SubMenu.MainMenu);
    }

    [Fact]
    public void TheArmyTutorialAndTheHowToPlayIntrosShowAndClose()
    {
        world.Launch();

        // With a point to spend, the main menu plays the army tutorial once, then opens the Army screen.
        UserDataManager.Instance.UserProfile.level = 1;
        MenuFlowController.Instance.GoToSubMenu(SubMenu.Training);
        MenuFlowController.Instance.GoToSubMenu(SubMenu.MainMenu);
        Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<InGameIntro>() != null, 2));
        Assert.True(DismissIntrosUntil(() => World.InMenu(SubMenu.Army)));
        Assert.True(Engine.RunUntil(() => Saved("HasCompletedArmyTuto"), 5));

        // The help popup plays every intro, then closes.
        PopupController help = GameObject.Find("Canvas").transform.Cast<Transform>().Single(t => t.name == "HelpPopup").GetComponent<PopupController>();
        help.Open();
        Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<InGameIntro>() != null, 2));
        Assert.True(DismissIntrosUntil(() => !help.IsOpen));

        // In a level that has intros, the tutorial button pauses the match while they show.
        Play.Start(Host.Assets.Story.Chapters[0].Levels[0]);
        Assert.True(FlowController.Instance.LocalPlayer != null && UnityEngine.Object.FindObjectOfType<InGameObjectiveController>().TutoButton.activeSelf);
        UnityEngine.Object.FindObjectOfType<InGameObjectiveController>().OnTutoButtonClick();
        Engine.Frame();
        Assert.True(FlowController.Instance.GamePaused);
        Assert.True(DismissIntrosUntil(() => !FlowController.Instance.GamePaused));
    }
}
