/*
 * Parses each argument as seconds and prints one frame per time through the renderer, using a
 * fixed 16:9 aspect and default settings.
 */
using System;
using System.Globalization;

namespace FireflySaver {

internal static class Program {
  internal static int Main(string[] args) {
    if (args.Length == 0) { Console.Error.WriteLine("usage: FireflySaver SECONDS [SECONDS ...]"); return 2; }
    double[] ts = new double[args.Length];
    // The invariant culture makes "2.5" parse on any locale, and a bad argument returns 2 before
    // any frame is printed.
    for (int i = 0; i < args.Length; i++)
      if (!double.TryParse(args[i], NumberStyles.Float, CultureInfo.InvariantCulture, out ts[i])) { Console.Error.WriteLine("not a time in seconds: " + args[i]); return 2; }
    Choreo c = new Choreo(16f / 9f, new Settings());   // a 16:9 screen, since there is no window
    foreach (double t in ts) Renderer.Draw(c, t);
    return 0;
  }
}

}
