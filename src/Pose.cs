/*
 * One firefly's state for a frame, filled by Choreo.Evaluate and printed by the renderer.
 */
namespace FireflySaver {

internal struct Pose {
  public V3 P;
  public Q R;
  public float S, Glow, A, Tint, Calm;
}

}
