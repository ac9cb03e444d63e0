/*
 * Plays whole matches through the host's scenes and checks the rules of play, the rounds and the
 * results. The static Play helper finds the board, cells, pieces and ResultHolder with
 * FindObjectOfType each time it is called. It acts only by tapping, first a piece and then a cell,
 * as the player would. Each MatchTests test seeds one player in a World, launches it, and starts a
 * level with Play.Start, often built by Play.Level. Simulated time is moved on with Engine.Run,
 * Engine.Frame or Engine.RunUntil. The checks then read the board, both players' piece sets and
 * the last result. World.Launch must come before any match starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The player's side of a match, through the host's scenes: levels laid out on a board, and
/// touches on pieces and cells.
/// </summary>
public static class Play
{
    /// <summary>Picks the level on the Training screen and waits for the countdown's end.</summary>
    public static void Start(LevelData level)
    {
        MenuFlowController.Instance.OnClickOfflineTraining(level);
        // The wait ends only when the flow controller exists, is initialised and is no longer
        // paused. The pause covers the countdown, so the match is live when this returns.
        Assert.True(Engine.RunUntil(() => FlowController.Instance != null && FlowController.Instance.IsInit && !FlowController.Instance.GamePaused, 60));
    }

    /// <summary>
    /// A level without AI, its pieces in the story levels' notation: "K40" is a white king on x=4, y=0.
    /// </summary>
    public static LevelData Level(GameObjective objective, int winCount, params string[] pieces)
    {
        // CreateInstance gives an in-memory LevelData, so each test can set its own objective and
        // win count.
        LevelData level = ScriptableObject.CreateInstance<LevelData>();
        level.Name = "Test";
        level.objective = objective;
        level.WinCountToFinish = winCount;
        level.AISkin = Host.Assets.DefaultSkinSet.SkinAway;
        // The piece words are joined with spaces into one layout string. Upper case is the white
        // side and lower case the black side: the black pieces built from "t14", "p31", "p41" and
        // "k77" are the ones named Tower0black, Pawn0black, Pawn1black and King0black.
        level.Parameters = Host.StoryAssets.Layout(string.Join(" ", pieces));
        return level;
    }

    public static BoardCell Cell(int x, int y)
    {
        // Cells are indexed [x, y] on the first Board found in the scene.
        return UnityEngine.Object.FindObjectOfType<Board>().BoardCells[x, y];
    }

    public static PieceBase At(int x, int y)
    {
        // The result is null for an empty cell, so callers that use it at once (Move, Moves) need
        // a piece on that cell.
        GameObject piece = Cell(x, y).OccupyingPiece;
        return piece == null ? null : piece.GetComponent<PieceBase>();
    }

    /// <summary>The cells a piece may go to, as "xy" words in board order.</summary>
    public static string Moves(int x, int y)
    {
        // Moves come from the board itself for the piece and its cell, without selecting the
        // piece; Order and the bishop check instead read PossibleMoves after a tap.
        List<BoardCell> cells = UnityEngine.Object.FindObjectOfType<Board>().GetPossibleMoves(At(x, y), Cell(x, y));
        // Sorting makes the text independent of the board's own order. For example, cells (5,1)
        // and (3,0) give "30 51".
        return string.Join(" ", cells.Select(c => "" + c.x + c.y).OrderBy(c => c));
    }

    /// <summary>The player taps the piece on (x, y), then the cell (toX, toY).</summary>
    public static void Move(int x, int y, int toX, int toY)
    {
        // The order of the taps matters: the piece must be selected before the cell tap can become
        // its order.
        At(x, y).OnClick();
        Cell(toX, toY).OnClick();
    }

    public static ResultHolder Result
    {
        get { return UnityEngine.Object.FindObjectOfType<ResultHolder>(); }
    }

    public static bool Ended
    {
        // A result of none, or any status besides win and loose, counts as not ended.
        get { return Result.GetLastResult() == GameResultStatus.win || Result.GetLastResult() == GameResultStatus.loose; }
    }

    /// <summary>
    /// One player order: of the free white pieces, the one that takes the most valuable enemy in
    /// reach (the king first), else the most forward move.
    /// </summary>
    public static void Order()
    {
        // With bestScore at float.MinValue and a strict comparison, a cell holding a white piece
        // never wins, and on a tie the first cell found is kept.
        PieceBase best = null;
        BoardCell bestCell = null;
        float bestScore = float.MinValue;
        // The loop runs over a copied list rather than the live set.
        foreach (PieceBase piece in FlowController.Instance.LocalPlayer.ActiveSet.AllPieces.ToList())
        {
            // Pieces that are destroyed, cooling, moving, or not under a BoardCell cannot take an
            // order, so they are skipped.
            if (piece == null || piece.IsCoolingDown() || piece.IsMoving || piece.GetComponentInParent<BoardCell>() == null)
            {
                continue;
            }
            // The tap fills PossibleMoves, which the inner loop reads.
            piece.OnClick();
            foreach (BoardCell c in piece.PossibleMoves)
            {
                PieceBase enemy = c.OccupyingPiece == null ? null : c.OccupyingPiece.GetComponent<PieceBase>();
                // An empty cell scores its y, so (3,5) scores 5 and forward moves win among empty
                // cells. Any black piece scores 100 and a black king 1000, so a capture always
                // beats a plain move.
                float score = enemy == null ? c.y : enemy.IsWhite ? float.MinValue : enemy.Type == PieceType.King ? 1000 : 100;
                if (score > bestScore)
                {
                    best = piece;
                    bestCell = c;
                    bestScore = score;
                }
            }
            // The second tap leaves the piece as it was before its moves were read. Only the
            // chosen piece is tapped afresh at the end.
            piece.OnClick();
        }
        // best stays null when no white piece could take an order, and then nothing is tapped.
        if (best != null)
        {
            best.OnClick();
            bestCell.OnClick();
        }
    }

    /// <summary>The player gives orders until the match has a result.</summary>
    public static void PlayToResult()
    {
        // Each step gives an order only while play runs, not during a countdown or between rounds.
        // It then lets 0.3 of simulated time pass before checking for a result, within a limit of
        // 400.
        Assert.True(Engine.RunUntil(() =>
        {
            if (!FlowController.Instance.GamePaused)
            {
                Order();
            }
            Engine.Run(0.3f);
            return Ended;
        }, 400));
    }

    /// <summary>Back in the menu on one of those screens; meanwhile the player taps the outro's quit button.</summary>
    public static bool BackInMenu(params SubMenu[] screens)
    {
        // The quit button is tapped on every poll while the outro exists, so the check can be
        // repeated until the menu is reached.
        var outro = UnityEngine.Object.FindObjectOfType<InGameObjectiveController>();
        if (outro != null)
        {
            outro.OnQuitOutro();
        }
        // The check needs the menu controller to exist, because it is null until the menu scene is
        // back.
        return MenuFlowController.Instance != null && screens.Contains(MenuFlowController.Instance.CurrentSubMenu);
    }

    /// <summary>The player leaves the outro; the game goes back to the menu.</summary>
    public static void QuitOutro(SubMenu menu)
    {
        // Both the controller's sub menu and World.InMenu must agree, which means the screen is up
        // and not only recorded.
        Assert.True(Engine.RunUntil(() => BackInMenu(menu) && World.InMenu(menu), 60));
    }
}

/// <summary>
/// xUnit builds a new instance for each test and disposes it after. Each test therefore gets its
/// own World with the player below, and Dispose tears it down.
/// </summary>
public class MatchTests : IDisposable
{
    // A player past the first login, so no profile load after sign-in undoes a crown equipped in a test.
    private readonly World world = new World(World.Players(World.Player("p1", "Tester", World.Seasoned, World.Device, 50, 0, "crown_commander", "crown_frost", "crown_horseman", "crown_hourglass")));

    public void Dispose()
    {
        world.Dispose();
    }

    [Fact]
    public void TrainingAgainstTheAIIsPlayedToAWinAndTheMenuComesBack()
    {
        world.Launch();
        // The level is picked directly instead of through Play.Start, so that the paused countdown
        // can be seen.
        MenuFlowController.Instance.OnClickOfflineTraining(Host.Assets.Training);
        Assert.True(Engine.RunUntil(() => FlowController.Instance != null && FlowController.Instance.IsInit, 20));
        Assert.True(FlowController.Instance.GamePaused);
        // The types along white's home row are read from x=0 to x=7.
        Assert.Equal("Tower Knight Bishop Queen King Bishop Knight Tower", string.Join(" ", Enumerable.Range(0, 8).Select(x => Play.At(x, 0).Type)));
        // For every column, row 1 is white, row 6 is black, and row 7 mirrors row 0's types.
        Assert.All(Enumerable.Range(0, 8), x => Assert.True(Play.At(x, 1).IsWhite && !Play.At(x, 6).IsWhite && Play.At(x, 7).Type == Play.At(x, 0).Type));

        // The countdown ends, then the AI moves its pieces while the player gives orders.
        Assert.True(Engine.RunUntil(() => !FlowController.Instance.GamePaused, 5));
        // The match is played only once the AI has begun moving, so the win is against a side that
        // plays.
        Assert.True(Engine.RunUntil(() => FlowController.Instance.RemotePlayer.ActiveSet.AllPieces.Any(p => p.IsMoving), 5));
        Play.PlayToResult();
        Assert.Equal(GameResultStatus.win, Play.Result.GetLastResult());
        // The sum of the three differences is asserted, not each one on its own.
        Assert.Equal(0, Play.Result.XpDifference + Play.Result.PawnDifference + Play.Result.RatingDifference);

        Play.QuitOutro(SubMenu.MainMenu);

        // Results with a new crown and no pawns, without then with a rating change: the reward panel shows the crown.
        Transform rewards = World.Field<Transform>(MenuFlowController.Instance.ResultView, "_rewardRoot");
        foreach (int rating in new[] { 0, 16 })
        {
            // The count is taken before each pass, because the first pass's child stays under the
            // root.
            int shown = rewards.childCount;
            Play.Result.XpDifference = 10;
            Play.Result.RatingDifference = rating;
            Play.Result.NewItems = new List<string> { Host.Assets.Crown2.Id };
            // The result is saved before the WinResult screen is opened, so the screen shows this
            // result. The second pass repeats it with a rating change of 16.
            Play.Result.SaveResult(true);
            MenuFlowController.Instance.GoToSubMenu(SubMenu.WinResult);
            Assert.True(Engine.RunUntil(() => rewards.childCount == shown + 1, 30));
            Assert.True(Engine.RunUntil(World.InMainMenu, 30));
        }
    }

    [Fact]
    public void RetryRestartsTheMatchAndAbandonLosesIt()
    {
        world.Launch();
        Play.Start(Host.Assets.Training);
        FlowController flow = FlowController.Instance;
        Play.PlayToResult();

        // Retry clears the last result to none at once, before the new countdown ends.
        flow.RetryGame();
        Assert.Equal(GameResultStatus.none, Play.Result.GetLastResult());
        Assert.True(Engine.RunUntil(() => !flow.GamePaused, 15));
        // Retry restarts within the same flow controller rather than building a new one.
        Assert.Same(flow, FlowController.Instance);
        // Both sides are back to 16 pieces, whatever the first match took.
        Assert.Equal(16, flow.LocalPlayer.ActiveSet.AllPieces.Count);
        Assert.Equal(16, flow.RemotePlayer.ActiveSet.AllPieces.Count);

        // Abandoning records a loss and goes back to the main menu.
        flow.AbandonGame();
        Assert.Equal(GameResultStatus.loose, Play.Result.GetLastResult());
        Assert.True(Engine.RunUntil(() => World.InMenu(SubMenu.MainMenu), 10));
    }

    [Fact]
    public void TrainingCardsTakeTheRankAndSkinColoursAndOnlyOfflineObjectsShow()
    {
        world.Launch();
        Play.Start(Host.Assets.Training);
        FlowController flow = FlowController.Instance;
        // The local card frame takes the colour of the rank for the profile's rating.
        Assert.Equal(GameDataManager.Instance.GetRank(UserDataManager.Instance.UserProfile.rating).Color, World.Find("Canvas/LocalCard/Frame").GetComponent<Image>().color);
        Assert.Equal(flow.RemotePlayerSkin.MainColor, World.Find("Canvas/RemoteCard/Name").GetComponent<Text>().color);
        // The opponent's level, rank and picture come from an online room.
        Assert.False(World.Find("Canvas/RemoteCard/Picture").activeSelf || World.Find("Canvas/RemoteCard/Rank").activeSelf);

        // The outro offers the offline retry, which clicks with its sound.
        flow.LocalEndGame(false);
        flow.LocalEndGame(false);
        GameObject retry = World.Find("Canvas/Outro/Retry");
        Assert.True(Engine.RunUntil(() => retry.activeInHierarchy, 10));
        // The Retry button's handler is invoked directly, as a click would.
        retry.GetComponent<Button>().onClick.Invoke();
        Assert.True(World.Find("Canvas/Sfx1").GetComponent<AudioSource>().isPlaying);
        Assert.Equal(GameResultStatus.none, Play.Result.GetLastResult());
    }

    [Fact]
    public void EachPieceTypeMovesAndCapturesByItsRule()
    {
        world.Launch();
        // Win count 2 keeps the match from ending if a capture takes the king. Black has five
        // pieces here, which the capture check counts on.
        Play.Start(Play.Level(GameObjective.TakeKing, 2, "K40", "T70", "Q33", "N10", "B62", "P11", "P75", "k47", "p36", "n22", "b55", "p03"));
        // The king at (4,0) gets all five neighbours on the board, as none is taken by a white
        // piece.
        Assert.Equal("30 31 41 50 51", Play.Moves(4, 0));
        // The tower at (7,0) stops at (5,0) beside its own king and at (7,4) below its own pawn on
        // (7,5).
        Assert.Equal("50 60 71 72 73 74", Play.Moves(7, 0));
        Assert.Equal("03 06 13 15 22 23 24 30 31 32 34 35 36 42 43 44 51 53 55 60 63 73", Play.Moves(3, 3));
        // The knight at (1,0) can go to (0,2), to (3,1), and to (2,2), which takes the black
        // knight.
        Assert.Equal("02 22 31", Play.Moves(1, 0));
        Assert.Equal("17 26 35 44 51 53 71 73", Play.Moves(6, 2));
        // The pawn at (1,1) can step one or two forward, or take the black knight diagonally on
        // (2,2).
        Assert.Equal("12 13 22", Play.Moves(1, 1));
        // The black king has no (3,6), since its own pawn stands there.
        Assert.Equal("37 46 56 57", Play.Moves(4, 7));
        Assert.Equal("34 35", Play.Moves(3, 6));
        Assert.Equal("01 10 14 30 34 41 43", Play.Moves(2, 2));
        Assert.Equal("33 37 44 46 64 66 73 77", Play.Moves(5, 5));

        // A cell that a piece is heading to is no one's move; a capture removes the piece taken.
        Play.Move(3, 3, 4, 4);
        // Before the queen's order the bishop also had 44, 35, 26 and 17. Once the queen heads to
        // (4,4) that cell and the rest of the diagonal beyond it are gone.
        Assert.Equal("51 53 71 73", Play.Moves(6, 2));
        Play.Move(1, 0, 2, 2);
        Assert.True(Engine.RunUntil(() => Play.At(2, 2) != null && Play.At(2, 2).IsWhite, 3));
        // The capture leaves black with 4 of its 5 pieces.
        Assert.Equal(4, FlowController.Instance.RemotePlayer.ActiveSet.AllPieces.Count);
        Assert.True(Play.At(2, 2).IsCoolingDown());

        // The bishop is selected when an enemy heads to one of its cells: the cells left keep one order each.
        Play.At(6, 2).OnClick();
        // The black bishop is sent from (5,5) to (7,3) through the board's move call, given its
        // LogicId and the current logic time.
        UnityEngine.Object.FindObjectOfType<Board>().RpcMovePieceToCell(7, 3, Play.At(5, 5).LogicId, FlowController.Instance.LogicScaledTime);
        Engine.Frame();
        // Only (7,3) is dropped from the selected bishop's cells; the cells it keeps still list
        // (5,3).
        Assert.Equal("51 53 71", string.Join(" ", Play.At(6, 2).PossibleMoves.Select(c => "" + c.x + c.y).OrderBy(c => c)));
        // The click event of cell (5,3) is read by reflection: a single delegate means one order
        // per cell, however the move list was rebuilt.
        Assert.Single(World.Field<List<Delegate>>(Play.Cell(5, 3).OnBoardCellClick, "_calls"));
    }

    [Fact]
    public void APieceDraggedAndDroppedOnACellMovesThereAndDroppedOffTheBoardStays()
    {
        world.Launch();
        UserDataManager.Instance.UserProfile.KingEquippedCrown = Host.Assets.HourglassCrown.Id;
        Play.Start(Play.Level(GameObjective.TakeKing, 2, "K40", "T00", "k47"));
        PieceBase tower = Play.At(0, 0);

        Input.SimulateMouse(tower.transform.position, true);
        tower.OnDrag(null);
        // The drop lands 10 units beside the cell's centre, and the tower stays where it was.
        Input.SimulateMouse(Play.Cell(0, 1).transform.position + new Vector3(10, 0, 0), true);
        Engine.Frame();
        Input.SimulateMouse(Play.Cell(0, 1).transform.position + new Vector3(10, 0, 0), false);
        Engine.Frame();
        Assert.False(tower.IsMoving);

        tower.OnDrag(null);
        // A drop on the cell's centre starts the move; the tower then arrives within 3.
        Input.SimulateMouse(Play.Cell(0, 3).transform.position, true);
        Engine.Frame();
        Input.SimulateMouse(Play.Cell(0, 3).transform.position, false);
        Engine.Frame();
        Assert.True(tower.IsMoving);
        Assert.True(Engine.RunUntil(() => Play.At(0, 3) == tower, 3));

        // After the crown's button, the king dragged is the skill's target, never selected: dropped, its ghost goes.
        PieceBase king = Play.At(4, 0);
        SkillController.Instance.OnClick();
        Input.SimulateMouse(king.transform.position, true);
        king.OnDrag(null);
        Engine.Frame();
        Input.SimulateMouse(king.transform.position, false);
        Engine.Run(0.1f);
        // The ghost is a private field read by reflection.
        GameObject ghost = World.Field<GameObject>(king, "_ghost");
        // Unity's == reports a destroyed object as null, which Assert.Null would not see, so the
        // check uses ==.
        Assert.True(ghost == null);
    }

    [Fact]
    public void TheCommanderCrownLetsACoolingPieceTakeOneOrderThatRunsWhenItIsReady()
    {
        world.Launch();
        // The crown is set on the profile before the match, and the match takes its skill from it.
        UserDataManager.Instance.UserProfile.KingEquippedCrown = Host.Assets.Crown2.Id;
        Play.Start(Play.Level(GameObjective.TakeKing, 2, "K40", "T00", "k47"));
        Assert.Equal(Skill.Commander, SkillController.Instance.CurrentSkill);
        PieceBase tower = Play.At(0, 0);
        Play.Move(0, 0, 0, 2);
        Assert.True(Engine.RunUntil(() => Play.At(0, 2) == tower && !tower.IsMoving, 5));
        // The tower has arrived, and the half second shows it still cooling after the move.
        Engine.Run(0.5f);
        Assert.True(tower.IsCoolingDown());

        // This order is given while the tower is cooling; the next taps try a second order to
        // (0,4).
        Play.Move(0, 2, 0, 5);
        Play.At(0, 2).OnClick();
        Play.Move(0, 2, 0, 4);
        Engine.Run(0.5f);
        // Half a second later the tower has not left (0,2), so the order waits for the cooldown.
        Assert.Equal(tower, Play.At(0, 2));
        // The tower ends on (0,5): the first order given while cooling is the one that runs.
        Assert.True(Engine.RunUntil(() => Play.At(0, 5) == tower, 30));
    }

    /// <summary>The player owns and wears the crown, then starts a training match.</summary>
    private static void WearAndStartTraining(Item crown)
    {
        UserDataManager.Instance.UserProfile.KingEquippedCrown = crown.Id;
        Play.Start(Host.Assets.Training);
        // The crown's skill becomes the skill controller's current skill for the match.
        Assert.Equal(crown.Skill, SkillController.Instance.CurrentSkill);
    }

    [Fact]
    public void TheFrostCrownsButtonPutsTheEnemyPieceTappedNextIntoItsCooldown()
    {
        world.Launch();
        WearAndStartTraining(Host.Assets.FrostCrown);
        PieceBase tower = Play.At(0, 7);
        Assert.False(tower.IsCoolingDown());

        // The skill button is pressed first, so the tap on the black tower picks the skill's
        // target instead of selecting a piece.
        SkillController.Instance.OnClick();
        tower.OnClick();
        // The enemy's timer is set to its full cooldown, and the skill itself then cools.
        Assert.Equal(tower.Cooldown, tower.CooldownTimer);
        Assert.True(SkillController.Instance.IsCoolingDown());
    }

    [Fact]
    public void TheHorsemanCrownsKingJumpsLikeAKnight()
    {
        world.Launch();
        WearAndStartTraining(Host.Assets.HorsemanCrown);
        // From (4,0) in the training layout the knight jumps (2,1) and (6,1) hold white pawns,
        // which leaves (3,2) and (5,2).
        Assert.Equal("32 52", Play.Moves(4, 0));
    }

    [Fact]
    public void TheKingCastlesWithAnUnmovedTowerAndAPawnOnTheLastRowBecomesAQueen()
    {
        world.Launch();
        Play.Start(Play.Level(GameObjective.TakeKing, 2, "K40", "T70", "T00", "P16", "k47"));
        Play.At(4, 0).OnClick();
        // While the towers are unmoved, the king's moves include both towers' own cells.
        Assert.Contains(Play.Cell(7, 0), Play.At(4, 0).PossibleMoves);
        Assert.Contains(Play.Cell(0, 0), Play.At(4, 0).PossibleMoves);
        // Tapping the tower's cell with the king selected castles: the king lands on (6,0), the
        // tower on (5,0), and (4,0) is left empty.
        Play.At(7, 0).OnClick();
        Assert.True(Engine.RunUntil(() => Play.At(6, 0) != null && Play.At(5, 0) != null, 3));
        Assert.Equal(PieceType.King, Play.At(6, 0).Type);
        Assert.Equal(PieceType.Tower, Play.At(5, 0).Type);
        Assert.Null(Play.At(4, 0));

        // A pawn reaching row 7 becomes a queen, and it takes the queen's speed from the game
        // data.
        Play.Move(1, 6, 1, 7);
        Assert.True(Engine.RunUntil(() => Play.At(1, 7) != null, 3));
        Assert.Equal(PieceType.Queen, Play.At(1, 7).Type);
        Assert.Equal(GameDataManager.Instance.GetPieceSpeed(PieceType.Queen), Play.At(1, 7).Speed);
    }

    [Fact]
    public void AnEnemyOnTheWayInterceptsALineMoveButNotAKnightsJump()
    {
        world.Launch();
        Play.Start(Play.Level(GameObjective.TakeKing, 2, "K70", "T00", "N30", "k77", "t14", "p31", "p41"));
        Board board = UnityEngine.Object.FindObjectOfType<Board>();
        Play.Move(0, 0, 0, 7);
        // The black tower is sent onto (0,4), a cell on the white tower's line from (0,0) to
        // (0,7).
        board.RpcMovePieceToCell(0, 4, "Tower0black", FlowController.Instance.LogicScaledTime);
        // The knight's path from (3,0) to (4,2) passes the black pawns on (3,1) and (4,1), which
        // it jumps over.
        Play.Move(3, 0, 4, 2);
        Assert.True(Engine.RunUntil(() => Play.At(0, 4) != null && Play.At(0, 4).IsWhite && Play.At(4, 2) != null, 5));
        Engine.Run(1);
        // The white tower stopped on (0,4) to take the black tower and never reached (0,7).
        Assert.Null(Play.At(0, 7));
        Assert.Equal(PieceType.Knight, Play.At(4, 2).Type);
        // Only the black tower is gone; both pawns the knight passed over are still there.
        Assert.Equal(new[] { "Pawn0black", "Pawn1black", "King0black" }.OrderBy(i => i), FlowController.Instance.RemotePlayer.ActiveSet.AllPieces.Select(p => p.LogicId).OrderBy(i => i));
    }

    [Fact]
    public void APieceRestsForItsCooldownAfterEachMoveAtTheSpeedOfItsUpgrades()
    {
        world.Launch();
        // Upgrade levels are set on the profile before the match, so the tower's speed and
        // cooldown come from them.
        UserDataManager.Instance.UserProfile.SetPieceSpeed(PieceType.Tower, 2);
        UserDataManager.Instance.UserProfile.SetPieceCooldown(PieceType.Tower, 1);
        Play.Start(Play.Level(GameObjective.TakeKing, 2, "K40", "T00", "k47"));
        PieceBase tower = Play.At(0, 0);
        Assert.Equal(360f, tower.Speed);
        // Three decimal places are compared, as the cooldown is a float.
        Assert.Equal(3.6f, tower.Cooldown, 3);
        // The black king has no upgrades, for comparison.
        Assert.Equal(150f, Play.At(4, 7).Speed);

        Play.Move(0, 0, 0, 3);
        Assert.True(Engine.RunUntil(() => Play.At(0, 3) == tower, 2));
        Assert.True(tower.IsCoolingDown());
        // This order is given while the tower still cools from its first move.
        Play.Move(0, 3, 0, 5);
        // 3.4 of simulated time is under the 3.6 cooldown, so the tower has not left (0,3).
        Engine.Run(3.4f);
        Assert.Same(tower, Play.At(0, 3));
        // The 0.4 window reaches past 3.6, so the cooldown must end within it.
        Assert.True(Engine.RunUntil(() => !tower.IsCoolingDown(), 0.4f));
        // A new tap on the cell is needed after the cooldown for the tower to move.
        Play.Cell(0, 5).OnClick();
        Assert.True(Engine.RunUntil(() => Play.At(0, 5) == tower, 2));
    }

    [Fact]
    public void RoundsAndTheMatchEndOnEachObjective()
    {
        world.Launch();

        // Take the king, first to two rounds: the king and the taker are back on their cells for round two.
        Play.Start(Play.Level(GameObjective.TakeKing, 2, "K40", "Q33", "k37"));
        // The queen on (3,3) takes the black king on (3,7); with a win count of 2 this only ends
        // the round.
        Play.Move(3, 3, 3, 7);
        // The game pauses between rounds and then resumes for the next one.
        Assert.True(Engine.RunUntil(() => FlowController.Instance.GamePaused, 3));
        Assert.True(Engine.RunUntil(() => !FlowController.Instance.GamePaused, 15));
        // Round two starts from the layout again: the king is back on (3,7) and the queen on
        // (3,3).
        Assert.Equal(PieceType.King, Play.At(3, 7).Type);
        Assert.Equal(PieceType.Queen, Play.At(3, 3).Type);
        Assert.False(Play.Ended);
        Play.Move(3, 3, 3, 7);
        // The second king taken gives the second round win, which ends the match.
        Assert.True(Engine.RunUntil(() => Play.Ended, 3));
        Assert.Equal(GameResultStatus.win, Play.Result.GetLastResult());
        Play.QuitOutro(SubMenu.MainMenu);

        // Destruction (the story's level): the match ends only when a side has no piece left, the king included.
        Play.Start(Host.StoryAssets.DestructionLevel);
        Play.PlayToResult();
        Assert.Equal(GameResultStatus.win, Play.Result.GetLastResult());
        // Both of black's sets are empty, the king included, when destruction is won.
        Assert.Empty(FlowController.Instance.RemotePlayer.ActiveSet.AllPieces);
        Play.QuitOutro(SubMenu.MainMenu);

        // Survival in the storm (the story's level): the timer counts down from the level's time,
        // taking the black king does nothing, lightning flashes, and lasting the time wins (the AI
        // is sent away so that only the time decides).
        Play.Start(Host.StoryAssets.SurvivalLevel);
        UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<AIBehaviour>().gameObject);
        Text timer = World.Field<Text>(UnityEngine.Object.FindObjectOfType<InGameObjectiveController>(), "_pveTimer");
        Engine.Run(1.5f);
        Assert.Equal("00:38", timer.text);
        // The black king is destroyed directly, not captured.
        FlowController.Instance.RemotePlayer.ActiveSet.King.DestroyPiece();
        Engine.Run(1);
        // Under survival the king's loss starts no round break, so the game is not paused.
        Assert.False(FlowController.Instance.GamePaused);
        // The wait sees the main camera go off and come back on, which is one whole flash.
        Assert.True(Engine.RunUntil(() => !Camera.main.enabled, 10));
        Assert.True(Engine.RunUntil(() => Camera.main.enabled, 10));
        // One flash at a time: while it lights, no other starts.
        Engine.Run(0.1f);
        // The static list of running coroutines is private, so it is read by reflection. Each
        // entry's owner is read to find StormModifier's coroutines.
        var running = (System.Collections.IList)typeof(Coroutine).GetField("running", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        // Exactly one running coroutine belongs to StormModifier, so no second flash has started
        // during the first.
        Assert.Single(running.Cast<object>().Where(c => World.Field<MonoBehaviour>(c, "_owner") is StormModifier));
        Assert.True(Engine.RunUntil(() => Play.Ended, 40));
        Assert.Equal(GameResultStatus.win, Play.Result.GetLastResult());
    }

    [Fact]
    public void APieceLandingOnATrapOfTheStoryLevelGetsItsEffect()
    {
        world.Launch();
        Play.Start(Host.StoryAssets.TrapLevel);
        PieceBase muddy = Play.At(1, 1), falling = Play.At(3, 1), spiked = Play.At(5, 1);
        // The muddy piece's speed and cooldown are kept from before the trap, so the change can be
        // measured.
        float speed = muddy.Speed, cooldown = muddy.Cooldown;
        Play.Move(1, 1, 1, 3);
        Play.Move(3, 1, 3, 3);
        Play.Move(5, 1, 5, 3);
        Assert.True(Engine.RunUntil(() => Play.At(1, 3) == muddy && Play.At(3, 3) == falling, 3));
        // Landing in the mud halves the piece's speed and doubles its cooldown.
        Assert.Equal(speed / 2, muddy.Speed);
        Assert.Equal(cooldown * 2, muddy.Cooldown);

        // The spikes kill at once; the pit's fall animation ends the piece when it is over.
        Assert.True(Engine.RunUntil(() => spiked == null, 1));
        // When the falling piece has landed it still exists, and it is destroyed only when its
        // fall ends, within 2 more.
        Assert.NotNull(falling);
        Assert.True(Engine.RunUntil(() => falling == null, 2));
        // The asserted count of 14 is taken after both the spiked and the fallen piece are gone,
        // while the muddy piece stays.
        Assert.Equal(14, FlowController.Instance.LocalPlayer.ActiveSet.AllPieces.Count);
    }

    [Fact]
    public void TheBossKeepsEachSidesLossesBetweenRoundsThenMovesOnToItsNextRound()
    {
        world.Launch();
        Play.Start(Host.StoryAssets.BossLevel);
        FlowController flow = FlowController.Instance;
        GameParameter parameter = UnityEngine.Object.FindObjectOfType<GameParameter>();
        // The lambda gives one side's LogicIds sorted into one string, so sets can be compared
        // without regard to order.
        Func<bool, string> pieces = white => string.Join(" ", (white ? flow.LocalPlayer : flow.RemotePlayer).ActiveSet.AllPieces.Select(p => p.LogicId).OrderBy(i => i));
        // Each round win destroys the black king, waits for the pause between rounds, then waits
        // for play to resume.
        Action winRound = () =>
        {
            flow.RemotePlayer.ActiveSet.King.DestroyPiece();
            Assert.True(Engine.RunUntil(() => flow.GamePaused, 1));
            Assert.True(Engine.RunUntil(() => !flow.GamePaused, 30));
        };
        // The noRegenModifier marker is shown on the countdown for this level.
        Assert.True(World.Find("Canvas/Countdown/noRegenModifier").activeSelf);
        // Each side loses one pawn before the first round, to show that losses stay into later
        // rounds.
        flow.LocalPlayer.ActiveSet.GetPieceWithId("Pawn0white").DestroyPiece();
        flow.RemotePlayer.ActiveSet.GetPieceWithId("Pawn0black").DestroyPiece();
        string white = pieces(true);

        winRound();
        // After one win the level is still the first round, which needs two wins.
        Assert.Same(Host.StoryAssets.BossLevel, parameter.LevelData);
        Assert.Equal(white, pieces(true));
        // Black has 15 pieces, and Pawn0black, lost before the round, is not among them.
        Assert.Equal(15, flow.RemotePlayer.ActiveSet.AllPieces.Count);
        Assert.DoesNotContain("Pawn0black", pieces(false));

        winRound();
        // After the second win the parameter's level is the boss's next round, with a new black
        // set and no pawns.
        Assert.Same(Host.StoryAssets.BossRound2, parameter.LevelData);
        // White's set is the same as before the first round.
        Assert.Equal(white, pieces(true));
        Assert.Equal("Bishop0black Bishop1black King0black Knight0black Knight1black Queen0black Tower0black Tower1black", pieces(false));
        Assert.False(Play.Ended);

        // Lost, then retried: the first round takes its own two wins again.
        flow.LocalPlayer.ActiveSet.King.DestroyPiece();
        // Losing the white king in the second round ends the match.
        Assert.True(Engine.RunUntil(() => Play.Ended, 10));
        // Retry goes back to the first round, which again needs two wins before the next round.
        flow.RetryGame();
        Assert.Same(Host.StoryAssets.BossLevel, parameter.LevelData);
        Assert.True(Engine.RunUntil(() => !flow.GamePaused, 30));
        winRound();
        Assert.Same(Host.StoryAssets.BossLevel, parameter.LevelData);
        winRound();
        Assert.Same(Host.StoryAssets.BossRound2, parameter.LevelData);
    }

    [Fact]
    public void TheAIOnlyPlaysLegalMoves()
    {
        world.Launch();
        Play.Start(Host.Assets.Training);
        var legal = new Dictionary<PieceBase, string>();
        int checkedMoves = 0;
        // Each frame, a piece standing still has its legal moves recorded. A piece that has set
        // off must sit under one of those recorded cells.
        Engine.RunUntil(() =>
        {
            foreach (PieceBase piece in FlowController.Instance.RemotePlayer.ActiveSet.AllPieces)
            {
                BoardCell cell = piece.GetComponentInParent<BoardCell>();
                if (!piece.IsMoving)
                {
                    legal[piece] = Play.Moves(cell.x, cell.y);
                }
                else if (legal.ContainsKey(piece))
                {
                    Assert.Contains("" + cell.x + cell.y, legal[piece].Split(' '));
                    // The record is removed, so each move is checked once and the next one needs a
                    // fresh record.
                    legal.Remove(piece);
                    checkedMoves++;
                }
            }
            Engine.Frame();
            return checkedMoves >= 5;
        }, 30);
        // RunUntil's own result is not asserted, so this check makes sure at least five moves were
        // seen within 30.
        Assert.True(checkedMoves >= 5);
    }

    [Fact]
    public void LevelsAndUpgradesAreLookedUpInTheirTables()
    {
        world.Launch();
        GameDataManager data = GameDataManager.Instance;
        // The XP values test both sides of each threshold: 299 against 300, and 50049 against
        // 50050 at the top.
        Assert.Equal(new[] { 0, 1, 2, 19, 20 }, new[] { 299, 300, 700, 50049, 50050 }.Select(xp => data.GetLevelForXp(xp)));
        Assert.Equal(new[] { 0f, 300f, 600f, 32400f, 50050f }, new[] { 299, 300, 700, 50049, 50050 }.Select(xp => data.GetLevelXpForXp(xp)));
        // The next level's XP is -1 at the top of the table.
        Assert.Equal(new[] { 300f, 600f, 900f, 50050f, -1f }, new[] { 299, 300, 700, 50049, 50050 }.Select(xp => data.GetNextLevelXpForXp(xp)));

        PieceData pawn = Host.Assets.Pieces[0];
        // Levels past the table keep its last value: levels 3 and 9 both give 390.
        Assert.Equal(new[] { 300f, 330f, 390f, 390f }, new[] { 0, 1, 3, 9 }.Select(pawn.GetSpeedForLevel));
        // Cooldowns are rounded to three places, since values such as 3.6 are not exact floats.
        Assert.Equal(new[] { 4f, 3.6f, 2.8f }, new[] { 0, 1, 3 }.Select(l => (float)Math.Round(pawn.GetCooldownForLevel(l), 3)));
        Assert.Equal(4, data.GetPieceMaxSpeed(PieceType.Pawn));
    }
}
