using System.Linq;
using Xunit;
using Xunit.Abstractions;
public class MailScratch
{
    readonly ITestOutputHelper o; public MailScratch(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void Scratch()
    {
        using (var run = new GameRun())
        {
            run.Server.ClockOffsetMs = 86400000L;
            run.LoginAs(100001, "alice-pass");
            run.Until(() => run.Screen().Contains("ClaimCheckIn"));
            run.Server.ClockOffsetMs = 2 * 86400000L;
            bool done = false;
            NetworkClient.Instance.NetworkRequest("100001", "notice_sign", "{\"type\":2}", b => done = true);
            run.Until(() => done);
            for (int i = 0; i < 3; i++)
            {
                UnityEngine.Engine.Step();
                var cells = UnityEngine.Object.FindObjectsOfType<CheckinsRect>();
                o.WriteLine(cells.Length + " " + string.Join(",", cells.Take(3).Select(c => c.GetHashCode())));
            }
            run.Click("ClaimCheckIn");
            run.Until(() => false, 1);
            o.WriteLine(run.Screen());
            o.WriteLine(string.Join(",", run.Server.State.Player(100001).signs) + " power " + run.Server.State.Player(100001).power);
            lock (UnityEngine.Debug.Lines) foreach (var l in UnityEngine.Debug.Lines) o.WriteLine(l);
        }
    }
}
