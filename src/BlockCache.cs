using UnityEngine;
using System.Collections.Generic;
using System.IO;

//Holds the world's blocks by chunk: from memory, else from the chunk's file in the data folder,
//else made from the terrain noise, so any cell can be asked
public class BlockCache
{
    //The terrain's surface lies this high, give or take TerrainHeight
    public const int GroundLevel = 16;
    public const int TerrainHeight = 8;

    //True once blocks can be asked
    public bool Started;

    private Dictionary<Vector3, byte[]> chunks = new Dictionary<Vector3, byte[]>();

    //Chunks changed with save set, written by Flush and Save
    private HashSet<Vector3> changedChunks = new HashSet<Vector3>();

    private PerlinNoise perlinNoise = new PerlinNoise();

    public BlockCache()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        Started = true;
    }

    //The data folder as a prefix; files are named prefix + "_" + name
    public static string GetDocumentsPath()
    {
        return Application.persistentDataPath + Path.DirectorySeparatorChar;
    }

    public int GetBlock(Vector3 loc)
    {
        return GetChunk(GetChunkByLoc(loc))[GetIndex(GetBlockLocInChunk(loc))];
    }

    public void SetBlock(Vector3 loc, byte blockType, bool save)
    {
        Vector3 chunkPos = GetChunkByLoc(loc);
        GetChunk(chunkPos)[GetIndex(GetBlockLocInChunk(loc))] = blockType;
        if (save) {
            changedChunks.Add(chunkPos);
        }
    }

    //The blocks of the chunk whose origin is chunkPos, in blocks; index them with GetIndex
    public byte[] GetChunk(Vector3 chunkPos)
    {
        byte[] blocks;
        if (chunks.TryGetValue(chunkPos, out blocks)) {
            return blocks;
        }
        string file = GetChunkFile(chunkPos);
        blocks = File.Exists(file) ? File.ReadAllBytes(file) : Generate(chunkPos);
        chunks[chunkPos] = blocks;
        return blocks;
    }

    public static int GetIndex(Vector3 blockLoc)
    {
        return ((int)blockLoc.x * Chunk.Size + (int)blockLoc.y) * Chunk.Size + (int)blockLoc.z;
    }

    //Writes the chunk to the data folder if it has changed since it was last written
    public void Flush(Vector3 chunkPos)
    {
        if (changedChunks.Remove(chunkPos)) {
            File.WriteAllBytes(GetChunkFile(chunkPos), GetChunk(chunkPos));
        }
    }

    public void Save()
    {
        foreach (Vector3 chunkPos in new List<Vector3>(changedChunks)) {
            Flush(chunkPos);
        }
        Debug.Log("World saved");
    }

    //Forgets the chunks in memory, so they are read again from the data folder
    public void Load()
    {
        chunks.Clear();
        changedChunks.Clear();
        Debug.Log("World loaded");
    }

    //The origin in blocks of the chunk that holds loc, e.g. -1 gives -16
    public Vector3 GetChunkByLoc(Vector3 loc)
    {
        return new Vector3(Mathf.FloorToInt(loc.x) >> Chunk.LogSize << Chunk.LogSize,
                           Mathf.FloorToInt(loc.y) >> Chunk.LogSize << Chunk.LogSize,
                           Mathf.FloorToInt(loc.z) >> Chunk.LogSize << Chunk.LogSize);
    }

    //The position of loc within its chunk, 0 to Size - 1 on each axis
    public Vector3 GetBlockLocInChunk(Vector3 loc)
    {
        return new Vector3(Mathf.FloorToInt(loc.x) & (Chunk.Size - 1),
                           Mathf.FloorToInt(loc.y) & (Chunk.Size - 1),
                           Mathf.FloorToInt(loc.z) & (Chunk.Size - 1));
    }

    //A point on the ground at a fixed place for each team
    public Vector3 GetSpawnPoint(Team team)
    {
        int x = team == Team.Red ? 8 : -8;
        int z = team == Team.Red ? 8 : -8;
        int y = GroundLevel + TerrainHeight * 4;
        while (y > -GroundLevel * 4 && GetBlock(new Vector3(x, y - 1, z)) == (int)BlockType.None) {
            y--;
        }
        return new Vector3(x + 0.5f, y, z + 0.5f);
    }

    private string GetChunkFile(Vector3 chunkPos)
    {
        return GetDocumentsPath() + "_chunk_" + (int)chunkPos.x + "_" + (int)chunkPos.y + "_" + (int)chunkPos.z;
    }

    //Grass on the surface, three dirt under it, then stone
    private byte[] Generate(Vector3 chunkPos)
    {
        byte[] blocks = new byte[Chunk.Size * Chunk.Size * Chunk.Size];
        for (int x = 0; x < Chunk.Size; x++) {
            for (int z = 0; z < Chunk.Size; z++) {
                float noise = perlinNoise.Noise((chunkPos.x + x) / 24f + 0.5f, (chunkPos.z + z) / 24f + 0.5f);
                int surface = GroundLevel + Mathf.RoundToInt(noise * TerrainHeight);
                for (int y = 0; y < Chunk.Size; y++) {
                    int worldY = (int)chunkPos.y + y;
                    BlockType type = worldY > surface ? BlockType.None : worldY == surface ? BlockType.Grass
                        : worldY >= surface - 3 ? BlockType.Dirt : BlockType.Stone;
                    blocks[GetIndex(new Vector3(x, y, z))] = (byte)type;
                }
            }
        }
        return blocks;
    }
}
