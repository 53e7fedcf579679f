/*
 * Outcome slot of the crafting screen: it redraws its icon from Outcome every frame, and a click
 * crafts that block unless Outcome is Air, which marks that no recipe matches.
 */
using UnityEngine;

public class CraftButton : MonoBehaviour {

    public BlockType Outcome;
    
    // Update is called once per frame
    void Update() {
        GetComponent<UIImageButton>().normalSprite = Inventory.GetBlockIcon(Outcome);
        GetComponent<UIImageButton>().hoverSprite = Inventory.GetBlockIcon(Outcome);
        GetComponent<UIImageButton>().pressedSprite = Inventory.GetBlockIcon(Outcome);
        GetComponent<UIImageButton>().enabled = false;
        GetComponent<UIImageButton>().enabled = true;
    }

    void OnClick() {
        if (Outcome == BlockType.Air) return;
        UIManager.CraftingScreen.GetComponent<CraftingScreen>().Craft(Outcome);
    }
}
