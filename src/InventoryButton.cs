/*
 * Clicking adds Block to the hot bar and makes it the current block; an Air button does nothing.
 */
using UnityEngine;

public class InventoryButton : MonoBehaviour {
    public BlockType Block;
    private Inventory inventory;

    // Use this for initialization
    void Start() {
        inventory = GameObject.Find("Player").GetComponent<Inventory>();
    }

    void OnClick() {
        if (Block == BlockType.Air) return;
        inventory.AddToHotBar(Block);
        inventory.SetCurrentBlock(Block);
    }
}
