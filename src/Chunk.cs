using UnityEngine;
using System.Collections.Generic;

//A cube of Size blocks on each side, drawn as one mesh of the block faces that touch an empty cell
public class Chunk : MonoBehaviour
{
    public const int Size = 16;
    public const int LogSize = 4;

    //Origin of the chunk, in blocks
    public Vector3 Position;

    public bool Drawn;

    private World world;
    private byte[] blocks;

    //The six neighbouring cells, and for each face its four corners, turning outwards
    private static readonly Vector3[] directions = new Vector3[] {
        Vector3.up, Vector3.down, Vector3.forward, Vector3.back, Vector3.right, Vector3.left
    };
    private static readonly Vector3[][] faces = new Vector3[][] {
        new Vector3[] { new Vector3(0, 1, 0), new Vector3(0, 1, 1), new Vector3(1, 1, 1), new Vector3(1, 1, 0) },
        new Vector3[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 0, 1), new Vector3(0, 0, 1) },
        new Vector3[] { new Vector3(1, 0, 1), new Vector3(1, 1, 1), new Vector3(0, 1, 1), new Vector3(0, 0, 1) },
        new Vector3[] { new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0), new Vector3(1, 0, 0) },
        new Vector3[] { new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(1, 1, 1), new Vector3(1, 0, 1) },
        new Vector3[] { new Vector3(0, 0, 1), new Vector3(0, 1, 1), new Vector3(0, 1, 0), new Vector3(0, 0, 0) }
    };

    void Awake()
    {
        world = GameObject.Find("World").GetComponent<World>();
    }

    void Start()
    {
        GetComponent<Renderer>().material.SetTexture("_MainTex", world.GetGroundTexture());
    }

    //Reads the chunk's blocks from the world's cache
    public void Populate(Vector3 position)
    {
        Position = position;
        blocks = world.Cache.GetChunk(position);
        Drawn = false;
    }

    public void DePopulate()
    {
        blocks = null;
        Drawn = false;
    }

    public void Clear()
    {
        GetComponent<MeshFilter>().mesh.Clear();
        Drawn = false;
    }

    //First draw after Populate; the neighbours' borders are redrawn as well
    public void Draw()
    {
        Draw(false);
        Vector3 chunkLoc = Position / Size;
        foreach (Vector3 direction in directions) {
            world.EnqueueIfDrawn(chunkLoc + direction);
        }
    }

    //Builds the mesh; redraw draws it again when it is already drawn
    public void Draw(bool redraw)
    {
        if (blocks == null || (Drawn && !redraw)) {
            return;
        }
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        List<Vector2> uvs = new List<Vector2>();
        Rect[] blockUVs = world.GetUVs();

        for (int x = 0; x < Size; x++) {
            for (int y = 0; y < Size; y++) {
                for (int z = 0; z < Size; z++) {
                    Vector3 cell = new Vector3(x, y, z);
                    byte block = blocks[BlockCache.GetIndex(cell)];
                    if (block == (byte)BlockType.None) {
                        continue;
                    }
                    for (int f = 0; f < directions.Length; f++) {
                        if (GetBlock(cell + directions[f]) != (int)BlockType.None) {
                            continue;
                        }
                        int first = vertices.Count;
                        foreach (Vector3 corner in faces[f]) {
                            vertices.Add(cell + corner);
                        }
                        triangles.AddRange(new int[] { first, first + 1, first + 2, first, first + 2, first + 3 });
                        Rect uv = blockUVs[block];
                        uvs.Add(new Vector2(uv.x, uv.y));
                        uvs.Add(new Vector2(uv.x, uv.y + uv.height));
                        uvs.Add(new Vector2(uv.x + uv.width, uv.y + uv.height));
                        uvs.Add(new Vector2(uv.x + uv.width, uv.y));
                    }
                }
            }
        }

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uvs.ToArray();
        Drawn = true;
    }

    //A cell of this chunk, or of a neighbour through the world's cache
    private int GetBlock(Vector3 cell)
    {
        if (cell.x >= 0 && cell.x < Size && cell.y >= 0 && cell.y < Size && cell.z >= 0 && cell.z < Size) {
            return blocks[BlockCache.GetIndex(cell)];
        }
        return world.GetBlock(Position + cell);
    }
}
