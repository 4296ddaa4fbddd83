/*
 * A plain data holder: three uint handles, a vertex count and a float.
 */
namespace FireflySaver {
internal class Mesh {
  public uint Vao, Vbo, Ibo;
  public int Verts;
  public float Norm;
}

}
