using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ProbeTests : GameTest
{
    readonly ITestOutputHelper o;
    public ProbeTests(ITestOutputHelper o) { this.o = o; }
    static readonly string[] names = { "Idle", "Run", "Fall", "Die", "climb", "jump", "frontflip", "backflip", "wallbackflip" };
    string State(MotionControl mc) { return names.FirstOrDefault(n => Animator.StringToHash(n) == mc.actualState) ?? mc.actualState.ToString(); }
    void Line(string cmd)
    {
        if (!Level.Exists || Level.Instance.Mc == null) { o.WriteLine(cmd); return; }
        var mc = Level.Instance.Mc; var t = Level.Instance.terrain; var st = LevelStats.Instance;
        var ahead = string.Join(",", Enumerable.Range(0, 7).Select(i => t.stayTerrain[CollisionResolver.normalizeStep(mc.stepCorrected + i * (int)mc.direction)] + "/" + t.terrain[CollisionResolver.normalizeStep(mc.stepCorrected + i * (int)mc.direction)]));
        var pts = string.Join(";", UnityEngine.Object.FindObjectsOfType<Bonusator.AbstractBonusPoint>().Select(p => p.info.name + "@" + CollisionResolver.getStep(p.transform.position) + "/" + p.transform.position.y.ToString("F1")));
        o.WriteLine($"{cmd,-28} t={st.time:F2} {State(mc),-9} step={mc.stepCorrected} fl={mc.floor} y={mc.transform.position.y:F1} ahead={ahead} sc={st.score} tot={st.GetTotal()} dead={mc.GetComponent<LifeControl>().dead} ph={st.gamePhase} pts={pts} m={Beldera.Money.MoneyManager.GetMoneyAmount()} rc={LevelStats.Instance.resurectedCounter} ad={PlayerPrefs.GetInt("resurrectAdOnEnd", 0)} can={EndGameController.instance.continueController.CanBeRessurected()} price={EndGameController.instance.continueController.ResurrectionPrice}");
    }
    [Fact]
    public void Probe()
    {
        Engine.Reset();
        Application.persistentDataPath = DataFolder;
        Directory.CreateDirectory(DataFolder);
        File.Copy("/tmp/h5/rd/s1_after0/playerprefs.json", Path.Combine(DataFolder, "playerprefs.json"), true);
        PlayFab.PlayFabServer.AddCoupon("SPRING", "Helmet", "Helmet");
        StartGame();
        foreach (var raw in File.ReadAllLines("/tmp/h5/probe.in"))
        {
            var w = raw.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            if (w[0] == "quit") break;
            if (w[0] == "wait" && Level.Exists)
            {
                float left = float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture);
                while (left > 0.001f) { float d = Math.Min(0.25f, left); Engine.Run(d); left -= d; Line("  .."); }
                continue;
            }
            try { Commands.Run(w); } catch (Exception e) { o.WriteLine("! " + e.Message); }
            if (w[0] == "texts") foreach (var x in Commands.Texts().Where(x => x.StartsWith("Countdown") || x.StartsWith("Total") || x.StartsWith("Coins") || x.StartsWith("Label") || x.StartsWith("ChallengeName") || x.StartsWith("Score"))) o.WriteLine("   " + x);
            Line(raw);
        }
    }
}
