/*
 * Shows one block's icon on this button and, on click, makes that block the player's current block
 * and toggles the block picker. Start sets the icon for all three sprite states once, so a later
 * change to Block doesn't change the picture.
 */
using UnityEngine;

public class BlockPickerButton : MonoBehaviour {
    public BlockType Block;
    private Inventory inventory;

    // Use this for initialization
    void Start() {
        inventory = GameObject.Find("Player").GetComponent<Inventory>();

        gameObject.GetComponent<UIImageButton>().normalSprite = Inventory.GetBlockIcon(Block);
        gameObject.GetComponent<UIImageButton>().hoverSprite = Inventory.GetBlockIcon(Block);
        gameObject.GetComponent<UIImageButton>().pressedSprite = Inventory.GetBlockIcon(Block);
        // Force the sprite to refresh itself
        gameObject.GetComponent<UIImageButton>().enabled = false;
        gameObject.GetComponent<UIImageButton>().enabled = true;
    }

    // Update is called once per frame
    void Update() {

    }

    void OnClick() {
        inventory.SetCurrentBlock(Block);
        UIManager.ToggleBlockPicker();
    }
}
