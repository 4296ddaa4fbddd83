using System;

namespace FireflySaver {

// closed outline through x,y pairs, the last joined back to the first; At(u) walks it by length
internal class Curve {
  readonly V3[] p;
  readonly float[] d;   // length along the outline up to each point
  public Curve(float[] xy, float scale, float z) {
    // Point n repeats point 0 to close the loop, and d[n] is the whole perimeter.
    int n = xy.Length / 2; p = new V3[n + 1]; d = new float[n + 1];
    for (int i = 0; i <= n; i++) { p[i] = new V3(xy[2 * (i % n)] * scale, xy[2 * (i % n) + 1] * scale, z); if (i > 0) d[i] = d[i - 1] + (p[i] - p[i - 1]).Len; }
  }
  public V3 At(float u) {
    // `u` wraps into 0..1, so negative values and values of 1 or more are fine.
    float s = (u - (float)Math.Floor(u)) * d[p.Length - 1];
    int i = 1; while (i < p.Length - 1 && d[i] < s) i++;
    return V3.Lerp(p[i - 1], p[i], (s - d[i - 1]) / (d[i] - d[i - 1]));
  }
}

}
