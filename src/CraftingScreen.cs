/*
 * Runs a crafting grid: it matches the block types in its slots against a recipe table and offers
 * the result on the outcome button. Slots are CraftingSlotButton components on SlotButtons; each
 * slot change calls TryCraft, which joins the slot types' enum names and picks the first recipe
 * key found inside that string, writing the result, or Air, into the outcome button. Mode picks
 * the crafting or furnace table and the title. Craft uses one item from every slot, adds the
 * result to the inventory and checks again, while Update redraws all slots every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class CraftingScreen : MonoBehaviour {

    public CraftingMode Mode;

    /// <summary>
    /// Slot types are joined in this array's order, so the order fixes how recipe keys must be
    /// written.
    /// </summary>
    public UIImageButton[] SlotButtons;

    public UILabel Title;

    private Inventory inventory;

    /// <summary>
    /// Found by object name in Start; TryCraft and Cancel write its Outcome, with Air meaning
    /// nothing can be made.
    /// </summary>
    private CraftButton outcomeButton;

    /// <summary>
    /// Keys are joined BlockType names, values the block produced; Dictionary.Add throws on a
    /// duplicate key, so two recipes can't share one pattern.
    /// </summary>
    private Dictionary<string, BlockType> craftingRecipes = new Dictionary<string, BlockType>();
    private Dictionary<string, BlockType> furnaceRecipes = new Dictionary<string, BlockType>();

    // Use this for initialization
    void Start() {
        inventory = GameObject.Find("Player").GetComponent<Inventory>();

        outcomeButton = GameObject.Find("Outcome Button").GetComponent<CraftButton>();

        // Each key lists slot types in SlotButtons order with Air for empty cells, and it may be
        // shorter than the grid, because TryCraft looks for it anywhere in the slot string; for
        // example the Stick key is WoodAirAirWood.
        craftingRecipes.Add(BlockType.Stone.ToString() + BlockType.Stone.ToString() + BlockType.Stone.ToString() + BlockType.Stone.ToString() +
                            BlockType.Air.ToString() + BlockType.Stone.ToString() + BlockType.Stone.ToString() + BlockType.Stone.ToString() + BlockType.Stone.ToString(), BlockType.Furnace);
        craftingRecipes.Add(BlockType.Stone.ToString() + BlockType.Stone.ToString() + BlockType.Air.ToString() + 
                            BlockType.Stone.ToString() + BlockType.Stone.ToString(), BlockType.Bench);
        craftingRecipes.Add(BlockType.Wood.ToString() + BlockType.Air.ToString() + BlockType.Air.ToString() + BlockType.Wood.ToString(), BlockType.Stick);
        craftingRecipes.Add(BlockType.Stone.ToString() + BlockType.Stone.ToString() + BlockType.Stone.ToString() + BlockType.Air.ToString() + 
                            BlockType.Stick.ToString() + BlockType.Air.ToString() + BlockType.Air.ToString() + BlockType.Stick.ToString(), BlockType.StonePick);
        craftingRecipes.Add(BlockType.IronBar.ToString() + BlockType.IronBar.ToString() + BlockType.IronBar.ToString() + BlockType.Air.ToString() +
                            BlockType.Stick.ToString() + BlockType.Air.ToString() + BlockType.Air.ToString() + BlockType.Stick.ToString(), BlockType.IronPick);
        craftingRecipes.Add(BlockType.Stone.ToString() + BlockType.Stone.ToString() + BlockType.Air.ToString() + BlockType.Stone.ToString() + 
                            BlockType.Stick.ToString() + BlockType.Air.ToString() + BlockType.Air.ToString() + BlockType.Stick.ToString() + BlockType.Air.ToString(), BlockType.StoneAxe);
        craftingRecipes.Add(BlockType.IronBar.ToString() + BlockType.IronBar.ToString() + BlockType.Air.ToString() + BlockType.IronBar.ToString() +
                            BlockType.Stick.ToString() + BlockType.Air.ToString() + BlockType.Air.ToString() + BlockType.Stick.ToString() + BlockType.Air.ToString(), BlockType.IronAxe);
        craftingRecipes.Add(BlockType.Air.ToString() + BlockType.Stone.ToString() + BlockType.Air.ToString() + BlockType.Air.ToString() +
                            BlockType.Stick.ToString() + BlockType.Air.ToString() + BlockType.Air.ToString() + BlockType.Stick.ToString() + BlockType.Air.ToString(), BlockType.StoneShovel);

        // Furnace keys follow the same rule; IronOre, Air, Air, Coal joins to IronOreAirAirCoal
        // and gives IronBar.
        furnaceRecipes.Add(BlockType.IronOre.ToString() + BlockType.Air.ToString() + BlockType.Air.ToString() +
                            BlockType.Coal.ToString(), BlockType.IronBar);
        furnaceRecipes.Add(BlockType.Sand.ToString() + BlockType.Air.ToString() + BlockType.Air.ToString() +
                            BlockType.Coal.ToString(), BlockType.Glass);
    }

    // Update is called once per frame
    void Update() {
        // Only Craft and Furnace set a title; any other Mode leaves the previous text.
        if (Mode == CraftingMode.Craft) {
            Title.text = "Crafting";
        }else if (Mode == CraftingMode.Furnace){
            Title.text = "Furnace";
        }

        // Every slot is first cleared to Air and 0, then redrawn from its stack in the same frame,
        // so the reset never shows.
        ResetSlots();
        foreach (UIImageButton button in SlotButtons) {
            CraftingSlotButton csb = button.GetComponent<CraftingSlotButton>();
            button.normalSprite = Inventory.GetBlockIcon(csb.Stack.Type);
            button.hoverSprite = Inventory.GetBlockIcon(csb.Stack.Type);
            button.pressedSprite = Inventory.GetBlockIcon(csb.Stack.Type);
            // Force the sprite to refresh itself
            button.enabled = false;
            button.enabled = true;
            button.transform.FindChild("Amount").gameObject.GetComponent<UILabel>().text = csb.Stack.Amount.ToString();
        }
    }

    /// <summary>
    /// Each ReturnBlocks call runs TryCraft itself; the outcome is forced to Air afterwards
    /// whatever those checks found.
    /// </summary>
    public void Cancel() {
        foreach (UIImageButton button in SlotButtons) {
            button.GetComponent<CraftingSlotButton>().ReturnBlocks();
        }
        outcomeButton.Outcome = BlockType.Air;
    }

    public void TryCraft() {
        // The new dictionary is always replaced by the switch; the default label sits with Craft,
        // so any unlisted Mode uses the crafting table.
        Dictionary<string, BlockType> targetRecipes = new Dictionary<string, BlockType>();

        switch (Mode) {
            case CraftingMode.Craft:
            default:
                targetRecipes = craftingRecipes;
                break;
            case CraftingMode.Furnace:
                targetRecipes = furnaceRecipes;
                break;
        }

        // Reset before searching so that no match leaves the outcome as Air.
        outcomeButton.Outcome = BlockType.Air;
        string craftingString = GetCraftingString();

        // A substring match: slots outside the matched span are not checked, and if several keys
        // match, the first one met while enumerating the dictionary wins. For example slots Air,
        // Wood, Air, Air, Wood give AirWoodAirAirWood, which contains WoodAirAirWood and yields
        // Stick.
        foreach (KeyValuePair<string, BlockType> recipe in targetRecipes) {
            if (craftingString.Contains(recipe.Key)) {
                outcomeButton.Outcome = recipe.Value;
                break;
            }
        }
    }

    /// <summary>
    /// Uses one item from every slot (Air slots stay empty), adds one block of the given type, then
    /// re-runs TryCraft so the outcome matches what is left; two Wood in each Stick slot still
    /// match after one craft.
    /// </summary>
    public void Craft(BlockType type) {
        foreach (UIImageButton button in SlotButtons) {
            button.GetComponent<CraftingSlotButton>().Craft();
        }
        inventory.AddBlock(type);

        TryCraft();
    }

    /// <summary>
    /// Air slots add the text "Air", so empty cells keep their place in the string.
    /// </summary>
    private string GetCraftingString() {
        StringBuilder sb = new StringBuilder();
        foreach (UIImageButton button in SlotButtons) {
            CraftingSlotButton csb = button.GetComponent<CraftingSlotButton>();
            sb.Append(csb.Stack.Type.ToString());
        }
        return sb.ToString();
    }

    private void ResetSlots() {
        foreach (UIImageButton button in SlotButtons) {
            button.normalSprite = "Air";
            button.hoverSprite = "Air";
            button.pressedSprite = "Air";
            // Force the sprite to refresh itself
            button.enabled = false;
            button.enabled = true;
            button.transform.FindChild("Amount").gameObject.GetComponent<UILabel>().text = "0";
        }
    }
}
