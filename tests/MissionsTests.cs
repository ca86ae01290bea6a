using Xunit;
using Xunit.Abstractions;
public class MissionsTests
{
    readonly ITestOutputHelper o; public MissionsTests(ITestOutputHelper o) { this.o = o; }
    void Show(GameRun run, string step) { run.Until(() => false, 0.5f); o.WriteLine("=== " + step); o.WriteLine(run.Screen()); }
    [Fact]
    public void Scratch()
    {
        using (var run = new GameRun())
        {
            run.LoginAs(100001, "alice-pass");
            o.WriteLine("click " + run.Click("CircleTab")); Show(run, "circle");
            o.WriteLine("click " + run.Click("RankingTab")); var cf = UnityEngine.Object.FindObjectOfType<CircleOfFriend>(); o.WriteLine("group " + cf.checkGroup + " " + cf.rankingList.activeSelf + " " + cf.rankingList.activeInHierarchy+ " " + cf.rankingList.transform.parent.name); for (int i = 0; i < 30; i++) { UnityEngine.Engine.Step(); o.WriteLine(i + " g" + cf.checkGroup + " " + cf.rankingList.activeSelf + cf.newsList.activeSelf); } Show(run, "ranking");
            o.WriteLine("click " + run.Click("PlayerButton")); Show(run, "player");
            foreach (var l in UnityEngine.Debug.Lines) o.WriteLine(l);
        }
    }
}
