using UnityEngine;

public class Bags
{
    /// <summary>
    /// Ids are built as "bag" plus a number, giving "bag1" to "bag4". Bag previews are not animated,
    /// so each bag has one store sprite.
    /// </summary>
    public static readonly Bag CRATE_DEFAULT = new Bag(Bag.ID_PREFIX + 1, 0, 0, "DefaultCrate");
    public static readonly Bag BAG_LEATHER_POUCH = new Bag(Bag.ID_PREFIX + 2, 1000, 1, "LeatherPouchBag");
    public static readonly Bag BAG_MINE_CART = new Bag(Bag.ID_PREFIX + 3, 2000, 2, "MineCartBag");
    public static readonly Bag BAG_TREASURE_CHEST = new Bag(Bag.ID_PREFIX + 4, 3000, 3, "TreasureChestBag");

    /// <summary>
    /// This order is the shop list order, as for the crushers.
    /// </summary>
    public static readonly Bag[] ALL_BAGS = { CRATE_DEFAULT, BAG_LEATHER_POUCH, BAG_MINE_CART, BAG_TREASURE_CHEST };
}
