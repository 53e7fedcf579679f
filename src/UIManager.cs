using UnityEngine;

//Finds the screens that the HUD scripts open and close, and hides them until they are wanted
public class UIManager : MonoBehaviour
{
    public static GameObject CraftingScreen;
    public static GameObject InventoryScreen;
    public static GameObject ReloadPrompt;
    public static GameObject BlockPicker;

    //Runs before any Start, so the screens are set before they are used
    void Awake()
    {
        CraftingScreen = GameObject.Find("Crafting Screen");
        InventoryScreen = GameObject.Find("Inventory Screen");
        ReloadPrompt = GameObject.Find("Reload Prompt");
        BlockPicker = GameObject.Find("Block Picker");

        CraftingScreen.SetActive(false);
        InventoryScreen.SetActive(false);
        ReloadPrompt.SetActive(false);
        BlockPicker.SetActive(false);
    }

    public static void ToggleBlockPicker()
    {
        BlockPicker.SetActive(!BlockPicker.activeSelf);
    }
}
