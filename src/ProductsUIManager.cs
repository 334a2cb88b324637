/*
 * Runs the shop screen. It fills the crusher and bag scroll lists with tiles the first time the
 * shop opens, keeps the valuta and unlocked counters current, and switches between the items and
 * power-ups tabs. Tile clicks come back through OnProductClicked, which either opens a
 * confirm-purchase panel or moves the highlight to the chosen product. The panel reports back
 * through ConfirmPurchaseCallback: a valuta purchase is finished at once, while a money purchase
 * is handed to UnityPurchaser. The static IS_SHOP_OPEN flag keeps the crusher tiles' sprite
 * animations running.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProductsUIManager : MonoBehaviour
{
    [SerializeField]
    private GameObject containerPanel;
    [SerializeField]
    private GameObject itemsButton;
    [SerializeField]
    private GameObject powerUpsButton;
    [SerializeField]
    private GameObject itemsPanel;
    [SerializeField]
    private GameObject powerUpsPanel;
    [SerializeField]
    private GameObject valutaCounterTextObj;
    [SerializeField]
    private GameObject unlockedCrushersCounterObj;
    [SerializeField]
    private GameObject unlockedBagsCounterObj;
    [SerializeField]
    private GameObject crushersScrollContentViewObj;
    [SerializeField]
    private GameObject bagsScrollContentViewObj;

    [SerializeField]
    private GameObject productListElementPrefab;
    [SerializeField]
    private GameObject confirmPurchasePanelPrefab;
    /// <summary>
    /// At most one confirm panel exists; a new unlock click destroys the old one first.
    /// </summary>
    private GameObject confirmPanel;

    /// <summary>
    /// Static and public so the tiles' animation coroutines can poll it without a reference to this
    /// manager.
    /// </summary>
    public static bool IS_SHOP_OPEN = false;

    public void OnCanvasOpened()
    {
        // Lists are built only when empty, so reopening the shop reuses the tiles and only
        // refreshes the counters.
        if (crushersScrollContentViewObj.transform.childCount == 0)
        {
            InitializeCrushersScrollView();
        }
        if (bagsScrollContentViewObj.transform.childCount == 0)
        {
            InitializeBagsScrollView();
        }

        UpdateValutaCounter();
        UpdateUnlockedProductsCounter();
        IS_SHOP_OPEN = true;
        // Only crusher tiles are animated. Child i is taken to be the tile for ALL_CRUSHERS[i],
        // which holds because InitializeCrushersScrollView creates them in that order under an
        // empty parent. Each open starts a new set of coroutines on this component.
        for (int i = 0; i < Crushers.ALL_CRUSHERS.Length; i++)
        {
            Transform child = crushersScrollContentViewObj.transform.GetChild(i);
            StartCoroutine(child.GetComponent<ProductUIListElement>().StartGifAnimation());
        }
    }
 
    private void InitializeCrushersScrollView()
    {
        // The width covers every tile plus the left margin: with seven crushers, 7 * 180 + 20 =
        // 1280. The height is kept as set in the scene.
        float scrollContentWidth = (Crushers.ALL_CRUSHERS.Length * ProductUIListElement.DISTANCE_PRODUCTS_X) + ProductUIListElement.FIRST_PRODUCT_X;
        float scrollContentHeight = crushersScrollContentViewObj.GetComponent<RectTransform>().sizeDelta.y;
        crushersScrollContentViewObj.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollContentWidth, scrollContentHeight);

        // One delegate is shared by all tiles, so every tile click lands in OnProductClicked.
        Action<ProductClickAction, MyProduct> callback = OnProductClicked;

        for (int i = 0; i < Crushers.ALL_CRUSHERS.Length; i++)
        {
            GameObject newProductListElement = Instantiate(productListElementPrefab, crushersScrollContentViewObj.transform);
            newProductListElement.GetComponent<ProductUIListElement>().SetProduct(Crushers.ALL_CRUSHERS[i], i, callback);
            // The position is set after SetProduct and overrides whatever the prefab had.
            newProductListElement.GetComponent<RectTransform>().anchoredPosition = new Vector2((i * ProductUIListElement.DISTANCE_PRODUCTS_X) + ProductUIListElement.FIRST_PRODUCT_X, 0);
        }
    }

    private void InitializeBagsScrollView()
    {
        float scrollContentWidth = (Bags.ALL_BAGS.Length * ProductUIListElement.DISTANCE_PRODUCTS_X) + ProductUIListElement.FIRST_PRODUCT_X;
        float scrollContentHeight = bagsScrollContentViewObj.GetComponent<RectTransform>().sizeDelta.y;
        bagsScrollContentViewObj.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollContentWidth, scrollContentHeight);

        Action<ProductClickAction, MyProduct> callback = OnProductClicked;

        for (int i = 0; i < Bags.ALL_BAGS.Length; i++)
        {
            GameObject newProductListElement = Instantiate(productListElementPrefab, bagsScrollContentViewObj.transform);
            newProductListElement.GetComponent<ProductUIListElement>().SetProduct(Bags.ALL_BAGS[i], i, callback);
            newProductListElement.GetComponent<RectTransform>().anchoredPosition = new Vector2((i * ProductUIListElement.DISTANCE_PRODUCTS_X) + ProductUIListElement.FIRST_PRODUCT_X, 0);
        } 
    }

    public void OnItemsButtonClicked()
    {
        // The visible tab's button is made non-interactable, so it reads as selected and can't be
        // pressed again.
        itemsButton.GetComponent<Button>().interactable = false;
        powerUpsButton.GetComponent<Button>().interactable = true;

        powerUpsPanel.SetActive(false);
        itemsPanel.SetActive(true);
    }

    public void OnPowerUpsButtonClicked()
    {
        itemsButton.GetComponent<Button>().interactable = true;
        powerUpsButton.GetComponent<Button>().interactable = false;

        itemsPanel.SetActive(false);
        powerUpsPanel.SetActive(true);
    }

    public void OnProductClicked(ProductClickAction action, MyProduct product)
    {
        switch (action)
        {
            case ProductClickAction.PRODUCT_UNLOCK:
                //show confirm panel
                if (confirmPanel != null)
                {
                    Destroy(confirmPanel);
                }
                // The panel is parented under containerPanel, so it moves with the sliding shop
                // panel.
                confirmPanel = Instantiate(confirmPurchasePanelPrefab, containerPanel.transform);
                // The displayed price string comes from UnityPurchaser, separate from the valuta
                // cost held in the product.
                string priceString = GetComponent<UnityPurchaser>().GetPriceStringForProduct(product.GetProductId());
                confirmPanel.GetComponent<ConfirmPurchasePanel>().Initialize(product, priceString, ConfirmPurchaseCallback);
                break;
            case ProductClickAction.PRODUCT_SELECTED:
                //set product to active and remove highlight from all others
                RemoveHighlightsFromProductsExcept(product);
                break;
            default:
                break;
        }
    }

    public void ConfirmPurchaseCallback(ConfirmPurchaseEvent confirmEvent, MyProduct product)
    {
        switch (confirmEvent)
        {
            case ConfirmPurchaseEvent.PURCHASE_CANCEL:
                //destroy panel
                CloseConfirmPanel();
                break;
            case ConfirmPurchaseEvent.PURCHASE_WITH_FLIES:
                // The product is unlocked before its cost is subtracted from the valuta.
                UnlockProductWithValuta(product);
                PurchaseFinished(product);
                break;
            case ConfirmPurchaseEvent.PURCHASE_WITH_MONEY:
                //consume a specific product from productmanager
                UnlockProductWithMoney(product);
                break;
            default:
                break;
        }
    }

    private void CloseConfirmPanel()
    {
        Destroy(confirmPanel);
    }

    private void UnlockProductWithValuta(MyProduct product)
    {
        GameControl.gameControl.UnlockProductWithId(product.GetProductId());
        GameControl.gameControl.SubstractValuta(product.GetCost());
    }

    private void UnlockProductWithMoney(MyProduct product)
    {
        GetComponent<UnityPurchaser>().PurchaseProduct(product.GetProductId());
    }

    public void PurchaseFinished(MyProduct product)
    {
        // Order matters here. The tile is first redrawn as unlocked, and then the highlight moves
        // to it, which records the product as selected in GameControl. A power-up is neither a
        // Crusher nor a Bag, so for it the first two steps do nothing and only the counters and
        // the panel are updated.
        UpdateProductListElement(product);
        RemoveHighlightsFromProductsExcept(product);
        UpdateCounters();
        CloseConfirmPanel();
    }
    
    private void UpdateProductListElement(MyProduct product)
    {
        if (product.GetType() == typeof(Crusher))
        {
            // Exact type checks mean only Crusher and Bag instances find their tile.
            Transform crusherListElement = crushersScrollContentViewObj.transform.GetChild(GetListPositionOfProduct(product));
            crusherListElement.GetComponent<ProductUIListElement>().UpdateProduct();
        }
        else if(product.GetType() == typeof(Bag))
        {
            Transform bagListElement = bagsScrollContentViewObj.transform.GetChild(GetListPositionOfProduct(product));
            bagListElement.GetComponent<ProductUIListElement>().UpdateProduct();
        }
    }

    public int GetListPositionOfProduct(MyProduct product)
    {
        if (product.GetType() == typeof(Crusher))
        {
            for (int i = 0; i < Crushers.ALL_CRUSHERS.Length; i++)
            {
                if (Crushers.ALL_CRUSHERS[i].GetProductId() == product.GetProductId())
                {
                    return i;
                }
            }
        }
        else if (product.GetType() == typeof(Bag))
        {
            for (int i = 0; i < Bags.ALL_BAGS.Length; i++)
            {
                if (Bags.ALL_BAGS[i].GetProductId() == product.GetProductId())
                {
                    return i;
                }
            }
        }
        // Also reached when no id matches, which gives the same index as the first tile.
        return 0;
    }

    private void RemoveHighlightsFromProductsExcept(MyProduct product)
    {
        if (product.GetType() == typeof(Crusher))
        {
            for (int i = 0; i < Crushers.ALL_CRUSHERS.Length; i++)
            {
                Transform crusherListElement = crushersScrollContentViewObj.transform.GetChild(i);
                crusherListElement.GetComponent<ProductUIListElement>().UpdateHighlightForSelectedProduct(product);
            }
        }
        else if (product.GetType() == typeof(Bag))
        {
            for (int i = 0; i < Bags.ALL_BAGS.Length; i++)
            {
                Transform bagListElement = bagsScrollContentViewObj.transform.GetChild(i);
                bagListElement.GetComponent<ProductUIListElement>().UpdateHighlightForSelectedProduct(product);
            }
        }
    }

    private void UpdateCounters()
    {
        UpdateValutaCounter();
        UpdateUnlockedProductsCounter();
    }

    public void UpdateValutaCounter()
    {
        valutaCounterTextObj.GetComponent<Text>().text = GameControl.gameControl.GetValuta().ToString();
    }

    public void UpdateUnlockedProductsCounter()
    {
        // Shows, for example, "3/7" when three of the seven crushers are unlocked.
        unlockedCrushersCounterObj.GetComponent<Text>().text = GameControl.gameControl.GetAmountOfCrushersUnlocked() + "/" + Crushers.ALL_CRUSHERS.Length;
        unlockedBagsCounterObj.GetComponent<Text>().text = GameControl.gameControl.GetAmountOfBagsUnlocked() + "/" + Bags.ALL_BAGS.Length;
    }

    public void OnCloseButtonClicked()
    {
        StartCoroutine(GetComponent<CanvasManager>().CloseShopCanvas());
        // Cleared right away, before the slide finishes, so the tile animations stop while the
        // panel is still moving out.
        IS_SHOP_OPEN = false;
    }

    public void OnRestorePurchasesButtonClicked()
    {
        GetComponent<UnityPurchaser>().RestorePurchases();
    }
}
