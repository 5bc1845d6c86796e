/*
 * Builds the main-menu shop and handles its purchases. Gold-priced unit, epic unit, upgrade and
 * special buttons are cloned from scene templates. Real-money buttons are added once Unity IAP
 * initializes, and the class also serves rewarded ads. The store controller and extension are
 * static, so one IAP connection is shared by every Shop instance: InitShop starts it,
 * OnInitialized stores both references and calls GenerateItems, and Update shows the loading panel
 * until then. ProcessPurchase matches the bought product Id against the database to add gold, set
 * the no-ads flag or raise onUnitBought, which ShopButtons listen to. Each change is written
 * through SaveManager.Save.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;

public class Shop : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so the IAP connection made once outlives this component and scene loads; it and
    /// _storeExtension are both set in OnInitialized, and IsInitialized checks both.
    /// </summary>
    private static IStoreController _storeController;
    private static IExtensionProvider _storeExtension;
    /// <summary>
    /// Assigned in both Awake and InitShop; the last Shop to run either is the one Instance returns
    /// and the one whose onUnitBought ProcessPurchase raises.
    /// </summary>
    private static Shop _instance;

    [SerializeField]
    private ShopButton _buyUnitTemplate;
    /// <summary>
    /// Parent transforms are not serialized but read from the templates in InitShop;
    /// UnlockUpgradeUnit relies on _upgradeTemplateParent having been filled there.
    /// </summary>
    private Transform _buyUnitTemplateParent;
    [SerializeField]
    private UpgradeShopButton _upgradeTemplate;
    private Transform _upgradeTemplateParent;
    [SerializeField]
    private SpecialShopButton _specialTemplate;
    [SerializeField]
    private IAPButton _iapButtonTemplate;
    [SerializeField]
    private IAPButton[] _noAdsButtons;
    [SerializeField]
    private int _adsGoldReward;
    [SerializeField]
    private GameObject _loadingPanel;

    [Header("Epic units")]
    [SerializeField]
    private ShopButton _buyEpicUnitTemplate;
    private Transform _buyEpicUnitTemplateParent;

    public static Shop Instance
    {
        get
        {
            return _instance;
        }
    }

    #region Events
    #region OnUnitBought
    public delegate void OnUnitBought(GridSlot unit);
    /// <summary>
    /// Raised from ProcessPurchase with the matching unit when a unit's real-money product is
    /// bought; each still-locked ShopButton subscribes and checks whether the unit is its own.
    /// </summary>
    public event OnUnitBought onUnitBought;
    #endregion
    #endregion

    private void Awake()
    {
        _instance = this;
        Advertisement.debugMode = true;
    }

    void Start()
    {
        InitShop();
    }

    public void InitShop()
    {
        _instance = this;
        Advertisement.debugMode = true;

        // Purchasing is started only while the static controller is unset, and only in the main
        // menu because the product lists come from its database.
        if (_storeController == null && MainMenu.Instance)
        {
            InitializePurchasing();

        }
        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize("YOUR_ADS_GAME_ID");
        }
        // Outside the main menu only the store and ad services are started; no buttons are built.
        if (!MainMenu.Instance)
        {
            return;
        }
        // When IAP is not ready yet the real-money buttons are built later by OnInitialized, with
        // the loading panel covering the shop until then.
        if (!IsInitialized())
        {
            if (_loadingPanel)
            {
                _loadingPanel.SetActive(true);
            }
        }
        else
        {
            GenerateItems();
        }
        var units = MainMenu.Instance.Database.Units;
        // Clones go under the same parents as their templates; the templates stay there as
        // children and are hidden at the end.
        _buyUnitTemplateParent = _buyUnitTemplate.transform.parent;
        _upgradeTemplateParent = _upgradeTemplate.transform.parent;
        _buyEpicUnitTemplateParent = _buyEpicUnitTemplate.transform.parent;
        // Save arrays are indexed by database position, so Units and Upgrades must be at least as
        // long as Database.Units.
        var unlocked = SaveManager.Instance.Data.Units;
        var upgrades = SaveManager.Instance.Data.Upgrades;
        var shopButtonList = new List<ShopButton>();
        var upgradeShopButtonList = new List<UpgradeShopButton>();
        var epicShopButtonList = new List<ShopButton>();
        for (int i = 0; i < MainMenu.Instance.Database.Units.Length; i++)
        {
            var unit = units[i];
            // Epic and regular units go to separate lists and panels but get the same setup and
            // sort.
            if (!unit.Epic)
            {
                var shopButton = Instantiate(_buyUnitTemplate, _buyUnitTemplateParent);
                shopButton.Setup(i, unit, unlocked[i]);
                shopButton.transform.localScale = Vector3.one;
                shopButtonList.Add(shopButton);
            }
            else
            {
                var shopButton = Instantiate(_buyEpicUnitTemplate, _buyEpicUnitTemplateParent);
                shopButton.Setup(i, unit, unlocked[i]);
                shopButton.transform.localScale = Vector3.one;
                epicShopButtonList.Add(shopButton);
            }

            // Upgrade buttons exist only for units already unlocked that have an upgrade stat;
            // buying a unit later adds its button through UnlockUpgradeUnit.
            if (unlocked[i] && unit.Upgrade != GridSlot.upgrade.None)
            {
                var upgradeShopButton = Instantiate(_upgradeTemplate, _upgradeTemplateParent);
                upgradeShopButton.Setup(i, unit, upgrades[i]);
                upgradeShopButton.transform.localScale = Vector3.one;
                upgradeShopButtonList.Add(upgradeShopButton);
            }
        }
        // Ascending by gold price, ties broken by Cost; e.g. two 500-gold units with Cost 3 and
        // Cost 2 end up with the Cost 2 one first.
        shopButtonList.Sort(delegate (ShopButton x, ShopButton y)
        {
            var result = x.Unit.Gold.CompareTo(y.Unit.Gold);
            if (result == 0)
            {
                result = x.Unit.Cost.CompareTo(y.Unit.Cost);
            }
            return result;
        });
        // Moving each button to the end in sorted order makes the sibling order, and so the layout
        // order, match the sorted list.
        for (int i = 0; i < shopButtonList.Count; i++)
        {
            shopButtonList[i].transform.SetAsLastSibling();
        }
        upgradeShopButtonList.Sort(delegate (UpgradeShopButton x, UpgradeShopButton y)
        {
            var result = x.Unit.Gold.CompareTo(y.Unit.Gold);
            if (result == 0)
            {
                result = x.Unit.Cost.CompareTo(y.Unit.Cost);
            }
            return result;
        });

        for (int i = 0; i < upgradeShopButtonList.Count; i++)
        {
            upgradeShopButtonList[i].transform.SetAsLastSibling();
        }

        epicShopButtonList.Sort(delegate (ShopButton x, ShopButton y)
        {
            var result = x.Unit.Gold.CompareTo(y.Unit.Gold);
            if (result == 0)
            {
                result = x.Unit.Cost.CompareTo(y.Unit.Cost);
            }
            return result;
        });

        for (int i = 0; i < epicShopButtonList.Count; i++)
        {
            epicShopButtonList[i].transform.SetAsLastSibling();
        }

        var specials = SaveManager.Instance.Data.Specials;
        var parent = _specialTemplate.transform.parent;
        for (var i = 0; i < MainMenu.Instance.Database.Specials.Length; i++)
        {
            var item = Instantiate(_specialTemplate, parent);
            // The second argument means locked, so a special whose save flag is false is shown
            // with its price and buy button.
            item.Setup(MainMenu.Instance.Database.Specials[i], !specials[i], i);
            item.transform.localScale = Vector3.one;
        }

        // Templates are hidden only after cloning; clones made from them later start inactive,
        // which is why UnlockUpgradeUnit activates its clone.
        _buyUnitTemplate.gameObject.SetActive(false);
        _upgradeTemplate.gameObject.SetActive(false);
        _specialTemplate.gameObject.SetActive(false);
        _buyEpicUnitTemplate.gameObject.SetActive(false);
    }

    /// <summary>
    /// Adds a level-0 upgrade button for a unit that was just unlocked; it is not sorted among the
    /// existing upgrade buttons.
    /// </summary>
    public void UnlockUpgradeUnit(int id)
    {
        if (!MainMenu.Instance)
        {
            return;
        }
        var units = MainMenu.Instance.Database.Units;
        var unit = units[id];
        if (unit.Upgrade != GridSlot.upgrade.None)
        {
            var upgradeShopButton = Instantiate(_upgradeTemplate, _upgradeTemplateParent);
            // Needed because the template was deactivated at the end of InitShop and the clone
            // copies that state.
            upgradeShopButton.gameObject.SetActive(true);
            upgradeShopButton.Setup(id, unit, 0);
            upgradeShopButton.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Registers every product the shop may sell, then starts asynchronous initialization whose
    /// outcome arrives in OnInitialized or OnInitializeFailed. MainMenu.Instance is read without a
    /// check, so the main menu must be loaded.
    /// </summary>
    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            print("already initialized");
            return;
        }

        // Each product is registered under its cross-store Id, with its Apple and Google
        // identifiers mapped to those store names.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < MainMenu.Instance.Database.Products.Length; i++)
        {
            var product = MainMenu.Instance.Database.Products[i];
            // Gold packs are consumable, so they can be bought again and again.
            builder.AddProduct(product.Id, UnityEngine.Purchasing.ProductType.Consumable, new IDs
            {
                {product.AppleId, AppleAppStore.Name},
                {product.GoogleId, GooglePlay.Name }
            });
        }

        // The no-ads product is registered only when this scene has no-ads buttons and the
        // database gives it an Id.
        if(_noAdsButtons.Length > 0)
        {
            var noAdsProduct = MainMenu.Instance.Database.NoAdsIAP;
            var noAdsProductId = noAdsProduct.Id;
            if (!string.IsNullOrEmpty(noAdsProductId))
            {
                builder.AddProduct(noAdsProduct.Id, UnityEngine.Purchasing.ProductType.NonConsumable, new IDs
                {
                    {noAdsProduct.AppleId, AppleAppStore.Name},
                    {noAdsProduct.GoogleId, GooglePlay.Name }
                });
            }
        }

        for (int i = 0; i < MainMenu.Instance.Database.Units.Length; i++)
        {
            var unit = MainMenu.Instance.Database.Units[i];
            var productId = unit.IAP.Id;
            // Units without a product Id are sold for gold only and are left out of the store
            // configuration.
            if (!string.IsNullOrEmpty(productId))
            {
                builder.AddProduct(unit.IAP.Id, UnityEngine.Purchasing.ProductType.NonConsumable, new IDs
                {
                    {unit.IAP.AppleId, AppleAppStore.Name},
                    {unit.IAP.GoogleId, GooglePlay.Name }
                });
            }
        }

        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// Both references are assigned together in OnInitialized, so this stays false until the store
    /// replies.
    /// </summary>
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return _storeController != null && _storeExtension != null;
    }


    /// <summary>
    /// Maps a position in Database.Products to its product Id; an out-of-range index throws before
    /// any store call.
    /// </summary>
    public void BuyConsumable(int productindex)
    {
        var product = MainMenu.Instance.Database.Products[productindex];
        BuyProductID(product.Id);
    }

    /// <summary>
    /// Only starts the purchase; the reward is granted later in ProcessPurchase. Every failure,
    /// exceptions included, is only logged, so callers get no result.
    /// </summary>
    public void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        try
        {
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
                Product product = _storeController.products.WithID(productId);
                
                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                    _storeController.InitiatePurchase(product);
                }

                // Otherwise ...
                else
                {
                    // ... report the product look-up failure situation  
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        catch(System.Exception ex)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + ex);
        }

    }




    #region IStoreListener
    
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);

    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        // InitializePurchasing returns early while both store references are set, so this only
        // rebuilds the configuration when they are missing.
        InitializePurchasing();
    }


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        _storeController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        _storeExtension = extensions;
        // Real-money buttons need localized prices from the controller, so they are built here
        // once the store is ready, or in InitShop if it already was.
        GenerateItems();
    }

    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // ... begin restoring purchases
            Debug.Log("Restoring Purchases");
            // Fetch the Apple store-specific subsystem.
            var apple = _storeExtension.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    // --- IStoreListener
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A product has been purchased by this user.
        
        for (int i = 0; i < MainMenu.Instance.Database.Products.Length; i++)
        {
            // The purchased Id is compared ordinally with the gold packs first; e.g. a pack whose
            // Gold is 1000 adds 1000 to the balance, saved at once, and the loop stops at the
            // first match.
            var product = MainMenu.Instance.Database.Products[i];
            if (string.Equals(args.purchasedProduct.definition.id, product.Id,
            System.StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                // The gold pack has been successfully purchased, add its gold to the player's balance.
                SaveManager.Instance.Data.Gold += product.Gold;
                SaveManager.Instance.Save();
                break;
            }
        }
        // Skipped once NoAds is set, so a repeated or restored no-ads purchase changes nothing.
        if (!SaveManager.Instance.Data.NoAds)
        {
            var noAdsProduct = MainMenu.Instance.Database.NoAdsIAP;
            if (string.Equals(args.purchasedProduct.definition.id, noAdsProduct.Id, System.StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                SaveManager.Instance.Data.NoAds = true;
                SaveManager.Instance.Save();
            }
        }

        for (int i = 0; i < MainMenu.Instance.Database.Units.Length; i++)
        {
            var unit = MainMenu.Instance.Database.Units[i];
            var productId = unit.IAP.Id;
            if (!string.IsNullOrEmpty(productId) && string.Equals(args.purchasedProduct.definition.id, productId, System.StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                // Raised on the static instance, so ShopButtons subscribed to the current Shop
                // mark the unit unlocked and save it.
                if (_instance.onUnitBought != null)
                {
                    _instance.onUnitBought(unit);
                }
                // If the rent panel is showing the bought unit, it is told the purchase finished.
                if (MainMenu.Instance.RentPanel.Unit == unit)
                {
                    MainMenu.Instance.RentPanel.IAPComplete();
                }
                break;
            }
        }
        // Complete is returned for every Id, including one that matches nothing, telling the store
        // this purchase is fully processed.
        return PurchaseProcessingResult.Complete;
    }
    #endregion

    /// <summary>
    /// When no ad is ready nothing is shown and no reward is given; string.Empty is passed as the
    /// placement id.
    /// </summary>
    public void ShowAd()
    {
        if (Advertisement.IsReady())
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show(string.Empty, options);
        }
    }

    /// <summary>
    /// Only a finished ad pays out; skipped and failed views are only logged.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                SaveManager.Instance.Data.Gold += _adsGoldReward;
                SaveManager.Instance.Save();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    /// <summary>
    /// Needs the store controller set, since every product is looked up by Id to get its localized
    /// price string.
    /// </summary>
    void GenerateItems()
    {
        if (MainMenu.Instance)
        {
            var panel = _iapButtonTemplate.transform.parent;
            var gold = 0;
            var price = 0m;
            // Product i gets sales[i] as its sale value except the first one, which keeps 0; the
            // value is handed to the button's Setup.
            var sales = new int[] { 0, 2, 6, 12 };
            for(int i = 0; i < MainMenu.Instance.Database.Products.Length; i++)
            {
                var data = MainMenu.Instance.Database.Products[i];
                var product = _storeController.products.WithID(data.Id);
                var iap = Instantiate(_iapButtonTemplate, panel);
                var sale = 0m;
                if(i == 0)
                {
                    gold = data.Gold;
                    price = product.metadata.localizedPrice;
                } else
                {
                    sale = sales[i];
                }
                iap.Setup(i, data.Icon, data.Gold, product.metadata.localizedPriceString, sale, string.Empty);
            }
            // Hidden after cloning so only the filled-in buttons are visible.
            _iapButtonTemplate.gameObject.SetActive(false);
            if(_noAdsButtons.Length > 0)
            {
                for (int i = 0; i < _noAdsButtons.Length; i++)
                {
                    // Owning no-ads hides every no-ads button; otherwise each is set up with index
                    // -1 and the no-ads product Id as its last argument.
                    if (SaveManager.Instance.Data.NoAds)
                    {
                        _noAdsButtons[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        var data = MainMenu.Instance.Database.NoAdsIAP;
                        var product = _storeController.products.WithID(data.Id);
                        _noAdsButtons[i].Setup(-1, data.Icon, data.Gold, product.metadata.localizedPriceString, 0, data.Id);
                    }
                }
            }

            // Hides the loading panel that InitShop showed while the store was not ready.
            if (_loadingPanel)
            {
                _loadingPanel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the store's product for an Id; the controller must already be set.
    /// </summary>
    public Product GetOnlineProduct(string id)
    {
        return _storeController.products.WithID(id);
    }

    /// <summary>
    /// Hides the no-ads buttons once the saved NoAds flag is set; it never shows them again.
    /// </summary>
    public void CheckAdButtons()
    {
        if (_noAdsButtons.Length > 0 && SaveManager.Instance.Data.NoAds)
        {
            for (int i = 0; i < _noAdsButtons.Length; i++)
            {
                _noAdsButtons[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each frame in the main menu the loading panel follows IsInitialized, so it covers the shop
    /// until OnInitialized has run.
    /// </summary>
    private void Update()
    {
        if (MainMenu.Instance)
        {
            if (IsInitialized())
            {
                if (_loadingPanel)
                {
                    _loadingPanel.SetActive(false);
                }
            } else
            {
                if (_loadingPanel)
                {
                    _loadingPanel.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Serializable product record: Id is the cross-store product id, while AppleId and GoogleId
    /// are the store-specific ones; all are read-only outside the inspector.
    /// </summary>
    [System.Serializable]
    public class IAPData
    {
        [SerializeField]
        private string _name;
        [SerializeField]
        private string _id;
        [SerializeField]
        private string _appleId;
        [SerializeField]
        private string _googleId;

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string Id
        {
            get
            {
                return _id;
            }
        }

        public string AppleId
        {
            get
            {
                return _appleId;
            }
        }

        public string GoogleId
        {
            get
            {
                return _googleId;
            }
        }
    }
}
