/// <summary>
/// What a click on a shop item asks for: unlocking a locked item, selecting an unlocked one, or nothing
/// for the item already selected.
/// </summary>
public enum ProductClickAction
{
    PRODUCT_UNLOCK,
    PRODUCT_SELECTED,
    NONE
}
