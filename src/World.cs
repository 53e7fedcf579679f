/*
 * Keeps a cube of chunks around the player and reuses a fixed set of chunk objects as the player
 * moves. Start creates (2d+1)^3 chunk objects, with d taken from the quality setting, and stores
 * each in a slot picked by GetCachedChunkPos, which wraps chunk coordinates modulo 2d+1. Update
 * turns coordinates from terrainToCreateList into rebuilt chunks within a time budget, then
 * redraws one chunk per frame from TerrainToDrawQueue once nothing waits to be created. Block
 * edits go through the BlockCache, rebuild their chunk at once and queue neighbours that share the
 * edited face.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//Sets up the world and handles generation of terrain
public class World : MonoBehaviour
{

    public GameObject ChunkPrefab;
    public static string[] Maps = new string[] { "Facility", "City", "Permafrost", "Bazaar", "TwoFort" };
    /// <summary>
    /// Update does nothing until the cache reports Started; V saves it and L loads it.
    /// </summary>
    public BlockCache Cache;
    public Texture2D[] Textures;
    public Material[] SkyBoxes;
    private Texture2D groundTexture;
    /// <summary>
    /// Rectangles of each entry of Textures inside groundTexture, in the same order, as
    /// PackTextures returns them in Start.
    /// </summary>
    private Rect[] groundUVs;

    //These are changeable variables where it is easy to get two confused, if you are generation the worlds horizontal size change this.
    //Default should be 4, or else everything breaks
    private int chunkLoadDistance = 4;

    //This one is for the vertical size and should normally be 2
    private int chunkLoadDistanceY = 2;
	
    //Parent of all of the chunks that are generated
    private Chunk[,,] chunks;
	
    //Used to decide if we have moved the player from the last update and should generate more terrain
    private Vector3 currentPos;
	
    //The location last time we generated chunks
    private Vector3 lastPos = Vector3.zero;
	
    //List of chunks that need to be created
    public List<Vector3> terrainToCreateList = new List<Vector3>();
	
    //List of chunks that need to be drawn
    public Queue<Vector3> TerrainToDrawQueue = new Queue<Vector3>();
	
    //Terrain noise algorithm
    private PerlinNoise perlinNoise;
	
    //If the initial load of chunks is complete
    private bool initialLoad = false;
	
    /// <summary>
    /// Null until Start has packed the textures.
    /// </summary>
    public Rect[] GetUVs() {
        return groundUVs;
    }

    /// <summary>
    /// Null before Start; afterwards it is the atlas packed from Textures.
    /// </summary>
    public Texture2D GetGroundTexture() {
        return groundTexture;
    }
	
    //Initialize vars and generate world
    void Start()
    {
        // Quality sets the load radius d in chunks, with far clip and fog end: High gives 6, Low
        // gives 2, any other value gives 4; case order doesn't matter, since the switch matches by
        // value.
        int quality = PlayerPrefs.GetInt("Quality");
        switch ((GraphicsQuality)quality)
        {
            case GraphicsQuality.High:
                chunkLoadDistance = 6;
                Camera.main.farClipPlane = 120.0f;
                RenderSettings.fogEndDistance = 120;
                break;
            default:
                chunkLoadDistance = 4;
                Camera.main.farClipPlane = 60.0f;
                RenderSettings.fogEndDistance = 80;
                break;
            case GraphicsQuality.Low:
                chunkLoadDistance = 2;
                Camera.main.farClipPlane = 30.0f;
                RenderSettings.fogEndDistance = 20;
                break;
        }

        networkManager = GameObject.Find("Network Manager").GetComponent<NetworkManager>();
        // The vertical radius follows the horizontal one, so the loaded region is a cube with
        // sides of 2d+1 chunks.
        chunkLoadDistanceY = chunkLoadDistance;
        Cache = new BlockCache();
        perlinNoise = new PerlinNoise();
        chunks = new Chunk[chunkLoadDistance * Chunk.Size * 2, chunkLoadDistanceY * Chunk.Size * 2, chunkLoadDistance * Chunk.Size * 2];
        currentPos = new Vector3(0, 0, 0);
        // Centred on chunk origin: for d=4 each loop runs from -4 to 4, making 9×9×9 = 729 chunk
        // objects, each placed at its coordinate times Chunk.Size; their content comes later
        // through terrainToCreateList.
        int x1 = Mathf.RoundToInt(currentPos.x) - chunkLoadDistance;
        int x2 = Mathf.RoundToInt(currentPos.x) + chunkLoadDistance;
        int y1 = Mathf.RoundToInt(currentPos.y) - chunkLoadDistanceY;
        int y2 = Mathf.RoundToInt(currentPos.y) + chunkLoadDistanceY;
        int z1 = Mathf.RoundToInt(currentPos.z) - chunkLoadDistance;
        int z2 = Mathf.RoundToInt(currentPos.z) + chunkLoadDistance;
        Debug.Log("Initial Generation from " + new Vector3(x1, y1, z1) + " to " + new Vector3(x2, y2, z2));
        for (int x = x1; x <= x2; x++)
        {
            for (int y = y1; y <= y2; y++)
            {
                for (int z = z1; z <= z2; z++)
                {
                    GameObject chunk = (GameObject)Instantiate(ChunkPrefab, new Vector3(x * Chunk.Size, y * Chunk.Size, z * Chunk.Size), Quaternion.identity);
                    chunk.name = "TerrainChunk (" + x + ", " + y + ", " + z + ")";
                    // Any 2d+1 consecutive coordinates have distinct remainders modulo 2d+1, so
                    // each object gets a slot of its own.
                    byte[] pos = GetCachedChunkPos(x, y, z);
                    chunks[pos[0], pos[1], pos[2]] = chunk.GetComponent<Chunk>();
                }
            }
        }
        // lastPos is set to the player's chunk so the first Update sees no boundary crossing.
        GetCurrentPos();
        lastPos = currentPos;

        groundTexture = new Texture2D(2048, 2048);
        groundTexture.anisoLevel = 9;
        // Packs all Textures into one atlas of at most 2048 pixels with no padding.
        groundUVs = groundTexture.PackTextures(Textures, 0, 2048);
    }

    /// <summary>
    /// Takes chunk coordinates and returns the object in that slot, whose Position can belong to
    /// another coordinate with the same remainder until CreateTerrain moves it.
    /// </summary>
    public Chunk GetChunkObject(Vector3 loc)
    {
        byte[] pos = GetCachedChunkPos(loc.x, loc.y, loc.z);
        return chunks[pos[0], pos[1], pos[2]];
    }

    //Get cached chunk array index from world location
    private byte[] GetCachedChunkPos(float x, float y, float z)
    {
        byte[] ret = new byte[3];
        int length = chunkLoadDistance * 2 + 1;
        int lengthY = chunkLoadDistanceY * 2 + 1;
        // Wraps each coordinate into 0..length-1, negatives included: with d=4 length is 9, so
        // x=10 gives 1, x=-1 gives (9-1)%9 = 8, and x=-9 gives (9-0)%9 = 0, the outer % turning 9
        // into 0.
        ret[0] = (byte)(x < 0 ? (length - (-x % length)) % length : x % length);
        ret[1] = (byte)(y < 0 ? (lengthY - (-y % lengthY)) % lengthY : y % lengthY);
        ret[2] = (byte)(z < 0 ? (length - (-z % length)) % length : z % length);
        return ret;
    }

    //Update world
    void Update()
    {
        if (!Cache.Started) {
            return;
        }
        if (Input.GetKeyDown(KeyCode.V)) {
            Cache.Save();
        }

        if (Input.GetKeyDown(KeyCode.L)) {
            Cache.Load();
        }
        GetCurrentPos();
        // Creation is time-sliced: entries are taken from the front until about 16 ms of real time
        // are used, and at least one is taken per frame while any remain, so a long list spreads
        // over many frames.
        float startTime = Time.realtimeSinceStartup;
        while (terrainToCreateList.Count > 0 && Time.realtimeSinceStartup - startTime < 0.016f)
        {
            Vector3 loc = terrainToCreateList[0];
            terrainToCreateList.RemoveAt(0);
            CreateTerrain(loc);
        }

        // Redraws wait until nothing is pending creation, then one queued chunk is drawn per
        // frame; a queued coordinate is looked up by slot, so whatever chunk occupies that slot
        // gets drawn.
        if (terrainToCreateList.Count == 0)
        {
            if (TerrainToDrawQueue.Count > 0)
            {
                Vector3 loc = TerrainToDrawQueue.Dequeue();
                byte[] pos = GetCachedChunkPos(Mathf.RoundToInt(loc.x), Mathf.RoundToInt(loc.y), Mathf.RoundToInt(loc.z));
                GameObject chunk = chunks[pos[0], pos[1], pos[2]].gameObject;
                chunk.GetComponent<Chunk>().Draw(true);
            }
        }

        // On a chunk boundary crossing, only the face of the ring on the side moved towards is
        // queued, at the new centre plus the load distance. A jump of more than one chunk still
        // queues just one face.
        if (currentPos != lastPos)
        {
            // Both positions are rounded chunk coordinates, so diff counts chunks. Moving from x=3
            // to x=4 with d=4 queues the x=8 face, whose slot 8 held x=-1, which has just left the
            // range.
            Vector3 diff = currentPos - lastPos;
            int x = Mathf.RoundToInt(diff.x);
            int y = Mathf.RoundToInt(diff.y);
            int z = Mathf.RoundToInt(diff.z);
            if (x != 0) {
                for (int i = Mathf.RoundToInt(lastPos.y) + chunkLoadDistanceY; i >= lastPos.y - chunkLoadDistanceY; i--) {
                    for (int j = Mathf.RoundToInt(lastPos.z) - chunkLoadDistance; j <= lastPos.z + chunkLoadDistance; j++) {
                        // New entries are appended without SortTerrainList, so they are created in
                        // loop order after anything still pending.
                        terrainToCreateList.Add(new Vector3(currentPos.x + chunkLoadDistance * x, i, j));
                    }
                }
            }

            if (y != 0) {
                for (int j = Mathf.RoundToInt(lastPos.z) - chunkLoadDistance; j <= lastPos.z + chunkLoadDistance; j++) {
                    for (int k = Mathf.RoundToInt(lastPos.x) - chunkLoadDistance; k <= lastPos.x + chunkLoadDistance; k++) {
                        terrainToCreateList.Add(new Vector3(k, currentPos.y + chunkLoadDistanceY * y, j));
                    }
                }
            }

            if (z != 0) {
                for (int i = Mathf.RoundToInt(lastPos.y) + chunkLoadDistanceY; i >= lastPos.y - chunkLoadDistanceY; i--) {
                    for (int j = Mathf.RoundToInt(lastPos.x) - chunkLoadDistance; j <= lastPos.x + chunkLoadDistance; j++) {
                        terrainToCreateList.Add(new Vector3(j, i, currentPos.z + chunkLoadDistance * z));
                    }
                }
            }
        }
        // Updated every frame so each crossing is queued only once.
        lastPos = currentPos;
    }

    /// <summary>
    /// loc is in chunk coordinates. The object in loc's slot is reused: the cache is flushed for
    /// its old position and it is depopulated; only when it sits elsewhere is it cleared and moved
    /// to loc * Chunk.Size, and then it is repopulated and drawn.
    /// </summary>
    private void CreateTerrain(Vector3 loc) {
        byte[] pos = GetCachedChunkPos(Mathf.RoundToInt(loc.x), Mathf.RoundToInt(loc.y), Mathf.RoundToInt(loc.z));
        GameObject chunk = chunks[pos[0], pos[1], pos[2]].gameObject;
        Chunk c = chunk.GetComponent<Chunk>();
        Cache.Flush(c.Position);
        c.DePopulate();
        if (c.Position != loc * Chunk.Size) {
            c.Clear();
            chunk.transform.position = loc * Chunk.Size;
        }
        c.Populate(loc * Chunk.Size);
        c.Draw();
    }

    public void DrawChunk(Vector3 loc) {
        // Takes world block coordinates and shifts by Chunk.LogSize, rounding down as SetBlock
        // does, unlike the other lookups, which take chunk coordinates.
        byte[] pos = GetCachedChunkPos(Mathf.RoundToInt(loc.x) >> Chunk.LogSize, Mathf.RoundToInt(loc.y) >> Chunk.LogSize, Mathf.RoundToInt(loc.z) >> Chunk.LogSize);
        GameObject chunk = chunks[pos[0], pos[1], pos[2]].gameObject;
        chunk.GetComponent<Chunk>().Draw(true);
    }

    public void Save() {
        Cache.Save();
    }

    private void GetCurrentPos() {
        // Converts the player's world position to chunk coordinates by dividing by Chunk.Size and
        // rounding to the nearest whole number, so a player 1.6 chunks out on x is in chunk 2.
        currentPos = GameObject.Find("Player").transform.position;
        currentPos.x = Mathf.RoundToInt(currentPos.x / Chunk.Size);
        currentPos.y = Mathf.RoundToInt(currentPos.y / Chunk.Size);
        currentPos.z = Mathf.RoundToInt(currentPos.z / Chunk.Size);
    }

    //Queues every chunk around the player for creation, nearest first
    public void LoadChunksAroundPlayer()
    {
        GetCurrentPos();
        // lastPos is set as well, so Update does not also queue a face for this position.
        lastPos = currentPos;
        List<Vector3> chunksNeedCreation = new List<Vector3>();
        int count = 0;
        // Counts down on every axis; for d=4 this queues 9×9×9 = 729 coordinates, and sorting then
        // puts the player's own chunk first.
        for (int y = (int)currentPos.y + chunkLoadDistanceY; y >= (int)currentPos.y - chunkLoadDistanceY; y--)
        {
            for (int x = (int)currentPos.x + chunkLoadDistance; x >= (int)currentPos.x - chunkLoadDistance; x--)
            {
                for (int z = (int)currentPos.z + chunkLoadDistance; z >= (int)currentPos.z - chunkLoadDistance; z--)
                {
                    count++;
                    terrainToCreateList.Add(new Vector3(x, y, z));
                }
            }
        }
        Debug.Log("There were " + count + " chunks");
        SortTerrainList();
    }
	
    private void SortTerrainList()
    {
        terrainToCreateList.Sort(
            delegate(Vector3 c1, Vector3 c2)
            {
                // Squared distance ranks the same as true distance without a square root;
                // List.Sort is unstable, so equal distances keep no set order.
                Vector3 toC1 = currentPos - c1;
                float magnitude = toC1.sqrMagnitude;
                return magnitude.CompareTo((currentPos - c2).sqrMagnitude);
            }
            );
    }

    /// <summary>
    /// loc is in chunk coordinates; a redraw is queued only if the chunk in that slot has already
    /// been drawn.
    /// </summary>
    public void EnqueueIfDrawn(Vector3 loc) {
        byte[] pos = GetCachedChunkPos(Mathf.RoundToInt(loc.x), Mathf.RoundToInt(loc.y), Mathf.RoundToInt(loc.z));
        Chunk chunk = chunks[pos[0], pos[1], pos[2]];
        if (chunk.Drawn) {
            TerrainToDrawQueue.Enqueue(loc);
        }
    }

    public int GetBlock(Vector3 loc) {
        return Cache.GetBlock(loc);
    }

    public BoundingBox GetBlockBoundingBox(Vector3 loc) {
        // Casts truncate toward zero, and the box spans 0.5 either side of that integer point:
        // (2.7, -0.3, 1) gives x=2 and y=0, a box from (1.5, -0.5, 0.5) to (2.5, 0.5, 1.5).
        int x = (int)loc.x;
        int y = (int)loc.y;
        int z = (int)loc.z;

        return new BoundingBox(new Vector3(x - 0.5f, y - 0.5f, z - 0.5f),
                               new Vector3(x + 0.5f, y + 0.5f, z + 0.5f));
    }

    public void SetBlock(Vector3 loc, byte blockType) {
        SetBlock(loc, blockType, true);
    }

    public void SetBlock(Vector3 loc, byte blockType, bool save) {
        Cache.SetBlock(loc, blockType, save);
        Vector3 chunkLoc = Cache.GetChunkByLoc(loc);
        Vector3 blockLoc = Cache.GetBlockLocInChunk(loc);
        // Shifting right by Chunk.LogSize turns the cache's chunk location into chunk coordinates,
        // rounding toward negative infinity, so -1 shifted by any amount stays -1.
        chunkLoc = new Vector3((int)chunkLoc.x >> Chunk.LogSize, (int)chunkLoc.y >> Chunk.LogSize, (int)chunkLoc.z >> Chunk.LogSize);
        // The edited chunk is rebuilt at once rather than queued.
        CreateTerrain(chunkLoc);

        // A block on a chunk face also changes what the neighbour across that face shows, so that
        // neighbour is queued for a redraw; blockLoc.x == 0 queues chunk x-1, and a block inside
        // the chunk queues nothing.
        if (blockLoc.x == 0) {
            TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x - 1, chunkLoc.y, chunkLoc.z));
        }
        if (blockLoc.x == Chunk.Size - 1) {
            TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x + 1, chunkLoc.y, chunkLoc.z));
        }
        if (blockLoc.y == 0) {
            TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y - 1, chunkLoc.z));
        }
        if (blockLoc.y == Chunk.Size - 1) {
            TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y + 1, chunkLoc.z));
        }
        if (blockLoc.z == 0) {
            TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y, chunkLoc.z - 1));
        }
        if (blockLoc.z == Chunk.Size - 1) {
            TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y, chunkLoc.z + 1));
        }
    }

    /// <summary>
    /// Queues all six face neighbours for redraw without the drawn check that EnqueueIfDrawn makes.
    /// </summary>
    public void LoadNeighbourChunks(Vector3 chunkLoc) {
        TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x - 1, chunkLoc.y, chunkLoc.z));
        TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x + 1, chunkLoc.y, chunkLoc.z));
        TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y - 1, chunkLoc.z));
        TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y + 1, chunkLoc.z));
        TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y, chunkLoc.z - 1));
        TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y, chunkLoc.z + 1));
    }

    /// <summary>
    /// Set in Start from the object named Network Manager.
    /// </summary>
    private NetworkManager networkManager;

    // Cast a ray on these coordinates and return the cells that intersect it.
    public IEnumerable<Vector3> GetCellsOnRay(Ray ray, int maxDepth)
    {
        // Cells are unit cubes with integer corners, and the start cell is the floor of the
        // origin, so (-0.5, 2.3, 0) starts at (-1, 2, 0).
        var start = new Vector3(Mathf.Floor(ray.origin.x), Mathf.Floor(ray.origin.y), Mathf.Floor(ray.origin.z));
        var x = (int)(start.x);
        var y = (int)(start.y);
        var z = (int)(start.z);

        var stepX = Math.Sign(ray.direction.x);
        var stepY = Math.Sign(ray.direction.y);
        var stepZ = Math.Sign(ray.direction.z);

        // On each axis the next boundary is the cell's upper face when stepping up and its lower
        // face otherwise.
        var cellBoundary = new Vector3(x + (stepX > 0 ? 1 : 0), y + (stepY > 0 ? 1 : 0), z + (stepZ > 0 ? 1 : 0));

        // tMax holds, per axis, the ray parameter at which the next boundary on that axis is
        // crossed.
        var tMax = new Vector3((cellBoundary.x - ray.origin.x) / ray.direction.x,
            (cellBoundary.y - ray.origin.y) / ray.direction.y,
            (cellBoundary.z - ray.origin.z) / ray.direction.z);

        // A zero direction component gives 0/0 or -Infinity; infinity keeps that axis from ever
        // being stepped.
        if (stepX == 0) tMax.x = Mathf.Infinity;
        if (stepY == 0) tMax.y = Mathf.Infinity;
        if (stepZ == 0) tMax.z = Mathf.Infinity;

        // tDelta is the parameter length of one whole cell per axis; a zero direction gives 0/0 =
        // NaN, which becomes infinity below.
        var tDelta = new Vector3(stepX / ray.direction.x,
            stepY / ray.direction.y,
            stepZ / ray.direction.z);

        if (float.IsNaN(tDelta.x)) tDelta.x = Mathf.Infinity;
        if (float.IsNaN(tDelta.y)) tDelta.y = Mathf.Infinity;
        if (float.IsNaN(tDelta.z)) tDelta.z = Mathf.Infinity;

        // Lazy: each pass yields the current cell, the origin's first, then crosses whichever
        // boundary comes first, so exactly maxDepth cells come out. Origin (0.5, 0.5, 0.5) with
        // direction (1, 0, 0) gives tMax.x = 0.5, tDelta.x = 1 and infinite y and z, so it yields
        // (0,0,0), (1,0,0), (2,0,0) and so on.
        for (var i = 0; i < maxDepth; i++)
        {
            yield return new Vector3(x, y, z);
            // On ties x steps only when strictly smallest; y steps when below z, and otherwise z
            // steps.
            if (tMax.x < tMax.y && tMax.x < tMax.z)
            {
                x += stepX;
                tMax.x += tDelta.x;
            }
            else if (tMax.y < tMax.z)
            {
                y += stepY;
                tMax.y += tDelta.y;
            }
            else
            {
                z += stepZ;
                tMax.z += tDelta.z;
            }
        }
    }
}
