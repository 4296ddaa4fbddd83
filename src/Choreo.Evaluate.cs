/*
 * Builds each frame's poses. The current scene goes into buffer a. In a scene's last TRANS seconds
 * the next scene goes into b and is merged into a fly by fly. Finish then adds idle spin and
 * per-kind animation.
 */
using System;

namespace FireflySaver {

internal partial class Choreo {
  public int Evaluate(double time, out Pose[] outp, out float swoop) {
    int fs; float lt, blend; Timeline(time, out fs, out lt, out blend);
    float t = (float)time;
    int toS = (fs + 1) % 3;
    float ltA = fs == 2 ? lt + TRANS : 0f;
    // Keeps quilt time continuous: with sceneLen 30, the incoming quilt's ltB runs from 0 to 4.5
    // over local 25.5 to 30, and once the quilt is current, ltA restarts at 4.5.
    float ltB = toS == 2 ? Math.Max(0f, lt - (sceneLen - TRANS)) : 0f;
    int nA = Scene(fs, false, t, ltA);
    swoop = fs == 2 ? SwoopAmount(ltA) * (1 - blend) : 0f;
    if (blend <= 0) { Finish(nA, t); outp = a; return nA; }
    int nB = Scene(toS, true, t, ltB);
    int N = Math.Max(nA, nB); Ensure(N);
    for (int i = 0; i < N; i++) {
      // A slot present in only one scene borrows the other scene's pose and grows from, or shrinks
      // to, zero scale.
      Pose pa = i < nA ? a[i] : b[i], pb = i < nB ? b[i] : a[i];
      float sa = i < nA ? pa.S : 0f, sb = i < nB ? pb.S : 0f;
      // Each fly starts up to 0.35 of the blend late; with Hash 0.5 at blend 0.5, st is
      // Smooth(0.5) = 0.5.
      float st = Smooth((blend - 0.35f * Hash(i, 17)) / 0.65f);
      float arc = Sin(Math.PI * st);
      a[i].P = V3.Lerp(pa.P, pb.P, st) + new V3(0, 0.16f * arc * arc, 0.5f * arc);
      a[i].R = Q.Slerp(pa.R, pb.R, st);
      a[i].S = sa + (sb - sa) * st;
      a[i].Glow = pa.Glow + (pb.Glow - pa.Glow) * st + 0.6f * arc * arc;
      a[i].Calm = pa.Calm + (pb.Calm - pa.Calm) * st;
      float tA = i < nA ? pa.Tint : 0f, tB = i < nB ? pb.Tint : 0f;
      a[i].Tint = st < 0.5f ? TintScale(tA, 1f - 2f * st) : TintScale(tB, 2f * st - 1f);
    }
    Finish(N, t); outp = a; return N;
  }

  static Q Spin(int i, float t) {
    Q s = Q.Axis(new V3(0, 1, 0), 0.32f * Sin(t * (0.4 + 0.3 * Hash(i, 21)) + i)) *
          Q.Axis(new V3(1, 0, 0), 0.10f * Sin(t * (0.36 + 0.26 * Hash(i, 22)) + 2 * i)) *
          Q.Axis(new V3(0, 0, 1), 0.07f * Sin(t * (0.31 + 0.26 * Hash(i, 31)) + 3 * i));
    // Every 12 to 22 second window has a 30% chance of opening with one eased full turn about Y
    // that lasts 3 to 4.5 seconds.
    float period = 12f + 10f * Hash(i, 26);
    float w = t / period + Hash(i, 27) * 7;
    int v = (int)Math.Floor(w);
    float f = w - v;
    int s2 = v * 7919 + i * 31;
    float len = (3f + 1.5f * Hash(s2, 28)) / period;
    if (Hash(s2, 29) < 0.30f && f < len) {
      float sw = 0.5f - 0.5f * Cos(Math.PI * f / len);
      s = s * Q.Axis(new V3(0, 1, 0), sw * (float)(Math.PI * 2) * (Hash(s2, 34) < 0.5f ? -1 : 1));
    }
    return s;
  }
  void Finish(int n, float t) {
    for (int i = 0; i < n; i++) {
      int k = Kind[i];
      float calm = Math.Max(a[i].Calm, 0.3f);
      if (Upright(k) || Facing(k)) calm = Math.Max(calm, 0.75f);
      if (i == 0 && k == 0) calm = 1f;
      // Calm is how far the spin is pulled back toward identity; every fly gets at least 0.3, and
      // calm 1 removes the spin.
      a[i].R = a[i].R * Q.Slerp(Spin(i, t), Q.Id, calm);
      float flk = Hash(i, 61) * 6.28f;
      if (k == 0) a[i].A = Sin(t * 9 + flk);              // lamp
      else if (k == 6) a[i].A = Sin(t * 2.2 + flk);       // rich ball
      else if (k == 2) a[i].A = (float)Math.Max(0, Math.Sin(t * 1.3 + flk));   // jar
      else if (k == 3) a[i].A = Sin(t * 0.7 + flk);       // bulb
      else a[i].A = 0;
    }
  }

  public float KindSize(int k) { return KSIZE[k]; }
}

}
