/*
 * Base shop item holding an id, a price and the names of its store sprites, which are loaded from
 * Resources on request.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MyProduct
{
    private string productId;
    private int cost;
    private string[] storeSpriteNames;
    private string storeSpriteDir;
    
    /// <summary>
    /// params lets callers list sprite names inline or pass an array, as PowerUpShopBehaviour does.
    /// </summary>
    public MyProduct(string productId, int cost, string storeSpriteDir, params string[] storeSpriteNames)
    {
        this.productId = productId;
        this.cost = cost;
        this.storeSpriteDir = storeSpriteDir;
        this.storeSpriteNames = storeSpriteNames;
    }

    public string GetProductId()
    {
        return productId;
    }

    public int GetCost()
    {
        return cost;
    }

    public Sprite[] GetStoreSprites()
    {
        // Sprites are loaded again on every call, one per stored name, in the stored order.
        Sprite[] sprites = new Sprite[storeSpriteNames.Length];
        for (int i = 0; i < sprites.Length; i++)
        {
            // The directory is prefixed with no separator added, so it has to carry its own
            // trailing slash. A missing asset loads as null.
            sprites[i] = Resources.Load<Sprite>(storeSpriteDir + storeSpriteNames[i]);
        }
        return sprites;
    }
}
