/*
 * Sells five consumable coin packs through Unity IAP and credits them on the stage. Start
 * registers each product under one id shared by the Apple App Store and Google Play. Once the
 * store reports back, OnInitialized keeps the controller and passes every product to the stage for
 * its price. BuyProduct starts a purchase only after that callback, and only for an available
 * product. ProcessPurchase maps the bought id to pack index 0 to 4 for
 * BKStage.PurchaseCoinPackage.
 */
using System;


using UnityEngine;

using UnityEngine.Purchasing;
public class BKUnityIAPHelper : MonoBehaviour, IStoreListener
{
    private BKStage _stage;

    public const string BLOCKING_COIN_PACKAGE_0_PRODUCT_ID  = "blocking.coin_pack_0";
    public const string BLOCKING_COIN_PACKAGE_1_PRODUCT_ID  = "blocking.coin_pack_1";
    public const string BLOCKING_COIN_PACKAGE_2_PRODUCT_ID  = "blocking.coin_pack_2";
    public const string BLOCKING_COIN_PACKAGE_3_PRODUCT_ID  = "blocking.coin_pack_3";
    public const string BLOCKING_COIN_PACKAGE_4_PRODUCT_ID  = "blocking.coin_pack_4";

    private IStoreController _controller;
    private IExtensionProvider _extensions;

    private void Awake()
    {
        _stage = GameObject.FindObjectOfType<BKStage>();
    }

    void Start()
    {
        this.Initialize();
    }

    public void Initialize()
    {
        // This guard only trips after OnInitialized has run, and it stops a second call from
        // registering the catalog again.
        if(this.IsInitialized())
        {
            return;
        }

        StandardPurchasingModule _module = StandardPurchasingModule.Instance();
        ConfigurationBuilder _builder = ConfigurationBuilder.Instance( _module );
        _builder.AddProduct( BLOCKING_COIN_PACKAGE_0_PRODUCT_ID, ProductType.Consumable, new IDs {
            { BLOCKING_COIN_PACKAGE_0_PRODUCT_ID, AppleAppStore.Name },
            { BLOCKING_COIN_PACKAGE_0_PRODUCT_ID, GooglePlay.Name },
        } );
        _builder.AddProduct( BLOCKING_COIN_PACKAGE_1_PRODUCT_ID, ProductType.Consumable, new IDs {
            { BLOCKING_COIN_PACKAGE_1_PRODUCT_ID, AppleAppStore.Name },
            { BLOCKING_COIN_PACKAGE_1_PRODUCT_ID, GooglePlay.Name },
        } );
        _builder.AddProduct( BLOCKING_COIN_PACKAGE_2_PRODUCT_ID, ProductType.Consumable, new IDs {
            { BLOCKING_COIN_PACKAGE_2_PRODUCT_ID, AppleAppStore.Name },
            { BLOCKING_COIN_PACKAGE_2_PRODUCT_ID, GooglePlay.Name },
        } );
        _builder.AddProduct( BLOCKING_COIN_PACKAGE_3_PRODUCT_ID, ProductType.Consumable, new IDs {
            { BLOCKING_COIN_PACKAGE_3_PRODUCT_ID, AppleAppStore.Name },
            { BLOCKING_COIN_PACKAGE_3_PRODUCT_ID, GooglePlay.Name },
        } );
        _builder.AddProduct( BLOCKING_COIN_PACKAGE_4_PRODUCT_ID, ProductType.Consumable, new IDs {
            { BLOCKING_COIN_PACKAGE_4_PRODUCT_ID, AppleAppStore.Name },
            { BLOCKING_COIN_PACKAGE_4_PRODUCT_ID, GooglePlay.Name },
        } );
        // This is asynchronous, and the result arrives later through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize( this, _builder );
    }

    private bool IsInitialized()
    {
        // Both are set together in OnInitialized, so this is true only after a successful
        // initialization.
        return _controller != null && _extensions != null;
    }

    public void BuyProduct(string productID)
    {
        if(this.IsInitialized())
        {
            // An id with no matching product, or a product that is not available, starts no
            // purchase and reports nothing back.
            Product product = _controller.products.WithID(productID);

            if(product != null && product.availableToPurchase)
            {
                // Buy the product
               _controller.InitiatePurchase(product);
            }
            else
            {
            }
        }
        else
        {
        }
    }

    // Unity IAP
    public void OnInitialized (IStoreController controller_, IExtensionProvider extensions_)
    {
        _controller = controller_;
        _extensions = extensions_;

        // Each product the controller reports is handed to the stage to set its price.
        foreach(Product product in _controller.products.all)
        {
            _stage.SetStoreItemPrice(product);
        }
    }

    /// <summary>
    /// Failure is ignored, so _controller stays null and BuyProduct does nothing.
    /// </summary>
    public void OnInitializeFailed (  InitializationFailureReason error_ )
    {
    }

    public PurchaseProcessingResult ProcessPurchase ( PurchaseEventArgs args_ )
    {
        int _code = -1;

        // The comparison is ordinal, so ids must match exactly, including case.
        if(String.Equals(args_.purchasedProduct.definition.id, BLOCKING_COIN_PACKAGE_0_PRODUCT_ID, StringComparison.Ordinal))
        {
            _code = 0;
        }
        else if(String.Equals(args_.purchasedProduct.definition.id, BLOCKING_COIN_PACKAGE_1_PRODUCT_ID, StringComparison.Ordinal))
        {
            _code = 1;
        }
        else if(String.Equals(args_.purchasedProduct.definition.id, BLOCKING_COIN_PACKAGE_2_PRODUCT_ID, StringComparison.Ordinal))
        {
            _code = 2;
        }
        else if(String.Equals(args_.purchasedProduct.definition.id, BLOCKING_COIN_PACKAGE_3_PRODUCT_ID, StringComparison.Ordinal))
        {
            _code = 3;
        }
        else if(String.Equals(args_.purchasedProduct.definition.id, BLOCKING_COIN_PACKAGE_4_PRODUCT_ID, StringComparison.Ordinal))
        {
            _code = 4;
        }

        // An unrecognised id credits nothing.
        if(_code != -1)
        {
           _stage.PurchaseCoinPackage(_code);
        }

        // Complete is returned for every id, which tells Unity IAP the purchase is finished, so it
        // is not kept pending.
        return PurchaseProcessingResult.Complete;
    }
    public void OnPurchaseFailed ( Product i, PurchaseFailureReason error_ )
    {
    }
}
