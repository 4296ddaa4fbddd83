/*
 * Builds the quilt scene, where each fly has two poses. One sits on a flat grid showing a
 * crescent, a halo and twinkling background cells. The other lies on one of three strands that
 * follow a closed loop, which morphs into the mirrored jar outline. In each 19 second cycle the
 * flies ease from grid to strands and back, and SwoopAmount reports that timing as one 0 to 1
 * value. BuildCurves must run before Loop reads jarShape.
 */
using System;
using System.Collections.Generic;

namespace FireflySaver {

internal partial class Choreo {
  static void BuildCurves() {
    if (jarShape != null) return;
    // right half of the jar outline from top to bottom, mirrored for the left half
    float[] up = {
      0f,1.02f, 0.36f,1.02f, 0.38f,0.98f, 0.38f,0.8f, 0.36f,0.76f, 0.42f,0.66f, 0.58f,0.5f, 0.62f,0.3f, 0.62f,-0.85f, 0.58f,-0.95f, 0f,-0.97f
    };
    var pts = new List<float>(up);
    // The 11 outline points are mirrored from index 9 down to 1, skipping the top and bottom
    // points on the axis, which gives 20 points in all.
    int half = up.Length / 2 - 2;
    for (int i = half; i >= 1; i--) { pts.Add(-up[2 * i]); pts.Add(up[2 * i + 1]); }
    jarShape = new Curve(pts.ToArray(), 0.92f, 0f);
  }

  /// <summary>
  /// Rotates v by unit quaternion q as v + 2w(u×v) + u×(2u×v), where u is the vector part.
  /// </summary>
  public static V3 Rot(Q q, V3 v) { V3 u = new V3(q.X, q.Y, q.Z); V3 uv = V3.Cross(u, v) * 2f; return v + uv * q.W + V3.Cross(u, uv); }
  static V3 Loop(float th, float morph, float t) {
    float s = Sin(th), c = Cos(th);
    V3 lemn = new V3(1.55f * c, 0.62f * s * (1 + 0.2f * Sin(2 * th + t * 0.6)) + 0.1f * Sin(3 * th - t * 0.8), 0.42f * Sin(2 * th) + 0.15f * Cos(3 * th + t * 0.5));
    V3 P = jarShape.At(th / (float)(2 * Math.PI));
    V3 jar = new V3(P.X, P.Y, 0.12f * Sin(3 * th));
    // Morph 0 gives the wobbling loop and morph 1 gives the jar outline; as morph rises, the tilt
    // fades and the Y sway grows.
    V3 L = V3.Lerp(lemn, jar, morph);
    Q tr = Q.Axis(new V3(0.3f, 1f, 0.1f), 0.3f * Sin(t * 0.17) * (1 - 0.7f * morph)) *
           Q.Axis(new V3(1, 0, 0), 0.2f * Sin(t * 0.13 + 1) * (1 - 0.7f * morph)) *
           Q.Axis(new V3(0, 1, 0), 0.3f * Sin(t * 0.5) * morph);
    return Rot(tr, L);
  }
  /// <summary>
  /// Stays zero until 8 s into the cycle, then eases to 1 by 10.5 s.
  /// </summary>
  static float Morph(float c) { return c < 8f ? 0f : (c < 10.5f ? Smooth((c - 8f) / 2.5f) : 1f); }

  public float SwoopAmount(float lt) {
    float ct = Mod(lt, CYC);
    return ct < 2.5f ? 0f : (ct < 5.5f ? Smooth((ct - 2.5f) / 3f) :
                            (ct < 13.5f ? 1f : (ct < 16.5f ? 1f - Smooth((ct - 13.5f) / 3f) : 0f)));
  }

