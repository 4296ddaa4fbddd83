/*
 * A small float 3D vector with the arithmetic that Curve, Q and the choreography rely on.
 */
using System;

namespace FireflySaver {

internal struct V3 {
  public float X, Y, Z;
  public V3(float x, float y, float z) { X = x; Y = y; Z = z; }
  public static V3 operator +(V3 a, V3 b) { return new V3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
  public static V3 operator -(V3 a, V3 b) { return new V3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
  public static V3 operator *(V3 a, float k) { return new V3(a.X * k, a.Y * k, a.Z * k); }
  /// <summary>
  /// Right-handed: Cross(x, y) gives z.
  /// </summary>
  public static V3 Cross(V3 a, V3 b) { return new V3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X); }
  /// <summary>
  /// A t outside 0..1 extrapolates along the line through a and b.
  /// </summary>
  public static V3 Lerp(V3 a, V3 b, float t) { return a + (b - a) * t; }
  public float Len { get { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); } }
  /// <summary>
  /// Dividing by Len means a zero vector gives NaN components.
  /// </summary>
  public V3 Norm { get { return this * (1f / Len); } }
}

}
