/*
 * Choreo options: SceneSeconds sets each scene's length, and a larger DensityScale yields fewer
 * fireflies.
 */
namespace FireflySaver {

internal class Settings {
  public float DensityScale = 1f, SceneSeconds = 33.5f;
}

}
