/*
 * Holds the choreography state shared by the scene files: pose buffer a, which Evaluate returns,
 * incoming buffer b, a kind per slot, and the scene clock. Timeline splits time into scenes of
 * sceneLen, cycling through 0, 1 and 2, with the last TRANS seconds blending into the next scene.
 * Palette blends nine values by the same clock.
 */
using System;

namespace FireflySaver {

internal partial class Choreo {
  public float Aspect;
  private Pose[] a = new Pose[0], b = new Pose[0];
  public int[] Kind = new int[0];
  private readonly float dens, sceneLen;

  public Choreo(float aspect, Settings st) { Aspect = aspect; dens = st.DensityScale; sceneLen = st.SceneSeconds; BuildCurves(); }

  public const float CAM_D = 3.0f, BAR = 2.8f;
  const float CYC = 19f, TRANS = 4.5f;
  // size multiplier per kind: lamp body, lamp ball, jar, bulb, bead, bug, rich ball, octa body, octa ball, mini
  static readonly float[] KSIZE = { 0.7f, 0.75f, 0.95f, 1.05f, 0.85f, 0.9f, 0.9f, 0.75f, 0.75f, 0.7f };
  /// <summary>
  /// These weights sum to 1, and PickKind walks them cumulatively; for example, h 0.3 passes 0.26
  /// and lands on kind 1.
  /// </summary>
  static readonly float[] KWEIGHT = { 0.26f, 0.08f, 0.08f, 0.08f, 0.08f, 0.09f, 0.1f, 0.08f, 0.08f, 0.07f };
  public const int KINDS = 10;

  // ---------- helpers ----------
  static float Hash(int i, int salt) { double s = Math.Sin(i * 12.9898 + salt * 78.233) * 43758.5453; return (float)(s - Math.Floor(s)); }
  static float Smooth(float x) { x = Math.Max(0, Math.Min(1, x)); return x * x * (3 - 2 * x); }
  static float Sin(double x) { return (float)Math.Sin(x); }
  static float Cos(double x) { return (float)Math.Cos(x); }
  /// <summary>
  /// The result lies in [0, m); for example, Mod(−1, 19) = 18.
  /// </summary>
  static float Mod(float x, float m) { float r = x % m; return r < 0 ? r + m : r; }
  static float Env(float x) { return x < 0 ? 0f : (Smooth(x / 0.04f) * (float)Math.Exp(-x / 0.2f)); }
  static float Env2(float x) { return x < 0 ? 0f : (Smooth(x / 0.6f) * (float)Math.Exp(-x / 1.1f)); }
  /// <summary>
  /// Gives two pulses per 2.8 s bar, at 0 s and 1.6 s, each rising over 0.6 s and decaying with a
  /// 1.1 s constant.
  /// </summary>
  public static float Beat(float t) { float m = Mod(t, BAR); return 0.9f * Env2(m) + 0.4f * Env2(m - 1.6f); }
  static int PickKind(float h) { float c = 0; for (int k = 0; k < KINDS; k++) { c += KWEIGHT[k]; if (h < c) return k; } return KINDS - 1; }
  static bool Facing(int k) { return k == 0 || k == 7; }
  static bool Upright(int k) { return k == 1 || k == 2 || k == 3 || k == 4 || k == 5 || k == 8; }
  void Ensure(int n) {
    if (a.Length >= n) return;
    // Grows by at least doubling and resizes a, b and Kind together. Kinds come from the index, so
    // a slot keeps its kind, and slot 0 is set to 2.
    int m = Math.Max(n, a.Length * 2);
    Array.Resize(ref a, m); Array.Resize(ref b, m);
    int o = Kind.Length; Array.Resize(ref Kind, m);
    for (int i = o; i < m; i++) Kind[i] = PickKind(Hash(i, 1));
    Kind[0] = 2;
  }

  public void Timeline(double t, out int scene, out float local, out float blend) {
    float S = sceneLen; double cy = t / S;
    scene = (int)Math.Floor(cy) % 3;
    local = (float)(t - Math.Floor(cy) * S);
    // With sceneLen 30, t 88 gives scene 2, local time 28 and blend Smooth(2.5/4.5).
    blend = local > S - TRANS ? Smooth((local - (S - TRANS)) / TRANS) : 0f;
  }
  public float[] Palette(double t) {
    int s; float L, b; Timeline(t, out s, out L, out b);
    float[][] bg = {
      new[] { 0.75f, 1.0f, 0.25f, 0.200f, 0.45f, 1.00f, 0.004f, 0.008f, 0.030f },
      new[] { 1.00f, 0.75f, 0.30f, 0.450f, 0.25f, 0.85f, 0.010f, 0.006f, 0.030f },
      new[] { 0.35f, 1.00f, 0.55f, 0.150f, 0.60f, 0.90f, 0.002f, 0.012f, 0.026f } };
    float[] c = bg[s], d = bg[(s + 1) % 3];
    float[] o = new float[9];
    for (int i = 0; i < 9; i++) o[i] = c[i] + (d[i] - c[i]) * b;
    return o;
  }

  static Curve jarShape;
}

}
