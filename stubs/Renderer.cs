// Stand-in for the screensaver's OpenGL renderer: it prints each frame as text instead of drawing it.
using System;
using System.Globalization;

namespace FireflySaver {

internal static class Renderer {
  static string F(string f, params object[] v) { return string.Format(CultureInfo.InvariantCulture, f, v); }
  public static void Draw(Choreo c, double t) {
    Pose[] p; float sw; int n = c.Evaluate(t, out p, out sw);
    int s; float lt, bl; c.Timeline(t, out s, out lt, out bl);
    Console.WriteLine(F("t {0:0.###} scene {1} local {2:0.###} blend {3:0.###} swoop {4:0.###} fireflies {5} beat {6:0.###} palette {7}",
      t, s, lt, bl, sw, n, Choreo.Beat((float)t), string.Join(" ", Array.ConvertAll(c.Palette(t), x => F("{0:0.###}", x)))));
    for (int i = 0; i < n; i++)
      Console.WriteLine(F("{0} kind {1} size {2:0.###} P {3:0.###} {4:0.###} {5:0.###} S {6:0.###} glow {7:0.###} A {8:0.###} tint {9:0.###}",
        i, c.Kind[i], c.KindSize(c.Kind[i]), p[i].P.X, p[i].P.Y, p[i].P.Z, p[i].S, p[i].Glow, p[i].A, p[i].Tint));
  }
}

}
