// Starts a scene through the host, as a user would, in a data folder of its own; the scene is
// global, so the tests run one at a time.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable
{
    // Socket callbacks must not wait behind the blocked test threads.
    static SceneTest() { System.Threading.ThreadPool.SetMinThreads(16, 16); }

    protected string Data = Path.Combine(Path.GetTempPath(), "scene-test-" + Guid.NewGuid().ToString("N"));

    // Quality 1 is the low view distance: fewer chunks to make.
    protected void Start(string scene, params string[] commands)
    {
        Host.Start(scene, Data);
        Host.Run("pref Quality 1");
        Run(commands);
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands) Host.Run(command);
    }

    // What the commands print.
    protected static string Output(params string[] commands)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { Run(commands); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    protected static T Get<T>(string name) where T : class
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    protected static World World { get { return Get<World>("World"); } }
    protected static Transform Player { get { return GameObject.Find("Player").transform; } }

    // Mobs away, so that nothing shoots the player.
    protected static GameObject[] Mobs;

    protected static void NoMobs()
    {
        Mobs = new[] { GameObject.Find("Mob 1"), GameObject.Find("Mob 2") };
        foreach (GameObject mob in Mobs) mob.SetActive(false);
    }

    // A mob back, after its first respawn, standing still in front of the player.
    protected static Mob MobInFront(float distance = 3)
    {
        Run("frames 50");
        Mob mob = Mobs[0].GetComponent<Mob>();
        mob.AggroRadius = mob.AttackDistance = 0;
        mob.transform.position = Player.position + new Vector3(0, 0, distance);
        Mobs[0].SetActive(true);
        return mob;
    }

    // Once the player stands: a flat stone floor under its feet, empty above, around it.
    protected static int Flat(int size = 24)
    {
        int ground = (int)Mathf.Floor(Player.position.y) - 1;
        for (int x = -size; x <= size; x++)
            for (int z = -size; z <= size; z++)
                for (int y = ground; y <= ground + 5; y++)
                    World.Cache.SetBlock(new Vector3(x, y, z), (byte)(y == ground ? BlockType.Stone : BlockType.None), false);
        return ground;
    }

    // The Game scene with the player standing on a flat floor, no mobs, and this inventory file.
    protected int StartPlayer(string inventory = "")
    {
        Directory.CreateDirectory(Data);
        File.WriteAllText(Path.Combine(Data, "_inventory.txt"), inventory);
        Start("Game", "frames 2");
        NoMobs();
        return Flat();
    }

    protected static Inventory Inventory { get { return Get<Inventory>("Player"); } }
    protected static WeaponsManager Weapons { get { return Get<WeaponsManager>("Player"); } }

    public virtual void Dispose()
    {
        Host.Quit();
        Engine.Reset();
    }
}
