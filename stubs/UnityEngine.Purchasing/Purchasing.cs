// Stand-in for Unity In-App Purchasing (UnityEngine.Purchasing): the store lists the products with a placeholder price and declines every payment unless a test lets it pay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
    public enum ProductType {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult {
        /// <summary>
        /// Only Complete exists here; the real enum also has Pending, for purchases confirmed
        /// later.
        /// </summary>
        Complete
    }

    /// <summary>
    /// A single reason here, where the real enum lists many kinds of failure.
    /// </summary>
    public enum PurchaseFailureReason {
        PaymentDeclined
    }

    // Empty: the stand-in store never fails to initialise.
    public enum InitializationFailureReason {
    }

    public interface IStoreListener {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider {
        T GetExtension<T>();
    }

    public interface IGooglePlayStoreExtensions {
        void RestoreTransactions(Action<bool> callback);
    }

    public class StandardPurchasingModule {
        private StandardPurchasingModule() {
        }

        public static StandardPurchasingModule Instance() {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder() {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type) {
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
            StandInStoreController controller = new StandInStoreController(listener, builder.definitions);
            // The listener hears of success during this call, while the real store answers
            // asynchronously after querying the shop.
            listener.OnInitialized(controller, controller);
        }
    }

    public class ProductDefinition {
        public string id { get; }
        internal ProductType type { get; }

        internal ProductDefinition(string id, ProductType type) {
            this.id = id;
            this.type = type;
        }
    }

    public class ProductMetadata {
        public string localizedPriceString { get; }

        internal ProductMetadata(string localizedPriceString) {
            this.localizedPriceString = localizedPriceString;
        }
    }

    public class Product {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }

        internal Product(ProductDefinition definition) {
            this.definition = definition;
            metadata = new ProductMetadata("$0.99 (placeholder)");
            availableToPurchase = true;
        }
    }

    public class ProductCollection {
        private readonly List<Product> all = new List<Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions) {
            foreach (ProductDefinition definition in definitions) {
                all.Add(new Product(definition));
            }
        }

        public Product WithID(string id) {
            return all.Find(product => product.definition.id == id);
        }
    }

    public class PurchaseEventArgs {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product purchasedProduct) {
            this.purchasedProduct = purchasedProduct;
        }
    }

    /// <summary>
    /// The stand-in's own switch and ledger; only tests touch them.
    /// </summary>
    public static class StandInStore {
        // Only tests set this; the player's store always declines.
        public static bool paymentsAccepted;

        // Ids of the paid non-consumables, in the order they were bought. Kept in memory only, so no file
        // can fill it; it outlives a new start, as a store account outlives a reinstall.
        public static readonly List<string> paid = new List<string>();

        static StandInStore() {
            World.NewProcess += () => paymentsAccepted = false;
        }
    }

    internal class StandInStoreController : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions {
        private readonly IStoreListener listener;

        public ProductCollection products { get; }

        internal StandInStoreController(IStoreListener listener, IEnumerable<ProductDefinition> definitions) {
            this.listener = listener;
            products = new ProductCollection(definitions);
        }

        public void InitiatePurchase(Product product) {
            string id = product.definition.id;
            // The payment sheet takes the screen for a moment.
            World.LeaveApp();
            if (!StandInStore.paymentsAccepted) {
                Debug.Log("Store: payment for " + id + " declined");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            Debug.Log("Store: " + id + " paid");
            if (product.definition.type == ProductType.NonConsumable && !StandInStore.paid.Contains(id)) {
                StandInStore.paid.Add(id);
            }
            // ProcessPurchase runs inside InitiatePurchase and its result is ignored, where the
            // real store calls back later and can hold a pending purchase for redelivery.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() {
            if (this is T extension) {
                return extension;
            }
            return default(T);
        }

        public void RestoreTransactions(Action<bool> callback) {
            if (StandInStore.paid.Count == 0) {
                Debug.Log("Store: nothing to restore");
            }
            foreach (string id in StandInStore.paid) {
                Product product = products.WithID(id);
                if (product != null) {
                    Debug.Log("Store: restores " + id);
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            }
            // The callback always gets true, after any restored purchases have gone through
            // ProcessPurchase; the real store can report failure.
            callback(true);
        }
    }
}
