/*
 * Fills one pose buffer with the scene chosen by id: drifting lanes, a dance of seven columns
 * around a central host, or the quilt. Each scene function calls Ensure before taking its
 * destination array, because Ensure can reallocate a and b. Each one returns how many slots it
 * filled.
 */
using System;

namespace FireflySaver {

internal partial class Choreo {
  int Scene(int id, bool toB, float t, float lt) {
    Pose[] dst = toB ? b : a;
    // Clears the tint over the whole buffer, since only the quilt sets it.
    for (int tk = 0; tk < dst.Length; tk++) dst[tk].Tint = 0;
    if (id == 0) { return SceneLanes(toB, t); }
    return id == 1 ? SceneDance(toB, t) : SceneQuilt(toB, t, lt);
  }

  int SceneLanes(bool toB, float t) {
    float aspect = Aspect;
    float dw = 0.27f * dens;
    float dh = 0.36f * dens;
    int nLanes = (int)Math.Ceiling(2.3f / dw) + 1;
    float Ww = 2 * aspect + 0.9f;
    // With aspect 1.6 and dens 1, this gives 10 lanes of 12 flies over a width of 4.1, so N is
    // 120; the extra 0.9 puts the wraparound beyond ±aspect.
    int perLane = (int)Math.Ceiling(Ww / dh);
    int N = nLanes * perLane;
    Ensure(N);
    Pose[] dst = toB ? b : a;
    V3 Mo = new V3(0.65f * aspect * Sin(0.06 * t + 1), 0.45f * Sin(0.08 * t), 0);
    float wk = 0.28559935f;
    // This is warped time: its rate, 1 + 0.6(1 − cos wk·t), swings between 1 and 2.2 over about 22
    // s, and Bl peaks when the lanes move fastest.
    float tL = t + 0.6f * (t - Sin(wk * t) / wk);
    float Bl = 0.5f - 0.5f * Cos(wk * t);
    for (int L = 0; L < nLanes; L++) {
      float y0 = -1.15f + L * dw;
      float dir = L % 2 == 0 ? 1f : -1f;
      float spd = (0.06f + 0.03f * Hash(L, 3)) * dir;
      float sp = Ww / perLane;
      float amp = 0.18f * Sin(L * 2.1) - 0.08f;
      for (int p = 0; p < perLane; p++) {
        int i = L * perLane + p;
        int k = Kind[i];
        // Wraps each fly into [−Ww/2, Ww/2), so a fly leaving one side re-enters on the other.
        float x0 = Mod(p * sp + tL * spd + Hash(L, 5) * Ww, Ww) - Ww / 2;
        float xW = x0 * 1.4f + L * 1.3f + t * 0.08f;
        float ax = y0 + 0.08f * Sin(xW) + 0.03f * Sin(x0 * 2.7 - L);
        float slp = 0.11f * Cos(xW);
        float ln = Upright(k) ? 0.05f * Sin(t * 0.9 + i * 1.7) : 0.02f * Sin(t * 0.7 + i);
        V3 ph = new V3(x0, ax + ln, amp + 0.10f * Sin(t * 0.3 + i));
        float bt = Beat(t - (ph - Mo).Len * 0.6f);
        ph = ph + new V3(0, 0, 0.06f * bt + 0.05f * Bl);
        Q r;
        // Facing kinds roll with the lane's slope and turn 180° about Y on leftward lanes.
        if (Facing(k)) r = Q.Axis(new V3(0, 0, 1), (float)Math.Atan(slp) * 1.4f * dir) *
           (dir < 0 ? Q.Axis(new V3(0, 1, 0), (float)Math.PI) : Q.Id) *
           Q.Axis(new V3(0, 1, 0), 0.3f * Sin(t * 0.17 + i) * dir) *
           Q.Axis(new V3(1, 0, 0), 0.2f * Sin(t * 0.30 + i));
        else r = Q.Axis(new V3(0, 0, 1), 0.1f * Sin(t * 0.5 + i)) *
           Q.Axis(new V3(0, 1, 0), 0.5f * Sin(t * 0.2 + i));
        dst[i].P = ph; dst[i].R = r; dst[i].S = 0.105f / dens * (1 + 0.05f * bt) * (0.85f + 0.3f * Hash(i, 9));
        dst[i].Glow = 1.2f * bt + 0.3f * Bl; dst[i].Calm = (Facing(k) || Upright(k)) ? 0.8f : 0.5f;
      }
    }
    return N;
  }

