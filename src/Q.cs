/*
 * Quaternion math for rotations: building one from an axis and angle, composing two, and spherical
 * interpolation between them.
 */
using System;

namespace FireflySaver {

// quaternion, W the scalar part
internal struct Q {
  public float X, Y, Z, W;
  public Q(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
  public static readonly Q Id = new Q(0, 0, 0, 1);
  /// <summary>
  /// The axis is normalised here, so its length does not matter, and the half angle yields a unit
  /// quaternion.
  /// </summary>
  public static Q Axis(V3 ax, float ang) { V3 n = ax.Norm * (float)Math.Sin(ang / 2); return new Q(n.X, n.Y, n.Z, (float)Math.Cos(ang / 2)); }
  /// <summary>
  /// Hamilton product: a * b applies b first and then a, as the tests check with Choreo.Rot.
  /// </summary>
  public static Q operator *(Q a, Q b) {
    return new Q(a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y, a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
                 a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W, a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
  }
  public static Q Slerp(Q a, Q b, float t) {
    float d = a.X * b.X + a.Y * b.Y + a.Z * b.Z + a.W * b.W, sg = d < 0 ? -1f : 1f, ka = 1 - t, kb = t;
    d *= sg;   // shorter arc
    // When the inputs are nearly parallel (dot at least 0.9995), the linear weights 1 - t and t
    // are kept, so there is no division by a tiny sine. The result is renormalised below in either
    // case.
    if (d < 0.9995f) { double th = Math.Acos(d), sn = Math.Sin(th); ka = (float)(Math.Sin((1 - t) * th) / sn); kb = (float)(Math.Sin(t * th) / sn); }
    // Because d was already made positive, flipping kb's sign negates b. q and -q are the same
    // rotation.
    kb *= sg;
    Q r = new Q(ka * a.X + kb * b.X, ka * a.Y + kb * b.Y, ka * a.Z + kb * b.Z, ka * a.W + kb * b.W);
    float l = (float)Math.Sqrt(r.X * r.X + r.Y * r.Y + r.Z * r.Z + r.W * r.W);
    return new Q(r.X / l, r.Y / l, r.Z / l, r.W / l);
  }
}

}
