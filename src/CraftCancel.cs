/*
 * Returns every slot's blocks to the inventory, then re-checks the recipes, leaving no outcome.
 */
using UnityEngine;

public class CraftCancel : MonoBehaviour {
    void OnClick() {
        UIManager.CraftingScreen.GetComponent<CraftingScreen>().Cancel();
        UIManager.CraftingScreen.GetComponent<CraftingScreen>().TryCraft();
    }
}
