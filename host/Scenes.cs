// The host's scenes, built in code as Unity would load them from scene files: Menu, ServerList and
// Game, with the objects that the game's scripts look up by name.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds each scene in code by creating named objects and filling the component fields that
/// scripts need. Build always fills the Resources table first, then runs one of three scene
/// builders; an unknown name only logs. Objects passed to Engine.Prefab become templates that
/// scripts copy later: the server widget, the chunk, the remote player and the gun drop. The Make
/// helpers create an object at a local position under an optional parent, optionally with one
/// component added.
/// </summary>
public static class Scenes
{
    public static void Build(string name)
    {
        // Runs on every build but skips paths already present, so loading a scene again keeps the
        // first models.
        FillResources();
        switch (name)
        {
            case "Menu": Menu(); break;
            case "ServerList": ServerList(); break;
            case "Game": Game(); break;
            default: Debug.Log("No scene named " + name); break;
        }
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        // The parent is set before the position, so x, y and z are relative to the parent.
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static T Make<T>(string name, Transform parent = null) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    static UILabel Label(string name, string text, Transform parent = null)
    {
        UILabel label = Make<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    static Animation Animated(string name, Transform parent)
    {
        Animation animation = Make<Animation>(name, parent);
        // Four empty clips under these names let scripts play them by name.
        foreach (string clip in new[] { "walk", "fire", "hit", "die" }) animation.AddClip(new AnimationClip(), clip);
        return animation;
    }

    // Blank gun models with their sound, as Resources "Gun Models/NAME".
    static void FillResources()
    {
        foreach (Weapon weapon in Enum.GetValues(typeof(Weapon)))
        {
            string path = "Gun Models/" + weapon;
            // Weapon.None has no model.
            if (weapon == Weapon.None || Resources.Table.ContainsKey(path)) continue;
            GameObject model = Make(weapon.ToString());
            model.AddComponent<AudioSource>();
            // Stored under the path that GunDrop.SetWeapon passes to Resources.Load.
            Resources.Table[path] = Engine.Prefab(model);
        }
    }

    static void Menu()
    {
        // Each menu button carries the name of the scene it leads to.
        Make<GoToScene>("Play").Scene = "Game";
        Make<GoToScene>("Multiplayer").Scene = "ServerList";
        // The wait label exists from the start but is disabled.
        Label("Please Wait", "Please wait...").enabled = false;
    }

    static void ServerList()
    {
        // One server entry, built once and stored as the ServerWidget template. Its Connect Button
        // carries a ConnectButton, whose IPAddress and GameType are what its OnClick saves for the
        // Game scene.
        GameObject widget = Make("Server Widget");
        widget.AddComponent<UIDragPanelContents>();
        foreach (string label in new[] { "Name", "IP Address", "Players", "Map", "Game Type" }) Label(label, "", widget.transform);
        Make<UISprite>("Map Image", widget.transform);
        Make<UIImageButton>("Connect Button", widget.transform).gameObject.AddComponent<ConnectButton>();

        ServerList list = Make<ServerList>("Server List");
        list.ServerWidget = Engine.Prefab(widget);
        // The grid and the panel are separate objects at the root.
        list.ServerGrid = Make<UIGrid>("Grid").gameObject;
        list.DraggablePanel = Make<UIDraggablePanel>("Panel");
        Label("Searching", "Searching for servers...");
    }

    static void Game()
    {
        Camera camera = Make<Camera>("Main Camera");
        // The MainCamera tag is what Camera.main looks for.
        camera.gameObject.tag = "MainCamera";

        GameObject chunk = Make("Chunk");
        chunk.AddComponent<Chunk>();
        chunk.AddComponent<MeshFilter>();
        // Chunk.Start reads the Renderer's material and Chunk.Draw writes the MeshFilter's mesh,
        // so the template needs both.
        chunk.AddComponent<Renderer>();
        World world = Make<World>("World");
        world.ChunkPrefab = Engine.Prefab(chunk);
        // One 16 by 16 texture per BlockType, in enum order, each named after its block.
        world.Textures = Enum.GetValues(typeof(BlockType)).Cast<BlockType>().Select(b => new Texture2D(16, 16) { name = b.ToString() }).ToArray();

        GameObject remotePlayer = Make("Remote Player");
        RemotePlayer remote = remotePlayer.AddComponent<RemotePlayer>();
        // The model carries the animation clips, and the weapon holder hangs from the model at
        // (0.3, 1, 0.5), so it moves with the model.
        remote.Model = Animated("Model", remotePlayer.transform).gameObject;
        remote.BoundingBoxes = Make("BoundingBoxes", remotePlayer.transform).transform;
        remote.WeaponsObject = Make("WeaponsObject", remote.Model.transform, 0.3f, 1, 0.5f);
        // NetworkManager copies this template for each PlayerJoin packet.
        Make<NetworkManager>("Network Manager").RemotePlayerPrefab = Engine.Prefab(remotePlayer);

        Make<CallUnityAds>("Ad Manager");
        Player();
        GameObject gunDrop = Make("Gun Drop");
        gunDrop.AddComponent<GunDrop>().WeaponsObject = Make("WeaponsObject", gunDrop.transform);
        Engine.Prefab(gunDrop);
        // Both mobs start 40 up, as the player does, one each side of x = 0 at z = 12, one per
        // team.
        Mob("Mob 1", Team.Red, 6, gunDrop);
        Mob("Mob 2", Team.Blue, -6, gunDrop);
        Hud();
    }

    // The boxes that AABBController casts its one-cell rays from: Bottom inside the ground cell
    // while standing, the four sides at foot height just outside the body, turned with SideBoxes.
    static void Boxes(AABBController controller)
    {
        Transform body = controller.transform;
        // The four sides share one parent, so they are turned together.
        controller.SideBoxes = Make("BoundingBoxes", body).transform;
        controller.BoundingBox_North = Make("North", controller.SideBoxes, 0, 0, 0.5f).transform;
        controller.BoundingBox_South = Make("South", controller.SideBoxes, 0, 0, -0.5f).transform;
        controller.BoundingBox_East = Make("East", controller.SideBoxes, 0.5f, 0, 0).transform;
        controller.BoundingBox_West = Make("West", controller.SideBoxes, -0.5f, 0, 0).transform;
        // Bottom and Top hang from the body, not from SideBoxes, so turning the side boxes leaves
        // them in place.
        controller.BoundingBox_Bottom = Make("Bottom", body, 0, -1, 0).transform;
        controller.BoundingBox_Top = Make("Top", body, 0, 1.5f, 0).transform;
    }

    static void Player()
    {
        // GunDrop finds the player by the name "Player", so this name must stay unique.
        GameObject player = Make("Player", null, 0, 40, 0);
        player.tag = "Player";
        player.AddComponent<Rigidbody>();
        Boxes(player.AddComponent<AABBController>());
        player.AddComponent<HealthController>();
        player.AddComponent<Inventory>();
        WeaponsManager weapons = player.AddComponent<WeaponsManager>();
        weapons.Model = Animated("Model", player.transform).gameObject;
        weapons.WeaponsObject = Make("WeaponsObject", weapons.Model.transform).transform;
        foreach (Weapon weapon in Enum.GetValues(typeof(Weapon)))
            if (weapon != Weapon.None) Make<AudioSource>(weapon.ToString(), weapons.WeaponsObject);
        player.AddComponent<PlayerController>();
    }

    static void Mob(string name, Team team, float x, GameObject gunDrop)
    {
        GameObject go = Make(name, null, x, 40, 12);
        go.tag = "Enemy";
        go.AddComponent<Collider>();
        go.AddComponent<Rigidbody>();
        AABBController controller = go.AddComponent<AABBController>();
        Boxes(controller);
        Mob mob = go.AddComponent<Mob>();
        mob.MyTeam = team;
        mob.Model = Animated("Model", go.transform).gameObject;
        // The mob and its controller share one side-box parent, so both turn the same boxes.
        mob.BoundingBoxes = controller.SideBoxes;
        mob.WeaponsObject = Make("WeaponsObject", mob.Model.transform, 0.3f, 1, 0.5f);
        mob.GunDropPrefab = gunDrop;
    }

    static void Hud()
    {
        Make<UIManager>("UI Manager");

        GameObject crafting = Make("Crafting Screen");
        CraftingScreen screen = crafting.AddComponent<CraftingScreen>();
        screen.Title = Label("Title", "", crafting.transform);
        // Nine slots named Slot 1 to Slot 9, each with an Amount label starting at "0".
        screen.SlotButtons = new UIImageButton[9];
        for (int i = 0; i < 9; i++)
        {
            screen.SlotButtons[i] = Make<UIImageButton>("Slot " + (i + 1), crafting.transform);
            screen.SlotButtons[i].gameObject.AddComponent<CraftingSlotButton>();
            Label("Amount", "0", screen.SlotButtons[i].transform);
        }
        Make<CraftButton>("Outcome Button", crafting.transform).gameObject.AddComponent<UIImageButton>();
        Make<CraftCancel>("Cancel Button", crafting.transform);
        Make<CloseCraftingScreen>("Close Button", crafting.transform);

        GameObject inventory = Make("Inventory Screen");
        GameObject picker = Make("Block Picker");
        foreach (BlockType block in Enum.GetValues(typeof(BlockType)))
        {
            // None and Air get no buttons; every other block gets an inventory button and a picker
            // button, both named after it under different parents.
            if (block == BlockType.None || block == BlockType.Air) continue;
            Make<InventoryButton>(block.ToString(), inventory.transform).Block = block;
            Make<UIImageButton>(block.ToString(), picker.transform).gameObject.AddComponent<BlockPickerButton>().Block = block;
        }

        Label("Reload Prompt", "Reload!");
        Label("HUD Message", "").gameObject.AddComponent<HUDMessage>();
        Make<UIImageButton>("Current Block");

        HotBar hotBar = Make<HotBar>("Hot Bar");
        hotBar.SlotButtons = new UIImageButton[4];
        for (int i = 0; i < 4; i++)
        {
            hotBar.SlotButtons[i] = Make<UIImageButton>("Hot Bar " + (i + 1), hotBar.transform);
            HotBarButton button = hotBar.SlotButtons[i].gameObject.AddComponent<HotBarButton>();
            button.Slot = i;
            // Slot i answers to Alpha1 + i, so slots 0 to 3 take keys 1 to 4.
            button.Key = KeyCode.Alpha1 + i;
        }

        AmmoDisplay ammo = Make<AmmoDisplay>("Ammo Display");
        Label("Label", "", ammo.transform);

        // Three 100-pixel squares side by side along the bottom; the touch command presses the
        // middle of these rectangles.
        Make<GUITexture>("Build").pixelInset = new Rect(0, 0, 100, 100);
        Make<GUITexture>("Scope").pixelInset = new Rect(100, 0, 100, 100);
        Make<GUITexture>("Shoot").pixelInset = new Rect(200, 0, 100, 100);
        // Each is found again by name; each name is made only once in this scene.
        GameObject.Find("Build").AddComponent<ButtonBuild>();
        GameObject.Find("Scope").AddComponent<ButtonScope>();
        GameObject.Find("Shoot").AddComponent<ButtonShoot>();
        Make<AudioSource>("Sound - Reload");
    }
}
