/*
 * Runs Program.Main with the console captured, then checks the printed frames and the rejection of
 * bad arguments.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace FireflySaver {

public class ProgramTests {
  static (int, string[], string) Run(params string[] args) {
    TextWriter o = Console.Out, e = Console.Error; StringWriter so = new StringWriter(), se = new StringWriter();
    // The original writers are restored in finally, so later tests write to the real console even
    // if Main throws.
    Console.SetOut(so); Console.SetError(se);
    try { return (Program.Main(args), so.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries), se.ToString()); }
    finally { Console.SetOut(o); Console.SetError(e); }
  }

  [Fact]
  public void MainPrintsAFrameForEachTime() {
    var (rc, lines, _) = Run("5", "40");
    Assert.Equal(0, rc);
    Assert.StartsWith("t 5 scene 0 ", lines[0]); Assert.Contains(" fireflies 130 ", lines[0]);
    Assert.StartsWith("t 40 scene 1 ", lines[131]); Assert.Contains(" fireflies 113 ", lines[131]);
    // Each time prints a header plus one line per firefly: 1 + 130 for t = 5, then 1 + 113 for t =
    // 40.
    Assert.Equal(1 + 130 + 1 + 113, lines.Length);
    // The second frame's first firefly is the dance's host: kind 2, size 0.95, at 0, -0.6.
    Assert.StartsWith("0 kind 2 size 0.95 P 0 -0.6", lines[132]);
  }

  [Fact]
  public void MainRefusesWhatIsNotATime() {
    var (rc, lines, err) = Run("5", "soon");
    Assert.Equal(2, rc); Assert.Empty(lines); Assert.Equal("not a time in seconds: soon", err.Trim());
    Assert.Equal(2, Run().Item1);
  }
}

}
