/*
 * Clicking hides the crafting screen and the inventory screen together.
 */
using UnityEngine;

public class CloseCraftingScreen : MonoBehaviour {
    void OnClick() {
        UIManager.CraftingScreen.SetActive(false);
        UIManager.InventoryScreen.SetActive(false);
    }
}
