using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sells crushers, bags, power-ups and no-ads for real money through Unity In-App Purchasing, and
/// hands what was paid for to GameControl and the shop.
/// </summary>
public class UnityPurchaser : MonoBehaviour, IStoreListener
{
    private IStoreController storeController;
    private IExtensionProvider storeExtensionProvider;

    private void Start()
    {
        InitializePurchasing();
    }

    private void InitializePurchasing()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (Crusher crusher in Crushers.ALL_CRUSHERS)
        {
            builder.AddProduct(crusher.GetProductId(), ProductType.NonConsumable);
        }
        foreach (Bag bag in Bags.ALL_BAGS)
        {
            builder.AddProduct(bag.GetProductId(), ProductType.NonConsumable);
        }
        // Power-ups are used up in play, so they can be bought again and again.
        builder.AddProduct(GameControl.ID_POWER_UP_GOLD, ProductType.Consumable);
        builder.AddProduct(GameControl.ID_POWER_UP_ROCK, ProductType.Consumable);
        builder.AddProduct(GameControl.ID_POWER_UP_LIFE, ProductType.Consumable);
        builder.AddProduct(GameControl.NO_ADS_PURCHASE_ID.ToString(), ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return storeController != null && storeExtensionProvider != null;
    }

    /// <summary>
    /// Null while the store is not initialised or when it does not know the id; callers then
    /// show no price.
    /// </summary>
    public string GetPriceStringForProduct(string id)
    {
        if (!IsInitialized())
        {
            return null;
        }
        Product product = storeController.products.WithID(id);
        return product != null ? product.metadata.localizedPriceString : null;
    }

    public void PurchaseProduct(string id)
    {
        if (!IsInitialized())
        {
            Debug.Log("Purchase of " + id + " failed: store not initialized");
            return;
        }
        Product product = storeController.products.WithID(id);
        if (product != null && product.availableToPurchase)
        {
            storeController.InitiatePurchase(product);
        }
        else
        {
            Debug.Log("Purchase of " + id + " failed: product not available");
        }
    }

    public void PurchaseNoAds()
    {
        PurchaseProduct(GameControl.NO_ADS_PURCHASE_ID.ToString());
    }

    /// <summary>
    /// Restored products arrive through ProcessPurchase, like new purchases.
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("Restore purchases failed: store not initialized");
            return;
        }
        storeExtensionProvider.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(result =>
        {
            Debug.Log("Restore purchases finished: " + (result ? "success" : "failed"));
        });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Store initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string id = args.purchasedProduct.definition.id;
        if (id == GameControl.NO_ADS_PURCHASE_ID.ToString())
        {
            GameControl.gameControl.NoAdsPurchased();
        }
        else
        {
            GameControl.gameControl.UnlockProductWithId(id);
            // The shop's lists exist only while it is open; otherwise there is nothing to refresh.
            if (ProductsUIManager.IS_SHOP_OPEN)
            {
                GetComponent<ProductsUIManager>().PurchaseFinished(GetProductForId(id));
            }
        }
        return PurchaseProcessingResult.Complete;
    }

    private MyProduct GetProductForId(string id)
    {
        Crusher crusher = GameControl.gameControl.GetCrusherForId(id);
        if (crusher != null)
        {
            return crusher;
        }
        Bag bag = GameControl.gameControl.GetBagForId(id);
        if (bag != null)
        {
            return bag;
        }
        // A power-up: a plain MyProduct, which leaves the crusher and bag lists untouched.
        return new MyProduct(id, 0, string.Empty);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
    }
}