  int SceneDance(bool toB, float t) {
    float aspect = Aspect;
    // Keeps at least 8 dancers per column; dens 1 gives 16 per column and N 113.
    int nWm = Math.Max(8, (int)Math.Round(16 / dens));
    int N = 1 + 7 * nWm;
    Ensure(N);
    Pose[] dst = toB ? b : a;
    float bt = Beat(t);
    // host in the middle
    dst[0].P = new V3(0f, -0.6f + 0.01f * Sin(t * 0.4), 0);
    dst[0].R = Q.Axis(new V3(0, 1, 0), -0.25f + 0.12f * Sin(t * 0.2));
    dst[0].S = 0.26f; dst[0].Glow = 0.2f + 0.5f * bt; dst[0].Calm = 1f;
    for (int w = 0; w < 7; w++) {
      // Column centers are evenly spaced: column 3 sits at x 0, and columns 0 and 6 sit at
      // ±0.85(aspect − 0.4).
      float amp = (w - 3f) / 6f * 2f * (aspect - 0.4f) * 0.85f;
      float kw = 0.21f + 0.04f * w, fr = 0.33f + 0.05f * (w % 3);
      for (int m = 0; m < nWm; m++) {
        int i = 1 + w * nWm + m;
        float ph0 = (float)m / nWm * (float)(2 * Math.PI);
        float th = t * 0.9f + ph0;
        V3 P = new V3(amp + 0.38f * Sin(kw * th + w), 0.18f + 0.55f * Sin(fr * th * 1.1 + ph0 * 0.5) + 0.15f * Sin(0.5 * t + w), 0.35f * Sin(0.27 * th + ph0) - 0.2f);
        // This offset is taken 0.05 ahead along th, and only its X and Y steer the heading below.
        V3 Pn = new V3(amp + 0.38f * Sin(kw * (th + 0.05) + w), 0.18f + 0.55f * Sin(fr * (th + 0.05) * 1.1 + ph0 * 0.5) + 0.15f * Sin(0.5 * t + w), P.Z) - new V3(P.X, P.Y, 0);
        int k = Kind[i]; dst[i].P = P;
        // Face the dancer in the direction it travels.
        if (Facing(k)) { float tilt = Math.Max(-0.6f, Math.Min(0.6f, (float)Math.Atan2(Pn.Y, Math.Abs(Pn.X)))); dst[i].R = Q.Axis(new V3(0, 0, 1), Pn.X < 0 ? -tilt : tilt) * Q.Axis(new V3(0, 1, 0), Pn.X < 0 ? (float)Math.PI : 0f); }
        else dst[i].R = Q.Axis(new V3(0, 1, 0), 0.5f * Sin(t * 0.3 + i)) * Q.Axis(new V3(0, 0, 1), 0.15f * Sin(t * 0.5 + i));
        // A narrow band, raised to the 10th power, sweeps along X and brightens the dancers it
        // passes.
        float bs = (float)Math.Pow(0.5 + 0.5 * Math.Sin(P.X * 2.2 - t * 1.6), 10);
        dst[i].S = 0.1f / dens * (0.8f + 0.35f * Hash(i, 9));
        dst[i].Glow = 0.2f + 2.2f * bs + 0.5f * bt; dst[i].Calm = 0.7f;
      }
    }
    return N;
  }
  }
}