  int SceneQuilt(bool toB, float t, float lt) {
    float aspect = Aspect;
    const float dh = 1.0f;
    float dw = 0.235f * dens;
    // With aspect 1.6 and dens 1, this gives dw 0.235, nx 14, ny 9, N 126 and cols 42.
    int nx = (int)Math.Ceiling(2 * aspect / dw), ny = (int)Math.Ceiling(2 * dh / dw), N = nx * ny;
    Ensure(N); Pose[] dst = toB ? b : a;

    int cols = (N + 3 - 1) / 3;
    float ct = Mod(lt, CYC), mk = Morph(ct);
    float PP = (float)Math.Sqrt(aspect * aspect + dh * dh);   // max grid radius
    for (int i = 0; i < N; i++) {
      int ix = i % nx, iy = i / nx;
      V3 h = new V3((ix - (nx - 1) * 0.5f) * dw, (iy - (ny - 1) * 0.5f) * dw, 0);
      float u = h.Len / PP;                       // 0 center .. 1 edge
      int ch = MoonCell(h, t);
      bool moon = ch > 0;
      bool bg0 = ch == 0 && Hash(i, 61) > 0.86f;

      // The beat lags 0.6 s per unit of distance from the center, so pulses ripple outward.
      float bt = Beat(t - h.Len * 0.6f);
      // flat screen grid
      float wu = (h.X + aspect) / (2 * aspect), s6 = wu * 6 - t * 1.0f + h.Y * 1.7f;
      float z = Sin(s6), s2 = Cos(s6);
      float twk = bg0 ? (float)Math.Pow(0.5 + 0.5 * Math.Sin(t * 1.6 + Hash(i, 12) * 40), 4) : 0;
      int k0 = Kind[i];
      // The tint code is 2 × class + 0.85: crescent 2.85, halo 4.85, plain background 6.85 and
      // twinkling cell 8.85.
      Pose pp = new Pose {
        P = h + new V3(0, 0.02f * z, (moon ? 0.12f : 0) + 0.08f * z + 0.05f * bt),
        R = Q.Axis(new V3(0, 1, 0), -0.30f * s2 + (Facing(k0) ? 0.35f : 0)) *
            Q.Axis(new V3(1, 0, 0), 0.1f * Sin(t * 0.5 + i)),
        S = 0.105f / dens * (moon ? 1.04f + 0.08f * bt : 0.92f + 0.12f * twk),
        Glow = moon ? 0.45f + 0.5f * bt : 0.15f + 0.9f * twk, A = 0,
        Tint = 2f * (moon ? (ch == 2 ? 2f : 1f) : (bg0 ? 4f : 3f)) + 0.85f
      };
      int ci = i % 3, cz = i / 3;
      float th = cz / (float)cols * 2 * (float)Math.PI + t * 0.16f;
      V3 Pc = Loop(th, mk, t);
      V3 tg = (Loop(th + 0.01f, mk, t) - Pc).Norm;
      V3 nm = V3.Cross(tg, new V3(0, 0, 1)).Norm, bn = V3.Cross(tg, nm);
      // Strands 0 and 1 wind half a turn apart around the centerline, with a radius of 0.18 that
      // narrows to 0.03 at full morph; strand 2 stays on the centerline.
      if (ci < 2) { float twist = th * 6 + t * 0.8f + ci * 3.14159f; Pc = Pc + (nm * Cos(twist) + bn * Sin(twist)) * (0.18f - 0.15f * mk); }
      Pose sp = new Pose { P = new V3(Pc.X * 1.05f, Pc.Y, Pc.Z - 0.15f) };
      if (Facing(k0)) { float tilt = Math.Max(-0.6f, Math.Min(0.6f, (float)Math.Atan2(tg.Y, Math.Abs(tg.X)))); sp.R = Q.Axis(new V3(0, 0, 1), tg.X < 0 ? -tilt : tilt) * Q.Axis(new V3(0, 1, 0), tg.X < 0 ? (float)Math.PI : 0f); }
      else sp.R = Q.Axis(new V3(0, 0, 1), -0.2f * (float)Math.Atan2(tg.Y, tg.X) * (1 - mk)) * Q.Axis(new V3(0, 1, 0), 0.4f * Sin(th * 2 + t * 0.4)) * Q.Axis(new V3(1, 0, 0), 0.15f * Sin(t * 0.5 + i));
      sp.S = (ci < 2 ? 0.12f : 0.105f) * (1 - 0.28f * mk) / dens;
      sp.Glow = 0.35f + 0.65f * (float)Math.Pow(0.5 + 0.5 * Math.Sin(th * 4 - t * 1.6 + ci), 4);
      sp.A = 0; sp.Tint = 0;

      float st;
      // The outward move starts 2.5 s into the cycle, with center cells first and edge cells up to
      // 1.4 s later. The return starts at 13.5 s with a random lag of up to 1.3 s.
      if (ct < 2.5f) st = 0; else if (ct < 13.5f) st = Smooth((ct - 2.5f - 1.4f * u) / 1.6f); else st = 1 - Smooth((ct - 13.5f - 1.3f * Hash(i, 13)) / 1.7f);
      dst[i].P = V3.Lerp(pp.P, sp.P, st) + new V3(0, 0, 0.6f * Sin(Math.PI * st));
      dst[i].R = Q.Slerp(pp.R, sp.R, st);
      dst[i].S = pp.S + (sp.S - pp.S) * st;
      dst[i].Glow = pp.Glow + (sp.Glow - pp.Glow) * st;
      dst[i].Calm = 0.5f;
      dst[i].Tint = TintScale(pp.Tint, 1 - st);
    }
    return N;
  }

  /// <summary>
  /// Treats w as 2 × index + weight and scales only the weight, by k clamped to 0..1. For example,
  /// 2.85 with k 0.5 gives 2.425, and any w below 2 gives 0.
  /// </summary>
  public static float TintScale(float w, float k) { float o = (float)Math.Floor(w / 2f); return o > 0 ? o * 2f + (w - o * 2f) * Math.Max(0f, Math.Min(1f, k)) : 0f; }
  static int MoonCell(V3 u, float t) {
    float r1 = (float)Math.Sqrt((u.X + 0.05f) * (u.X + 0.05f) + u.Y * u.Y);
    float r2 = (float)Math.Sqrt((u.X - 0.42f) * (u.X - 0.42f) + (u.Y - 0.18f) * (u.Y - 0.18f));
    if (r1 < 0.92f && r2 >= 0.8f) return 1;      // bright crescent cell
    if (r1 < 0.92f && r2 < 0.8f && r2 > 0.68f) return 2;   // faint halo
    return 0;
  }
}

}
