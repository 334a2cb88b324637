/*
 * One tile in a shop scroll list, bound to a MyProduct and a click callback by SetProduct. While
 * the product is locked the tile shows a black silhouette with a price panel; once unlocked it
 * shows full colour. The selected product gets a full-alpha background. Highlighting writes the
 * selection back to GameControl, so the manager selects a product by telling every tile which one
 * is chosen. A coroutine cycles the store sprites while the shop is open.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ProductUIListElement : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private GameObject pricePanel;
    [SerializeField]
    private GameObject productImage;

    private MyProduct product;
    private int listPosition;
    private Action<ProductClickAction, MyProduct> onProductClicked;
    private bool isHighlighted;

    /// <summary>
    /// ProductsUIManager places tile i at x = 20 + i * 180, so tile 2 sits at 380.
    /// </summary>
    public const float FIRST_PRODUCT_X = 20f;
    public const float LIST_ELEMENT_WIDTH = 160f;
    public const float LIST_ELEMENTS_DISTANCE = 20f;
    public const float DISTANCE_PRODUCTS_X = LIST_ELEMENT_WIDTH + LIST_ELEMENTS_DISTANCE;

    /// <summary>
    /// Background tint: opaque white when selected, translucent white otherwise.
    /// </summary>
    private readonly Color HIGHLIGHT_COLOR = new Color(1, 1, 1, 1);
    private readonly Color NO_HIGHLIGHT_COLOR = new Color(1, 1, 1, 0.39215686274509803921568627450980f);

    public void SetProduct(MyProduct product, int listPosition, Action<ProductClickAction, MyProduct> onProductClicked)
    {
        this.product = product;
        this.listPosition = listPosition;
        this.onProductClicked = onProductClicked;

        SetProductImage();
        SetProductPrice();

        // Restores the stored selection when the list is first built; this also calls
        // SelectProductWithId again for the same id.
        if (GameControl.gameControl.IsProductWithIdSelected(product.GetProductId()))
        {
            HighlightProductUIElement();
        }
    }

    public MyProduct GetProduct()
    {
        return product;
    }

    public void UpdateHighlightForSelectedProduct(MyProduct selectedProduct)
    {
        // Ids are compared as strings, so a different object with the same id still counts as
        // selected.
        if (product.GetProductId() != selectedProduct.GetProductId())
        {
            RemoveHighlight();
        }
        else
        {
            HighlightProductUIElement();
        }
    }

    private void SetOnPositionIndex()
    {
        RectTransform rect = GetComponent<RectTransform>();
        float newX = listPosition * DISTANCE_PRODUCTS_X;
        rect.anchoredPosition = new Vector2(newX, 0);
    }

    private void SetProductImage()
    {
        if (product.GetType() == typeof(Crusher))
        {
            // Crusher sprites get a wide 160 by 60 box, while other products keep the prefab size.
            // The check is on the exact type, so subclasses of Crusher are not resized.
            productImage.GetComponent<RectTransform>().sizeDelta = new Vector2(LIST_ELEMENT_WIDTH, 60);
        }
        // Only the first sprite is shown statically; StartGifAnimation cycles through the rest.
        productImage.GetComponent<Image>().sprite = product.GetStoreSprites()[0];
        if (!(GameControl.gameControl.IsProductWithIdUnlocked(product.GetProductId())))
        {
            //product locked
            pricePanel.SetActive(true);
            // Tinting an Image black keeps only the sprite's shape.
            productImage.GetComponent<Image>().color = new Color(0, 0, 0, 1);
        }
        else
        {
            //product unlocked
            pricePanel.SetActive(false);
            productImage.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        }
    }

    private void SetProductPrice()
    {
        if (GameControl.gameControl.IsProductWithIdUnlocked(product.GetProductId()))
        {
            pricePanel.SetActive(false);
        }
        else
        {
            pricePanel.SetActive(true);
            pricePanel.GetComponentInChildren<Text>().text = product.GetCost().ToString();
        }
    }

    public void HighlightProductUIElement()
    {
        if (!isHighlighted)
        {
            GetComponent<Image>().color = HIGHLIGHT_COLOR;
            // Selection is stored as a side effect of highlighting, which is how
            // RemoveHighlightsFromProductsExcept ends up recording the new choice.
            GameControl.gameControl.SelectProductWithId(product.GetProductId());
            isHighlighted = true;
        }
    }

    public void RemoveHighlight()
    {
        if (isHighlighted)
        {
            GetComponent<Image>().color = NO_HIGHLIGHT_COLOR;
            isHighlighted = false;
        }
    }

    public void UpdateProduct()
    {
        SetProductImage();
        SetProductPrice();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // An already selected tile sends NONE, which the manager ignores. An owned tile sends
        // PRODUCT_SELECTED, and a locked one sends PRODUCT_UNLOCK to open the confirm panel.
        if (!(GameControl.gameControl.IsProductWithIdSelected(product.GetProductId())))
        {
            if (GameControl.gameControl.IsProductWithIdUnlocked(product.GetProductId()))
            {
                onProductClicked(ProductClickAction.PRODUCT_SELECTED, product);
            }
            else
            {
                onProductClicked(ProductClickAction.PRODUCT_UNLOCK, product);
            }
        }
        else
        {
            onProductClicked(ProductClickAction.NONE, product);
        }
    }

    public IEnumerator StartGifAnimation()
    {
        // Sprites are loaded once per run of the animation.
        Sprite[] sprites = product.GetStoreSprites();
        Image spriteRend = productImage.GetComponent<Image>();

        int i = 0;
        // The static flag is read only at the top of each pass, so the loop ends after its current
        // waits when the shop closes.
        while (ProductsUIManager.IS_SHOP_OPEN)
        {
            spriteRend.sprite = sprites[i];
            // Realtime waits keep the animation going with timeScale at 0. With three sprites,
            // sprite 0 stays 0.7 s, sprite 1 0.2 s and sprite 2 0.7 s before the cycle restarts.
            yield return new WaitForSecondsRealtime(.2f);
            if (i == 0)
            {
                yield return new WaitForSecondsRealtime(.5f);
            }
            i++;
            if (i >= sprites.Length)
            {
                yield return new WaitForSecondsRealtime(.5f);
                i = 0;
            }
        }
    }
}
