using System;
using System.Linq;
using System.Reflection;
using Xunit;

namespace FireflySaver {

public class ChoreoTests {
  /// <summary>
  /// The defaults match Settings' own.
  /// </summary>
  static Choreo New(float dens = 1f, float len = 33.5f) { return new Choreo(16f / 9f, new Settings { DensityScale = dens, SceneSeconds = len }); }
  static int Scene(Choreo c, double t) { int s; float l, b; c.Timeline(t, out s, out l, out b); return s; }
  static void Near(V3 e, V3 v, float tol = 1e-3f) { Assert.True((e - v).Len < tol, $"({v.X}, {v.Y}, {v.Z}) is not ({e.X}, {e.Y}, {e.Z})"); }

  [Fact]
  public void EvaluateGivesEachSceneInTurn() {
    Choreo c = New(); Pose[] p; float sw;
    // lanes: ceil(2.3 / 0.27) + 1 = 10 lanes of ceil((2 * 16/9 + 0.9) / 0.36) = 13
    Assert.Equal(130, c.Evaluate(5, out p, out sw)); Assert.Equal(0, Scene(c, 5)); Assert.Equal(0f, sw);
    Assert.All(p.Take(130), q => Assert.Equal(0f, q.Tint));
    // dance: 1 host + 7 waves of 16
    Assert.Equal(113, c.Evaluate(40, out p, out sw)); Assert.Equal(1, Scene(c, 40));
    // The tolerance covers the host's 0.01 sway.
    Assert.Equal(2, c.Kind[0]); Assert.Equal(0.26f, p[0].S); Near(new V3(0, -0.6f, 0), p[0].P, 0.011f);
    // quilt: 16 x 9 cells; local 5 s is 9.5 s on the quilt's clock, inside the swoop's full span 5.5 .. 13.5
    Assert.Equal(144, c.Evaluate(72, out p, out sw)); Assert.Equal(2, Scene(c, 72)); Assert.Equal(1f, sw);
    Assert.Contains(p.Take(144), q => q.Tint > 0);
  }

  [Fact]
  public void BlendEndsWhereTheNextSceneBegins() {
    Choreo c = New(); Pose[] p; float sw;
    // 2 s before the first switch, mid-blend, the count is max(130, 113).
    Assert.Equal(130, c.Evaluate(31.5, out p, out sw));   // lanes into dance: the larger count
    // 98.5 = 3·33.5 − 2: quilt into lanes, giving max(144, 130).
    Assert.Equal(144, c.Evaluate(98.5, out p, out sw));   // quilt into lanes
    // Just either side of the switch the poses match, so the blend lands exactly on the next
    // scene.
    c.Evaluate(33.5 - 1e-4, out p, out sw); Pose[] end = (Pose[])p.Clone();
    c.Evaluate(33.5 + 1e-4, out p, out sw);
    for (int i = 0; i < 113; i++) { Near(p[i].P, end[i].P); Assert.Equal(p[i].S, end[i].S, 3); }
    for (int i = 113; i < 130; i++) Assert.Equal(0f, end[i].S, 3);   // the lanes' extra fireflies shrink away
  }

  [Fact]
  public void PaletteGivesEachSceneAndBlends() {
    Choreo c = New();
    Assert.Equal(new[] { 0.75f, 1.0f, 0.25f, 0.200f, 0.45f, 1.00f, 0.004f, 0.008f, 0.030f }, c.Palette(5));
    Assert.Equal(0.35f, c.Palette(72)[0]);
    // 2.25 s before a scene ends the blend is Smooth(0.5) = 0.5: halfway to the next, the quilt wrapping to the lanes
    Assert.Equal((0.75f + 1.00f) / 2, c.Palette(33.5 - 2.25)[0], 4);
    Assert.Equal((0.35f + 0.75f) / 2, c.Palette(100.5 - 2.25)[0], 4);
  }

  [Fact]
  public void SettingsAreHonoured() {
    Pose[] p; float sw;
    Assert.True(New(dens: 2f).Evaluate(5, out p, out sw) < New().Evaluate(5, out p, out sw));
    // With 20 s scenes, 25 s already falls in scene 1.
    Assert.Equal(0, Scene(New(), 25)); Assert.Equal(1, Scene(New(len: 20f), 25));
  }

  [Fact]
  public void RotationsFollowTheRules() {
    Q z = Q.Axis(new V3(0, 0, 2), (float)Math.PI / 2), g = Q.Axis(new V3(0.3f, 1f, 0.1f), 0.8f), h = Q.Axis(new V3(1, -0.4f, 0.2f), 0.7f);
    V3 v = new V3(0.2f, -0.5f, 0.9f);
    Near(new V3(0, 1, 0), Choreo.Rot(z, new V3(1, 0, 0)));   // a quarter turn about z takes x to y
    Near(Choreo.Rot(g, Choreo.Rot(h, v)), Choreo.Rot(g * h, v));
    // Quaternion products do not commute.
    Assert.True((Choreo.Rot(h * g, v) - Choreo.Rot(g * h, v)).Len > 0.1f);
    Near(Choreo.Rot(z, v), Choreo.Rot(Q.Slerp(z, h, 0), v));
    Near(Choreo.Rot(h, v), Choreo.Rot(Q.Slerp(z, h, 1), v));
    Near(Choreo.Rot(Q.Axis(new V3(0, 0, 1), (float)Math.PI / 4), v), Choreo.Rot(Q.Slerp(Q.Id, z, 0.5f), v));
    Q nz = new Q(-z.X, -z.Y, -z.Z, -z.W);   // the same turn: the shorter arc runs from the identity the same way
    Near(Choreo.Rot(Q.Axis(new V3(0, 0, 1), (float)Math.PI / 4), v), Choreo.Rot(Q.Slerp(Q.Id, nz, 0.5f), v));
  }

  [Fact]
  public void CurveWalksTheClosedOutline() {
    New();   // builds the jar outline
    // Read through reflection because jarShape is private and static.
    Curve jar = (Curve)typeof(Choreo).GetField("jarShape", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    Near(new V3(0, 1.02f * 0.92f, 0), jar.At(0));
    Near(new V3(0, -0.97f * 0.92f, 0), jar.At(0.5f));   // the bottom centre, by the outline's symmetry
    Near(jar.At(0.5f), jar.At(1.5f)); Near(jar.At(0.5f), jar.At(-0.5f));
    Curve sq = new Curve(new[] { 0f, 0f, 1f, 0f, 1f, 1f, 0f, 1f }, 2f, 0.5f);
    // Perimeter 8: 0.375 is 3 units along, the middle of the side from (2,0) to (2,2).
    Near(new V3(2, 1, 0.5f), sq.At(0.375f));
    Near(new V3(0, 1, 0.5f), sq.At(0.875f));   // on the closing side
  }
}

}
