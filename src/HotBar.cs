/*
 * Each frame copies the inventory's hot bar into the slot buttons, setting the icon for all three
 * sprite states and the block each HotBarButton uses. SlotButtons needs at least as many entries
 * as inventory.HotBar, since the loop indexes it up to the hot bar's length.
 */
using UnityEngine;

public class HotBar : MonoBehaviour
{

    public UIImageButton[] SlotButtons;

    private Inventory inventory;

    // Use this for initialization
    void Start()
    {
        inventory = GameObject.Find("Player").GetComponent<Inventory>();
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < inventory.HotBar.Length; i++)
        {
            BlockType type = inventory.HotBar[i];
            string icon = Inventory.GetBlockIcon(type);
            SlotButtons[i].normalSprite = icon;
            SlotButtons[i].hoverSprite = icon;
            SlotButtons[i].pressedSprite = icon;
            SlotButtons[i].GetComponent<HotBarButton>().Block = inventory.HotBar[i];
            // Force the sprite to refresh itself
            SlotButtons[i].enabled = false;
            SlotButtons[i].enabled = true;
        }
    }
}
