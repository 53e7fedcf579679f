/*
 * World building is checked in the Game scene: where the player lands, the order chunks are queued
 * in, loading chunks ahead on walking, saving and loading blocks, chunk coordinates for negative
 * positions, face meshing and ray stepping. The chunk size of 16 shows in the sums, such as cell y
 * 60 lying in chunk y 3 and chunk z 3 starting at z 48. Most tests run a few frames, set blocks
 * through the World or its cache, and read back blocks, meshes or the queue of chunks to create.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : SceneTest
{
    [Fact]
    public void PlayerLandsAndTheChunksAroundItAreMadeNearestFirst()
    {
        Start("Game", "frames 1");
        Vector3 feet = Player.position;
        // The player lands on the centre of the x = 0 column, on a solid block, with its feet in
        // an empty cell.
        Assert.Equal(0.5f, feet.x);
        Assert.NotEqual(0, World.GetBlock(feet - new Vector3(0, 1, 0)));
        Assert.Equal(0, World.GetBlock(feet));
        // The chunk holding the feet, by dividing y by the chunk size of 16 and rounding.
        Vector3 centre = new Vector3(0, Mathf.RoundToInt(feet.y / 16), 0);
        float[] distances = World.terrainToCreateList.Select(c => (c - centre).sqrMagnitude).ToArray();
        // The queue must be non-empty and ordered by squared distance from that chunk, nearest
        // first.
        Assert.True(distances.Length > 0 && distances.SequenceEqual(distances.OrderBy(d => d)));

        Run("frames 30");
        Assert.Empty(World.terrainToCreateList);
        // GetChunkByLoc gives the chunk's origin in blocks; dividing by Chunk.Size gives its chunk
        // index.
        Chunk ground = World.GetChunkObject(World.Cache.GetChunkByLoc(feet - new Vector3(0, 1, 0)) / Chunk.Size);
        Assert.True(ground.Drawn);
        Assert.NotEmpty(ground.GetComponent<MeshFilter>().mesh.vertices);
    }

    [Fact]
    public void WalkingIntoTheNextChunkQueuesTheNextFace()
    {
        Start("Game", "frames 30");
        NoMobs();
        Flat(12);
        Run("key W down");
        int queued = 0;
        // Polls each frame until walking toward +z has queued new chunks, within 120 frames.
        for (int i = 0; i < 120 && queued == 0; i++)
        {
            Run("frames 1");
            queued = World.terrainToCreateList.Count;
        }
        // The queue fills after z passes 8, and holds 25 chunks, a 5 × 5 face.
        Assert.True(Player.position.z > 8);
        Assert.Equal(25, queued);
        Run("frames 20");
        // Chunk index z = 3 starts at 3 × 16 = 48.
        Assert.Equal(48, World.GetChunkObject(new Vector3(0, 0, 3)).Position.z);
    }

    [Fact]
    public void SavedBlocksComeBackAfterLoadAndRestart()
    {
        Start("Game", "frames 2");
        // At (100, 5, 100) the far block falls in the chunk at 96, 0, 96, since 100 floors to a
        // multiple of 16 at 96.
        Vector3 cell = Player.position + new Vector3(2, 0, 0), far = new Vector3(100, 5, 100);
        World.SetBlock(cell, (byte)BlockType.Bench);
        World.Cache.SetBlock(far, (byte)BlockType.Glass, true);
        Assert.False(File.Exists(Data + "/_chunk_96_0_96"));
        // V saves, writing the far chunk's file.
        Run("key V down", "frames 1", "key V up");
        Assert.True(File.Exists(Data + "/_chunk_96_0_96"));

        // Changed to sand only in memory; L must load glass back from the file.
        World.Cache.SetBlock(far, (byte)BlockType.Sand, false);
        Run("key L down", "frames 1");
        Assert.Equal((int)BlockType.Glass, World.GetBlock(far));

        // A restart on the same Data folder must still show the bench set through World.SetBlock.
        Host.Quit();
        Start("Game", "frames 2");
        Assert.Equal((int)BlockType.Bench, World.GetBlock(cell));
    }

    [Fact]
    public void NegativeCoordinatesFallInTheChunkBelow()
    {
        BlockCache cache = new BlockCache();
        // Chunks floor rather than truncate: x = -1 falls in the chunk at -16 with local x 15, y
        // 15.5 is local 15, and z 16 starts a new chunk at local 0.
        Assert.Equal(new Vector3(-16, 0, 16), cache.GetChunkByLoc(new Vector3(-1, 15.5f, 16)));
        Assert.Equal(new Vector3(15, 15, 0), cache.GetBlockLocInChunk(new Vector3(-1, 15.5f, 16)));
        Assert.Equal(new Vector3(-32, 0, 0), cache.GetChunkByLoc(new Vector3(-17, 0, 0)));
        // Blocks are centred on whole coordinates, so the box for (-3, 2, -5) starts half a unit
        // lower on each axis.
        Assert.Equal(new Vector3(-3.5f, 1.5f, -5.5f), new World().GetBlockBoundingBox(new Vector3(-3, 2, -5)).Min);
    }

    [Fact]
    public void FacesAreDrawnOnlyWhereABlockTouchesAnEmptyCell()
    {
        Start("Game", "frames 30");
        // Cell (4, 60, 4) lies in chunk (0, 3, 0); a lone block shows all 6 faces at 4 vertices
        // each.
        Vector3 cell = new Vector3(4, 60, 4);
        World.SetBlock(cell, (byte)BlockType.Stone);
        Mesh mesh = World.GetChunkObject(new Vector3(0, 3, 0)).GetComponent<MeshFilter>().mesh;
        Assert.Equal(6 * 4, mesh.vertices.Length);
        // A neighbour hides one face of each block: 12 - 2 = 10 faces, 2 triangles each.
        World.SetBlock(cell + Vector3.right, (byte)BlockType.Stone);
        Assert.Equal(10 * 4, mesh.vertices.Length);
        Assert.Equal(10 * 2, mesh.triangles.Length / 3);
        // Set through the cache with false, so DrawChunk is called to rebuild the mesh of chunk
        // (-1, 3, 0).
        World.Cache.SetBlock(new Vector3(-4, 60, 4), (byte)BlockType.Stone, false);
        World.DrawChunk(new Vector3(-4, 60, 4));
        Assert.Equal(6 * 4, World.GetChunkObject(new Vector3(-1, 3, 0)).GetComponent<MeshFilter>().mesh.vertices.Length);
    }

    [Fact]
    public void AFlatRayFromAnyOriginStepsAlongItsAxis()
    {
        Start("Game", "frames 1");
        // A ray along +x from (0.3, 10.7, 0.6) must give 3 cells, each the floor of a point on it,
        // stepping by one in x.
        Vector3[] cells = World.GetCellsOnRay(new Ray(new Vector3(0.3f, 10.7f, 0.6f), Vector3.right), 3).ToArray();
        Assert.Equal(new[] { new Vector3(0, 10, 0), new Vector3(1, 10, 0), new Vector3(2, 10, 0) }, cells);
    }
}
