using System;
using System.IO;
using System.Linq;
using StandInServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class MatchTests : IDisposable
{
    private readonly ITestOutputHelper output;
    private readonly string dataFile = Path.GetTempFileName();
    private readonly Backend backend;

    public MatchTests(ITestOutputHelper output)
    {
        this.output = output;
        Engine.Reset();
        PlayerPrefs.StoragePath = null;
        File.Delete(dataFile);
        backend = Backend.Start(0, dataFile);
        System.Environment.SetEnvironmentVariable("GAMESPARKS_URL", "ws://127.0.0.1:" + backend.Port + "/");
        System.Environment.SetEnvironmentVariable("DEVICE_ID", "match-test-" + Guid.NewGuid());
    }

    public void Dispose()
    {
        Engine.Reset();
        backend.Dispose();
        File.Delete(dataFile);
    }

    private static void ToMainMenu()
    {
        Host.Scenes.Register();
        SceneManager.LoadScene(Host.Scenes.Launch);
        // Frames at about the wall clock's pace until the socket is up, as the login waits 10 s for it.
        Assert.True(Engine.RunUntil(() => { System.Threading.Thread.Sleep(20); return GameSparks.Core.GS.Available; }, 9));
        Assert.True(Engine.RunUntil(() => MenuFlowController.Instance != null && MenuFlowController.Instance.CurrentSubMenu == SubMenu.MainMenu && UserDataManager.Instance.ProfileLoaded, 20));
    }

    private string Board()
    {
        var b = UnityEngine.Object.FindObjectOfType<Board>();
        var sb = new System.Text.StringBuilder();
        for (int y = 7; y >= 0; y--)
        {
            for (int x = 0; x < 8; x++)
            {
                var p = b.BoardCells[x, y].OccupyingPiece;
                sb.Append(p == null ? "." : PieceChar(p.GetComponent<PieceBase>()));
            }
            sb.Append('\n');
        }
        return sb.ToString();
    }

    private static string PieceChar(PieceBase p)
    {
        string c = p.Type == PieceType.Knight ? "n" : p.Type.ToString().Substring(0, 1).ToLower();
        return p.IsWhite ? c.ToUpper() : c;
    }

    /// <summary>One player order: a free white piece takes the most valuable enemy in reach, else
    /// the most forward move is played.</summary>
    private static void Order()
    {
        PieceBase best = null;
        BoardCell bestCell = null;
        float bestScore = float.MinValue;
        foreach (PieceBase piece in FlowController.Instance.LocalPlayer.ActiveSet.AllPieces.ToList())
        {
            if (piece == null || piece.IsCoolingDown() || piece.IsMoving || piece.GetComponentInParent<BoardCell>() == null)
            {
                continue;
            }
            piece.OnClick();
            foreach (BoardCell c in piece.PossibleMoves)
            {
                PieceBase enemy = c.OccupyingPiece == null ? null : c.OccupyingPiece.GetComponent<PieceBase>();
                float score = enemy == null ? c.y : enemy.IsWhite ? float.MinValue : enemy.Type == PieceType.King ? 1000 : 100;
                if (score > bestScore)
                {
                    best = piece; bestCell = c; bestScore = score;
                }
            }
            piece.OnClick();
        }
        if (best != null)
        {
            best.OnClick();
            bestCell.OnClick();
        }
    }

    [Fact]
    public void Diag()
    {
        ToMainMenu();
        MenuFlowController.Instance.OnClickOfflineTraining(Host.Assets.Training);
        Assert.True(Engine.RunUntil(() => FlowController.Instance != null && !FlowController.Instance.GamePaused, 40));
        var holder = UnityEngine.Object.FindObjectOfType<ResultHolder>();
        float t = 0;
        while (t < 300 && holder.GetLastResult() != GameResultStatus.win && holder.GetLastResult() != GameResultStatus.loose)
        {
            if (!FlowController.Instance.GamePaused) Order();
            Engine.Run(0.5f); t += 0.5f;
        }
        output.WriteLine("RESULT " + holder.GetLastResult() + " after " + t);
    }
}
