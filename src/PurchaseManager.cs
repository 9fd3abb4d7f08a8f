/*
 * Wraps Unity IAP for consumable skip packs. Start records the scene instance and calls Init,
 * which registers each consumableRewards entry as a consumable and passes that instance to
 * UnityPurchasing as the listener. The store answers through OnInitialized or OnInitializeFailed,
 * which clear the in-progress flag and raise the static events. BuyProduct starts a purchase only
 * after initialization, and ProcessPurchase adds the matching reward's skips to Profile before
 * raising OnPurchase.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class ProductReward
{
    public string id;
    public int skips;
    public float cost;
}

public class PurchaseManager : MonoBehaviour, IStoreListener
{
    public delegate void EventHandler();

    public static event EventHandler OnInit;
    public static event EventHandler OnInitFail;

    public delegate void ProductEventHandler(Product product);

    public static event ProductEventHandler OnPurchase;
    public static event ProductEventHandler OnPurchaseFail;

    /// <summary>
    /// Set in Start and passed to the store by Init as its listener, so Init needs a started
    /// PurchaseManager first.
    /// </summary>
    static PurchaseManager instance;

    static IStoreController mStoreController;
    static IExtensionProvider mStoreExtensionProvider;

    /// <summary>
    /// Stops a second Initialize while the store has not answered yet; both store callbacks clear
    /// it.
    /// </summary>
    static bool initInProgress = false;

    public static ProductReward[] consumableRewards = new ProductReward[]
    {
        new ProductReward() { id = "com.aldelia.colorama.color.puzzle.iap.5keys", cost = 1f, skips = 5 }
    };

    void Start()
    {
        instance = this;

        if(mStoreController == null)
        {
            Init();
        }
    }

    public static void Init()
    {
        if(initInProgress || isInitialized) { return; }

        initInProgress = true;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach(var reward in consumableRewards)
        {
            builder.AddProduct(reward.id, ProductType.Consumable);
        }

        UnityPurchasing.Initialize(instance, builder);
    }

    public static bool isInitialized
    {
        get
        {
            // Both are assigned together in OnInitialized, so a null in either means
            // initialization never succeeded.
            return mStoreController != null && mStoreExtensionProvider != null;
        }
    }

    public static Product[] products
    {
        get
        {
            // Returns an empty array instead of null so callers can loop over it without a check.
            if(!isInitialized) { return new Product[0]; }

            return mStoreController.products.all;
        }
    }

    public static ProductReward GetReward(string id)
    {
        foreach(var reward in consumableRewards)
        {
            // The ordinal match is case-sensitive, and an unknown id returns null.
            if(string.Equals(id, reward.id, StringComparison.Ordinal)) { return reward; }
        }
        return null;
    }

    public static void BuyProduct(string productId)
    {
        if(isInitialized)
        {
            Product product = mStoreController.products.WithID(productId);

            // WithID gives null for an id not registered in Init, and a purchase starts only when
            // the store marks the product purchasable.
            if(product != null && product.availableToPurchase)
            {
                mStoreController.InitiatePurchase(product);
            }
            else
            {
            }
        }
        else
        {
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        initInProgress = false;

        mStoreController = controller;
        mStoreExtensionProvider = extensions;

        if(OnInit != null)
        {
            OnInit();
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        initInProgress = false;

        if(OnInitFail != null)
        {
            OnInitFail();
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        foreach(var reward in consumableRewards)
        {
            if(String.Equals(args.purchasedProduct.definition.id, reward.id, StringComparison.Ordinal))
            {
                // The single pack adds 5, so 2 skips become 7. An unmatched id credits nothing but
                // is still returned as Complete.
                Profile.skipsCount += reward.skips;

                if(OnPurchase != null)
                {
                    OnPurchase(args.purchasedProduct);
                }
                break;
            }
        }

        // Complete tells the store the consumable has been delivered, which finishes the
        // transaction.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if(OnPurchaseFail != null)
        {
            OnPurchaseFail(product);
        }
    }
}
