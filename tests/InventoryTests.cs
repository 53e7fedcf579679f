/*
 * Checks the Inventory through a started player: how blocks from a start file and from AddBlock
 * are counted, turned into other kinds or dropped, and written to _inventory.txt. It also checks
 * the limit of 16 kinds and selection through hot-bar keys, clicks, the block picker and the
 * inventory screen.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class InventoryTests : SceneTest
{
    [Fact]
    public void BlocksGoToTheInventoryAndItsFile()
    {
        StartPlayer("Bench 2\nStone 3\n");
        Assert.Equal(3, Inventory.GetNumBlocksOfType(BlockType.Bench));
        // The file lists 2 Bench and no Blaster, so the 3 Bench and the 1 Blaster show that one of
        // each comes from outside the file.
        Assert.Equal(1, Inventory.GetNumBlocksOfType(BlockType.Blaster));
        Inventory.AddBlock(BlockType.Grass);
        Inventory.AddBlock(BlockType.Snow);
        Inventory.AddBlock(BlockType.Leaves);
        Inventory.AddBlock(BlockType.Vines);
        Inventory.AddBlock(BlockType.Air);
        // Grass and Snow both count as Dirt, giving 2, while Leaves, Vines and Air add nothing.
        Assert.Equal(2, Inventory.GetNumBlocksOfType(BlockType.Dirt));
        // Blocks loaded from the file are not put on the hot bar; only the Dirt added afterwards
        // fills a slot, and the other three stay Air.
        Assert.Equal(new[] { BlockType.Dirt, BlockType.Air, BlockType.Air, BlockType.Air }, Inventory.HotBar);
        Assert.Equal(0, Inventory.GetNumBlocksOfType(BlockType.Leaves) + Inventory.GetNumBlocksOfType(BlockType.Vines));
        string file = File.ReadAllText(Path.Combine(Data, "_inventory.txt"));
        // The file is rewritten after the additions, so it shows the counts of 3 Bench and 2 Dirt.
        Assert.Contains("Bench 3", file);
        Assert.Contains("Dirt 2", file);
    }

    [Fact]
    public void A17thKindIsRefusedAsInventoryFull()
    {
        StartPlayer();
        for (BlockType b = BlockType.Stone; b <= BlockType.Glass; b++) Inventory.AddBlock(b);
        Assert.Equal(16, Inventory.GetInventoryCount());
        // With 16 kinds held, Glass, added last, is refused and the HUD message is shown.
        Assert.Equal(0, Inventory.GetNumBlocksOfType(BlockType.Glass));
        Assert.Equal("Inventory Full", Get<UILabel>("HUD Message").text);
        Assert.True(Get<UILabel>("HUD Message").enabled);
        Inventory.AddBlock(BlockType.Stone);
        Inventory.AddBlock(BlockType.Grass);
        // Kinds already held are still accepted when the inventory is full: Stone goes to 2, and
        // Grass adds to the Dirt already held, making 3.
        Assert.Equal(2, Inventory.GetNumBlocksOfType(BlockType.Stone));
        Assert.Equal(3, Inventory.GetNumBlocksOfType(BlockType.Dirt));
    }

    [Fact]
    public void HotBarKeysAndClicksSelectTheirSlot()
    {
        StartPlayer();
        Inventory.AddBlock(BlockType.Stone);
        Inventory.AddBlock(BlockType.Wood);
        Run("frames 1", "key Alpha2 down", "frames 1");
        // Wood, added later, sits in the first slot and Stone in the second, so key Alpha2 selects
        // Stone.
        Assert.Equal(BlockType.Stone, Inventory.CurrentBlock);
        Assert.Equal("WoodSide", Get<UIImageButton>("Hot Bar 1").normalSprite);
        Run("click \"Hot Bar 1\"");
        Assert.Equal(BlockType.Wood, Inventory.CurrentBlock);
        Assert.Equal("WoodSide", Get<UIImageButton>("Current Block").normalSprite);
    }

    [Fact]
    public void BlockPickerSelectsABlockAndCloses()
    {
        StartPlayer();
        // B is pressed and released on separate steps, and that opens the picker.
        Run("key B down", "frames 1", "key B up", "frames 1");
        Assert.True(UIManager.BlockPicker.activeSelf);
        Run("click \"Block Picker/Sand\"");
        Assert.Equal(BlockType.Sand, Inventory.CurrentBlock);
        Assert.False(UIManager.BlockPicker.activeSelf);
    }

    [Fact]
    public void InventoryScreenAddsToTheHotBarAndSelects()
    {
        StartPlayer();
        UIManager.InventoryScreen.SetActive(true);
        Run("frames 1", "click \"Inventory Screen/Glass\"");
        // A block taken from the inventory screen goes to the first hot-bar slot and becomes the
        // current block.
        Assert.Equal(BlockType.Glass, Inventory.HotBar[0]);
        Assert.Equal(BlockType.Glass, Inventory.CurrentBlock);
    }
}
