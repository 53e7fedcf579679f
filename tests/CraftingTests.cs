/*
 * Drives the crafting screen through scene commands: a player is started with a given inventory, a
 * station block is set at height g + 1 one unit along z, and mouse button 1 opens it. Slots are
 * then filled by selecting a block and clicking each slot, and the tests check the outcome
 * button's recipe, the inventory counts and how right-click, Cancel and Close give blocks back.
 */
using UnityEngine;
using Xunit;

public class CraftingTests : SceneTest
{
    CraftButton Outcome { get { return Get<CraftButton>("Outcome Button"); } }

    void Open(string inventory, BlockType station)
    {
        int g = StartPlayer(inventory);
        World.Cache.SetBlock(new Vector3(0, g + 1, 1), (byte)station, false);
        // Button 1 is pressed and released on separate steps, so the press is seen as new on its
        // own step before the release.
        Run("look 0 -60", "frames 2", "mouse 1 down", "frames 1", "mouse 1 up", "frames 1");
    }

    void Fill(BlockType block, params int[] slots)
    {
        Inventory.SetCurrentBlock(block);
        foreach (int slot in slots) Run("click \"Crafting Screen/Slot " + slot + "\"");
    }

    [Fact]
    public void SlotsCraftTheFirstMatchingRecipe()
    {
        Open("Stone 9", BlockType.Bench);
        Assert.Equal("Crafting", Get<UILabel>("Crafting Screen/Title").text);
        Fill(BlockType.Stone, 1, 2, 4);
        Assert.Equal(BlockType.Air, Outcome.Outcome);
        Fill(BlockType.Stone, 5, 5);
        Assert.Equal(BlockType.Bench, Outcome.Outcome);
        // Five Stone went into the slots (1, 2, 4, and 5 twice), so 9 - 5 = 4 are left in the
        // inventory.
        Assert.Equal(4, Inventory.GetNumBlocksOfType(BlockType.Stone));

        Run("click \"Outcome Button\"", "frames 1");
        Assert.Equal(2, Inventory.GetNumBlocksOfType(BlockType.Bench));
        // Slot 5 held 2 and now shows 1, so crafting used one item from that slot.
        Assert.Equal("1", Get<UILabel>("Crafting Screen/Slot 5/Amount").text);
        Assert.Equal(BlockType.Air, Outcome.Outcome);

        Run("click \"Crafting Screen/Slot 5\" right");
        // Right-clicking slot 5 returns its last Stone: 4 + 1 = 5.
        Assert.Equal(5, Inventory.GetNumBlocksOfType(BlockType.Stone));
        Fill(BlockType.Stone, 7, 8);
        Run("click \"Cancel Button\"");
        // Slots 7 and 8 took 2 Stone, leaving 3, and Cancel gives both back, so the count is 5
        // again.
        Assert.Equal(5, Inventory.GetNumBlocksOfType(BlockType.Stone));
        Run("click \"Close Button\"");
        Assert.False(UIManager.CraftingScreen.activeSelf || UIManager.InventoryScreen.activeSelf);
    }

    [Fact]
    public void FurnaceTakesOnlyFurnaceRecipes()
    {
        Open("Stone 9\nIronOre 1\nCoal 1", BlockType.Furnace);
        Fill(BlockType.Stone, 1, 2, 4, 5);
        Assert.Equal(BlockType.Air, Outcome.Outcome);
        Run("click \"Cancel Button\"");
        Fill(BlockType.IronOre, 2);
        Fill(BlockType.Coal, 5);
        Assert.Equal(BlockType.IronBar, Outcome.Outcome);
        Inventory.SetCurrentBlock(BlockType.Air);
        Run("click \"Crafting Screen/Slot 5\"");
        Assert.Equal(BlockType.Air, Outcome.Outcome);
        // Clicking slot 5 with Air selected takes the Coal back out, so the one Coal is in the
        // inventory again and the recipe is gone.
        Assert.Equal(1, Inventory.GetNumBlocksOfType(BlockType.Coal));
    }
}
