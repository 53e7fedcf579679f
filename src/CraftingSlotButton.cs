/*
 * Runs one crafting slot, which holds a stack taken from the inventory one item per click. A click
 * adds the current block, first returning a stack of another type, and every change asks the
 * crafting screen to re-check recipes. ReturnBlocks puts the stack back into the inventory, and
 * Craft uses one item.
 */
using UnityEngine;
using System.Collections;

public class CraftingSlotButton : MonoBehaviour {
    /// <summary>
    /// Starts empty as Air with 0; a new BlockStack replaces it when the type changes or the slot
    /// empties.
    /// </summary>
    public BlockStack Stack = new BlockStack(BlockType.Air, 0);

    private Inventory inventory;

    // Use this for initialization
    void Start() {
        inventory = GameObject.Find("Player").GetComponent<Inventory>();
    }

    void OnClick() {
        // Touch ID -2, or Air as the current block, empties the slot into the inventory instead of
        // adding to it.
        if (UICamera.currentTouchID == -2 || inventory.CurrentBlock == BlockType.Air) {
            ReturnBlocks();
            return;
        }

        // Nothing happens when the inventory holds none of the current block.
        if (inventory.GetNumBlocksOfType(inventory.CurrentBlock) <= 0) return;

        // Take all blocks off first if different type
        if (inventory.CurrentBlock != Stack.Type) {
            ReturnBlocks();
            Stack = new BlockStack(inventory.CurrentBlock, 1);
        } else {
            Stack.Amount++;
        }
        // One block leaves the inventory for each item added here, in both branches above.
        inventory.ConsumeBlock();

        // If selected a weapon, return to digging
        if (WeaponsManager.GetWeaponForBlock(inventory.CurrentBlock) != Weapon.None) {
            GameObject.Find("Player").GetComponent<WeaponsManager>().SelectWeapon(Weapon.None);
            inventory.SetCurrentBlock(BlockType.Air);
        }

        UIManager.CraftingScreen.GetComponent<CraftingScreen>().TryCraft();
    }

    /// <summary>
    /// Gives back the whole Amount and leaves Air with 0, then runs TryCraft itself, so Cancel
    /// re-checks once per slot.
    /// </summary>
    public void ReturnBlocks() {
        if (Stack.Type != BlockType.Air) {
            inventory.AddBlocks(Stack.Type, Stack.Amount);
        }
        Stack = new BlockStack(BlockType.Air, 0);
        UIManager.CraftingScreen.GetComponent<CraftingScreen>().TryCraft();
    }

    /// <summary>
    /// Called by CraftingScreen.Craft on every slot: an empty slot stays Air, and using the last
    /// item turns the slot back into Air with 0.
    /// </summary>
    public void Craft() {
        if (Stack.Amount > 0) {
            Stack.Amount--;
        }
        if (Stack.Amount <= 0) {
            Stack = new BlockStack(BlockType.Air, 0);
        }
    }
}
