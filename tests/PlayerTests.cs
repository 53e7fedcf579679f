/*
 * Player movement, looking, building, digging, shooting, reloading, scoping and touch controls are
 * checked in the Game scene. Each test starts with StartPlayer, which gives an inventory file, a
 * flat stone floor and no mobs, and returns the floor's row g, so the player stands at height g +
 * 1. Blocks are set straight into the world cache around the player, then key, mouse and touch
 * commands run for set frame counts before the world, inventory, weapons or camera are checked.
 * Look commands add to the current view angles rather than setting them.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest
{
    [Fact]
    public void WalkingStopsAtAWallAndClimbsAStep()
    {
        int g = StartPlayer();
        float y = Player.position.y;
        // Twenty frames of walking carry the player to z 2 to 3 with no change in height.
        Run("key W down", "frames 20");
        Assert.InRange(Player.position.z, 2, 3);
        Assert.Equal(y, Player.position.y);

        // A wall two blocks high at z = 4 must stop the player short of it, at z 3 to 4.
        World.Cache.SetBlock(new Vector3(0, g + 1, 4), (byte)BlockType.Stone, false);
        World.Cache.SetBlock(new Vector3(0, g + 2, 4), (byte)BlockType.Stone, false);
        Run("frames 30");
        Assert.InRange(Player.position.z, 3, 4);

        // XRot 90 turns the view to +x; the four blocks at x 2 to 5 on row g + 1 form a step one
        // block high, which the player must climb to stand on row g + 2.
        Run("key W up", "set Player AABBController.XRot 90", "frames 1");
        int z = (int)Player.position.z;
        for (int x = 2; x < 6; x++) World.Cache.SetBlock(new Vector3(x, g + 1, z), (byte)BlockType.Stone, false);
        Run("key W down", "frames 40", "key W up", "frames 20");
        Assert.True(Player.position.x > 2.5f);
        Assert.Equal(g + 2, (int)Player.position.y);
    }

    [Fact]
    public void JumpLiftsAndFallsBackButNotUnderABlock()
    {
        int g = StartPlayer();
        float y = Player.position.y;
        // Holding jump for 15 frames must lift the player more than one unit, and 60 more frames
        // must land it back on row g + 1.
        Run("key Space down", "frames 15", "key Space up");
        Assert.True(Player.position.y > y + 1);
        Run("frames 60");
        Assert.Equal(g + 1, (int)Player.position.y);

        // A block at g + 3, just above the head, must stop the jump entirely.
        World.Cache.SetBlock(new Vector3(0, g + 3, 0), (byte)BlockType.Stone, false);
        y = Player.position.y;
        Run("key Space down", "frames 15");
        Assert.Equal(y, Player.position.y);
    }

    [Fact]
    public void MouseTurnsTheViewWithPitchClampedAndYawWrapped()
    {
        StartPlayer();
        // XRot takes the horizontal turn and YRot the vertical, with the camera's pitch the
        // opposite sign: a YRot of -20 gives an x angle of 20.
        Run("look 30 -20", "frames 2");
        AABBController c = Get<AABBController>("Player");
        Assert.Equal(30, c.XRot);
        Assert.Equal(-20, c.YRot);
        Assert.Equal(20, Camera.main.transform.rotation.eulerAngles.x, 2);
        // Adding 200 to 30 gives 230, wrapped to -130; adding 500 to -20 gives 480, clamped to 90.
        Run("look 200 500", "frames 2");
        Assert.Equal(-130, c.XRot);
        Assert.Equal(90, c.YRot);
    }

    [Fact]
    public void BuildPutsTheCurrentBlockBeforeTheBlockLookedAt()
    {
        // B opens the picker to choose Stone; looking 60 down at the ground block ahead, a right
        // click places one stone in the cell at (0, g + 1, 1), leaving 8 of 9.
        int g = StartPlayer("Stone 9");
        Run("key B down", "frames 1", "key B up", "frames 1", "click \"Block Picker/Stone\"", "look 0 -60", "frames 2", "mouse 1 down", "frames 1", "mouse 1 up");
        Assert.Equal(8, Inventory.GetNumBlocksOfType(BlockType.Stone));
        Assert.Equal((int)BlockType.Stone, World.GetBlock(new Vector3(0, g + 1, 1)));

        // Right clicking a bench or a furnace opens crafting, with the inventory, in Craft or
        // Furnace mode, in place of building.
        World.Cache.SetBlock(new Vector3(0, g + 1, 1), (byte)BlockType.Bench, false);
        Run("mouse 1 down", "frames 1", "mouse 1 up");
        Assert.True(UIManager.CraftingScreen.activeSelf && UIManager.InventoryScreen.activeSelf);
        Assert.Equal(CraftingMode.Craft, UIManager.CraftingScreen.GetComponent<CraftingScreen>().Mode);
        World.Cache.SetBlock(new Vector3(0, g + 1, 1), (byte)BlockType.Furnace, false);
        Run("mouse 1 down", "frames 1", "mouse 1 up");
        Assert.Equal(CraftingMode.Furnace, UIManager.CraftingScreen.GetComponent<CraftingScreen>().Mode);
    }

    [Fact]
    public void BuildNeedsABlockInTheInventoryAndNotAnEmptyHand()
    {
        int g = StartPlayer("Stone 1");
        // The inventory holds one stone but no block is chosen, so the click builds nothing.
        Run("look 0 -60", "frames 2", "mouse 1 down", "frames 1", "mouse 1 up", "frames 1");
        Assert.Equal(0, World.GetBlock(new Vector3(0, g + 1, 1)));
        // Once Stone is chosen the click uses the only stone; the block is then cleared, and a
        // further click must build nothing with none left.
        Inventory.SetCurrentBlock(BlockType.Stone);
        Run("mouse 1 down", "frames 1", "mouse 1 up", "frames 1");
        World.SetBlock(new Vector3(0, g + 1, 1), (byte)BlockType.None);
        Run("mouse 1 down", "frames 1", "mouse 1 up", "frames 1");
        Assert.Equal(0, Inventory.GetNumBlocksOfType(BlockType.Stone));
        Assert.Equal(0, World.GetBlock(new Vector3(0, g + 1, 1)));
    }

    [Fact]
    public void FiringDigsBlocksAndHitsMobs()
    {
        int g = StartPlayer();
        // Holding fire for 80 frames while looking down must dig the ground block ahead into the
        // inventory and use some 4 to 6 rounds from the clip.
        Run("look 0 -60", "mouse 0 down", "frames 80", "mouse 0 up");
        Assert.Equal(0, World.GetBlock(new Vector3(0, g, 1)));
        Assert.Equal(1, Inventory.GetNumBlocksOfType(BlockType.Stone));
        Assert.InRange(Weapons.Ammo, 24, 26);
        Assert.True(GameObject.Find("Player/Model/WeaponsObject/M16").GetComponent<AudioSource>().isPlaying);

        Mob mob = MobInFront();
        // Looking 60 up levels the view again; the burst must hit the mob, marking the player as
        // the shooter and leaving 85 health.
        Run("look 0 60", "mouse 0 down", "frames 10", "mouse 0 up");
        Assert.True(mob.LastShotPlayer);
        Assert.Equal(85, mob.Health);

        // With an empty clip, firing must do no damage and show the reload prompt.
        Run("set Player WeaponsManager.Ammo 0", "frames 20", "mouse 0 down", "frames 10");
        Assert.Equal(85, mob.Health);
        Assert.True(UIManager.ReloadPrompt.activeSelf);
    }

    [Fact]
    public void ReloadRefillsOneClipFromTheReserve()
    {
        StartPlayer();
        // R with 5 rounds left must fill the clip to 30 and lower the gun, raised again after 45
        // frames.
        Run("set Player WeaponsManager.Ammo 5", "key R down", "frames 1", "key R up", "frames 1");
        Assert.Equal(30, Weapons.Ammo);
        Assert.Equal(150, Weapons.TotalAmmo);
        Assert.True(Weapons.IsGunDown);
        Assert.Equal("30/150", Get<UILabel>("Ammo Display/Label").text);
        Run("frames 45");
        Assert.False(Weapons.IsGunDown);

        // Clicking the ammo display also reloads; the checks pin the clip and reserve after each
        // click for reserves of 20 and then 30.
        Run("set Player WeaponsManager.Ammo 5", "set Player WeaponsManager.TotalAmmo 20", "click \"Ammo Display\"");
        Assert.Equal(5, Weapons.Ammo);
        Run("set Player WeaponsManager.TotalAmmo 30", "click \"Ammo Display\"");
        Assert.Equal(30, Weapons.Ammo);
        Assert.Equal(0, Weapons.TotalAmmo);
    }

    [Fact]
    public void ScopeZoomsUntilTouchedAgainOrReloaded()
    {
        StartPlayer();
        // Each touch of Scope toggles the field of view between 30 and 60.
        Run("touch Scope down", "frames 1", "touch Scope up", "frames 1");
        Assert.Equal(30, Camera.main.fieldOfView);
        Run("touch Scope down", "frames 1", "touch Scope up", "frames 1");
        Assert.Equal(60, Camera.main.fieldOfView);
        // Reloading while zoomed must bring the field of view back to 60.
        Run("touch Scope down", "frames 1", "touch Scope up", "key R down", "frames 1");
        Assert.Equal(60, Camera.main.fieldOfView);
    }

    [Fact]
    public void TouchButtonsBuildAndShoot()
    {
        int g = StartPlayer("Stone 2");
        Inventory.SetCurrentBlock(BlockType.Stone);
        // Touch mode, looking 60 degrees down at the ground block ahead.
        Run("set Player PlayerController.useTouch true", "set Player AABBController.YRot -60", "frames 1");
        Run("touch Build down", "frames 1", "touch Build up", "frames 1");
        Assert.Equal((int)BlockType.Stone, World.GetBlock(new Vector3(0, g + 1, 1)));
        // Holding Shoot for 80 frames must dig back the built stone, returning the count to 2,
        // with digging off once released.
        Run("touch Shoot down", "frames 80", "touch Shoot up", "frames 2");
        Assert.Equal(0, World.GetBlock(new Vector3(0, g + 1, 1)));
        Assert.Equal(2, Inventory.GetNumBlocksOfType(BlockType.Stone));
        Assert.False(Get<PlayerController>("Player").DIGGING);
    }
}
