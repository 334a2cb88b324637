/*
 * Shop tile for one of three power-ups. On Start it turns the inspector's powerUpId into a price
 * and a GameControl product id, shows the price on its child Text and wraps everything in a
 * MyProduct. A click always asks ProductsUIManager to open the purchase confirmation for that
 * product.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PowerUpShopBehaviour : MonoBehaviour, IPointerClickHandler
{
    //id -> valuta
    public const int PRICE_ONE = 150;
    /// <summary>
    /// All three power-ups cost the same 150.
    /// </summary>
    public const int PRICE_TWO = 150;
    public const int PRICE_THREE = 150;

    [SerializeField]
    private GameObject shopManager;

    public int powerUpId;
    public string[] storeSpriteNames;
    public string storeSpriteDir;

    private MyProduct product;

    void Start()
    {
        int cost = 0;
        string productId = string.Empty;

        if (powerUpId == 1)
        {
            cost = PRICE_ONE;
            productId = GameControl.ID_POWER_UP_GOLD;
        }
        else if (powerUpId == 2)
        {
            cost = PRICE_TWO;
            productId = GameControl.ID_POWER_UP_ROCK;
        }
        else if (powerUpId == 3)
        {
            cost = PRICE_THREE;
            productId = GameControl.ID_POWER_UP_LIFE;
        }
        else
        {
            // Any id other than 1, 2 or 3 stops Start here and leaves product null.
            throw new Exception("No Power-up for id: " + powerUpId);
        }

        GetComponentInChildren<Text>().text = cost.ToString();
        product = new MyProduct(productId, cost, storeSpriteDir, storeSpriteNames);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Never sends PRODUCT_SELECTED or NONE, so even an owned power-up opens the confirm panel.
        shopManager.GetComponent<ProductsUIManager>().OnProductClicked(ProductClickAction.PRODUCT_UNLOCK, product);
    }
}
