/*
 * Runs one hot bar slot: each frame it reads its block from inventory.HotBar[Slot] and shows that
 * block's icon, and pressing Key or clicking makes that block current. Key defaults to Alpha0, and
 * Block is overwritten every frame, so a value set elsewhere lasts one frame at most.
 */
using UnityEngine;

public class HotBarButton : MonoBehaviour {

    public int Slot;
    public BlockType Block;
    public KeyCode Key = KeyCode.Alpha0;

    private Inventory inventory;

    // Use this for initialization
    void Start() {
        inventory = GameObject.Find("Player").GetComponent<Inventory>();
    }

    void Update() {
        Block = inventory.HotBar[Slot];
        string icon = Inventory.GetBlockIcon(Block);
        gameObject.GetComponent<UIImageButton>().normalSprite = icon;
        gameObject.GetComponent<UIImageButton>().hoverSprite = icon;
        gameObject.GetComponent<UIImageButton>().pressedSprite = icon;
        // Force the sprite to refresh itself
        gameObject.GetComponent<UIImageButton>().enabled = false;
        gameObject.GetComponent<UIImageButton>().enabled = true;

        if (Input.GetKeyDown(Key)) {
            Use();
        }
    }

    void OnClick() {
        Use();
    }

    void Use() {
        inventory.SetCurrentBlock(Block);
    }
}
