/// <summary>
/// Two modes; Craft, as value 0, is what an unset field holds.
/// </summary>
public enum CraftingMode
{
    Craft,
    Furnace
}
