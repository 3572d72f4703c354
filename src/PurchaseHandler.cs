/*
 * Wraps Unity IAP for one long-lived object: InitializePurchasing registers fourteen products,
 * each under a shared id plus per-store ids, and the library then calls back into OnInitialized or
 * OnInitializeFailed on this listener. After initialization succeeds, the stored controller serves
 * product lookups and purchases, while the Apple extension serves restores and introductory-price
 * data for subscription checks. IsPurchaseProcess is raised by InitiatePurchase and lowered by
 * every purchase and initialization callback, and InitiatePurchase refuses new requests while it
 * is raised. Results reach the rest of the game through static events rather than return values.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using System.IO;

public class PurchaseHandler : SingletonMonoBehaviour<PurchaseHandler>, IStoreListener
{
	/// <summary>
	/// Set only in OnInitialized and null until initialization succeeds; every product lookup and
	/// purchase goes through it.
	/// </summary>
	private IStoreController storeController;
	/// <summary>
	/// Kept so IsInitialized can tell that initialization finished.
	/// </summary>
	private IExtensionProvider extensionProvider;
	private IGooglePlayStoreExtensions subscriptionGoogleStoreExtensions;
	/// <summary>
	/// Apple-specific extension fetched in OnInitialized; used for restoring transactions and for
	/// introductory-price data in GetSubscriptionInfo.
	/// </summary>
	private IAppleExtensions subscriptionAppleStoreExtensions;

	/// <summary>
	/// True from InitiatePurchase until the store reports success or failure; while true, further
	/// InitiatePurchase calls are ignored.
	/// </summary>
	public bool IsPurchaseProcess { get; private set; }

	/// <summary>
	/// Static events, so subscribers attach to the type without needing the singleton instance;
	/// each is raised from the matching store callback below.
	/// </summary>
	public static event Action onInitialized;
	public static event Action onInitializeFailed;
	public static event Action<Product, PurchaseFailureReason> onPurchaseFailed;
	public static event Action<PurchaseEventArgs> onPurchaseComplete;
	public static event Action<bool> onTransactionsRestored;

	protected override void Awake()
	{
		base.Awake();

		// Keeps the handler alive across scene loads, because the purchasing library keeps calling
		// back into this listener.
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Must run before any other purchasing method; the outcome arrives later through OnInitialized
	/// or OnInitializeFailed, not on return.
	/// </summary>
	public void InitializePurchasing()
	{
		Debug.Log("InitializePurchasing");

		var config = StandardPurchasingModule.Instance();
		// Affects only the editor's fake store; StandardUser mode shows a simple approve or cancel
		// dialog for each purchase.
		config.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

		var builder = ConfigurationBuilder.Instance(config);

		// The first argument is the cross-store id used by GetProduct and InitiatePurchase; the
		// IDs map gives the id each store knows the product by.
		builder.AddProduct("starterPack", ProductType.Consumable, new IDs()
		{
			{ "com.lanvedex.galvatiaIdle.starterPack", AppleAppStore.Name }, 
			{ "com.lanvedex.marmokidle.starter_pack", GooglePlay.Name },
		});

		builder.AddProduct("goldX2", ProductType.NonConsumable, new IDs()
		{
			{ "com.lanvedex.galvatiaIdle.goldX2", AppleAppStore.Name }, 
			{ "com.lanvedex.marmokidle.gold_x2", GooglePlay.Name },
		});

		builder.AddProduct("damageX2", ProductType.NonConsumable, new IDs()
		{
			{ "com.lanvedex.galvatiaIdle.damageX2", AppleAppStore.Name }, 
			{ "com.lanvedex.marmokidle.damage_x2", GooglePlay.Name },
		});
		
		builder.AddProduct("fragmentsX2", ProductType.NonConsumable, new IDs()
		{
			{ "com.lanvedex.galvatiaIdle.fragmentsX2", AppleAppStore.Name }, 
			{ "com.lanvedex.marmokidle.fragments_x2", GooglePlay.Name },
		});

		builder.AddProduct("crystals100", ProductType.Consumable, new IDs()
		{
			{ "com.lanvedex.galvatiaIdle.crystals100", AppleAppStore.Name },
			{ "com.lanvedex.marmokidle.crystals_100", GooglePlay.Name },
		});

		builder.AddProduct("crystals500", ProductType.Consumable, new IDs()
		{
			{ "com.lanvedex.galvatiaIdle.crystals500", AppleAppStore.Name },
			{ "com.lanvedex.marmokidle.crystals_500", GooglePlay.Name },
		});

		builder.AddProduct("crystals1000", ProductType.Consumable, new IDs()
		{
			{ "com.lanvedex.galvatiaIdle.crystals1000", AppleAppStore.Name }, 
			{ "com.lanvedex.marmokidle.crystals_1000", GooglePlay.Name },
		});

		builder.AddProduct("crystals10000", ProductType.Consumable, new IDs()
		{
			{ "com.lanvedex.galvatiaIdle.crystals10000", AppleAppStore.Name },
			{ "com.lanvedex.marmokidle.crystals_10000", GooglePlay.Name },
		});

		builder.AddProduct("crystals50000", ProductType.Consumable, new IDs()
		{
			{ "com.lanvedex.galvatiaIdle.crystals50000", AppleAppStore.Name },
			{ "com.lanvedex.marmokidle.crystals_50000", GooglePlay.Name },
		});

		builder.AddProduct("crystals100000", ProductType.Consumable, new IDs()
		{
			{ "com.lanvedex.galvatiaIdle.crystals_100000", AppleAppStore.Name },
			{ "com.lanvedex.marmokidle.crystals_100000", GooglePlay.Name },
		});

		// Here both stores use the same store-specific id string.
		builder.AddProduct("clanCreate", ProductType.Consumable, new IDs()
		{
			{ "com.lanvedex.marmokidle.clan_create", AppleAppStore.Name },
			{ "com.lanvedex.marmokidle.clan_create", GooglePlay.Name },
		});
		
		builder.AddProduct("chatUnban", ProductType.Consumable, new IDs()
		{
			{ "com.lanvedex.marmokidle.chat_unban", AppleAppStore.Name },
			{ "com.lanvedex.marmokidle.chat_unban", GooglePlay.Name },
		});
		
		builder.AddProduct("changeNickname", ProductType.Consumable, new IDs()
		{
			{ "com.lanvedex.marmokidle.change_nickname", AppleAppStore.Name },
			{ "com.lanvedex.marmokidle.change_nickname", GooglePlay.Name },
		});


		// The only subscription product; the premium helpers below look it up by this id.
		builder.AddProduct("premiumAccount", ProductType.Subscription, new IDs()
		{
			{ "com.lanvedex.marmokidle.premiumSubscription", AppleAppStore.Name },
			{ "com.lanvedex.marmokidle.premium_subscription", GooglePlay.Name },
		});
		
		// Registers this object as the listener, so the callbacks in the IStoreListener region run
		// once the library finishes.
		UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// True only after OnInitialized has stored both references; stays false after a failed
	/// initialization.
	/// </summary>
	public bool IsInitialized()
	{
		return storeController != null && extensionProvider != null;
	}

	public void InitiatePurchase(string id)
	{
		Debug.Log("InitiatePurchase: " + id);

		// A second request while one is pending is logged and dropped, not queued.
		if (IsPurchaseProcess)
		{
			Debug.Log("Please wait, purchasing ...");
			return;
		}
		
		IsPurchaseProcess = true;

		// Requires a finished initialization, since storeController stays null until OnInitialized
		// runs.
		storeController.InitiatePurchase(storeController.products.WithID(id));
	}

	public void RestoreTransactions()
	{
		Debug.Log("RestoreTransactions");

		// Restores go ahead only on the platforms listed in NeedRestoreButton; elsewhere this
		// returns without a callback, so onTransactionsRestored is not raised.
		if (NeedRestoreButton() == false)
		{
			Debug.Log("No support recovery function");
			return;
		}

		// The result comes back later through OnTransactionsRestored.
		subscriptionAppleStoreExtensions.RestoreTransactions(OnTransactionsRestored);
	}

	/// <summary>
	/// Returns null unless the product has a receipt, is a subscription and passes the receipt
	/// check below; otherwise builds the subscription details, adding Apple introductory-price JSON
	/// when the store-specific id has an entry.
	/// </summary>
	public SubscriptionInfo GetSubscriptionInfo(Product item)
	{
		if (item.receipt != null)
		{
			if (item.definition.type == ProductType.Subscription && checkIfProductIsAvailableForSubscriptionManager(item.receipt))
			{
				var introductory_info_dict = subscriptionAppleStoreExtensions.GetIntroductoryPriceDictionary();
				// A missing dictionary or a missing entry gives null intro data rather than a
				// failure.
				string intro_json = (introductory_info_dict == null || !introductory_info_dict.ContainsKey(item.definition.storeSpecificId)) ? null : introductory_info_dict[item.definition.storeSpecificId];
				return new SubscriptionManager(item, intro_json).getSubscriptionInfo();
			}
		}
		return null;
	}

	#region GetSubscriptionInfo

	/// <summary>
	/// Any result other than Result.True counts as not subscribed, as does a product without usable
	/// subscription info.
	/// </summary>
	public bool IsPremiumActive()
	{
		var subscriptionInfo = GetSubscriptionInfo(GetProduct("premiumAccount"));

		if (subscriptionInfo != null)
		{
			Result result = subscriptionInfo.isSubscribed();

			if (result == Result.True)
			{
				return true;
			}
			
			return false;	
		}

		return false;
	}

	/// <summary>
	/// With no usable subscription info, returns one day after DateTime.MinValue, a fixed far-past
	/// value, instead of throwing.
	/// </summary>
	public DateTime GetExpireTime()
	{
		var subscriptionInfo = GetSubscriptionInfo(GetProduct("premiumAccount"));

		if (subscriptionInfo != null)
		{
			return subscriptionInfo.getExpireDate();
		}
		
		var date = DateTime.MinValue;
		
		return date.AddDays(1);
	}

	/// <summary>
	/// Logs the product id, purchase date, subscription state and expiry joined by semicolons;
	/// OnInitialized calls it once the store is ready.
	/// </summary>
	public void GetSubscriptionLog()
	{
		var subscriptionInfo = GetSubscriptionInfo(GetProduct("premiumAccount"));

		if (subscriptionInfo != null)
		{
			string info = string.Join("; ",
				subscriptionInfo.getProductId(),
				subscriptionInfo.getPurchaseDate().ToString(),
				subscriptionInfo.isSubscribed().ToString(),
				subscriptionInfo.getExpireDate().ToString());

			Debug.Log(info);

			return;
		}
		
		Debug.Log("Subscription havent receipt");		
	}

	/// <summary>
	/// Reads the product's raw field directly and does not depend on the receipt check used by
	/// GetSubscriptionInfo.
	/// </summary>
	public string GetSubsriptionTransactionId()
	{
		var subscriptionInfo = GetProduct("premiumAccount");

		return subscriptionInfo.transactionID;
	}

	/// <summary>
	/// Like the transaction id, returns the raw receipt string without the receipt check.
	/// </summary>
	public string GetSubscriptionReceipt()
	{
		var subscriptionInfo = GetProduct("premiumAccount");

		return subscriptionInfo.receipt;
	}

	#endregion

	/// <summary>
	/// Decides whether a receipt carries what SubscriptionManager needs. The receipt is a JSON
	/// object whose Store and Payload are strings. For Google Play, the payload is JSON, its 'json'
	/// field is JSON, and that object's 'developerPayload' field is JSON again; the innermost
	/// object must hold both trial keys. Apple, Amazon and Mac store receipts pass on the Store
	/// value alone, while any other store or a null payload fails.
	/// </summary>
	private bool checkIfProductIsAvailableForSubscriptionManager(string receipt)
	{
#pragma warning disable 0219
		var receipt_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
#pragma warning restore 0219

		if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload"))
		{
			Debug.Log("The product receipt does not contain enough information");
			return false;
		}
		string store = (string)receipt_wrapper["Store"];
		string payload = (string)receipt_wrapper["Payload"];
		if (payload != null)
		{
#pragma warning disable 0219
			switch (store)
			{
				case GooglePlay.Name:
					{
						// Each level is a string holding further JSON, so it is decoded again
						// before the next key lookup.
						var payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
						if (!payload_wrapper.ContainsKey("json"))
						{
							Debug.Log("The product receipt does not contain enough information, the 'json' field is missing");
							return false;
						}
						var original_json_payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload_wrapper["json"]);
						if (original_json_payload_wrapper == null || !original_json_payload_wrapper.ContainsKey("developerPayload"))
						{
							Debug.Log("The product receipt does not contain enough information, the 'developerPayload' field is missing");
							return false;
						}
						var developerPayload_json = (Dictionary<string, object>)MiniJson.JsonDecode((string)original_json_payload_wrapper["developerPayload"]);
						if (developerPayload_json == null || !developerPayload_json.ContainsKey("is_free_trial") || !developerPayload_json.ContainsKey("has_introductory_price_trial"))
						{
							Debug.Log("The product receipt does not contain enough information, the product is not purchased using 1.19 or later");
							return false;
						}
						return true;
					}
				case AppleAppStore.Name:
				case AmazonApps.Name:
				case MacAppStore.Name:
					return true;
#pragma warning restore 0219
				default:
					return false;
			}
		}
		return false;
	}

	/// <summary>
	/// True on Windows Store, iOS, tvOS and macOS players, the only platforms where
	/// RestoreTransactions proceeds.
	/// </summary>
	public bool NeedRestoreButton()
	{
		return Application.platform == RuntimePlatform.WSAPlayerARM ||
			   Application.platform == RuntimePlatform.WSAPlayerX64 ||
			   Application.platform == RuntimePlatform.WSAPlayerX86 ||
			   Application.platform == RuntimePlatform.IPhonePlayer ||
			   Application.platform == RuntimePlatform.tvOS ||
			   Application.platform == RuntimePlatform.OSXPlayer;
	}

	/// <summary>
	/// Both lookups require a finished initialization.
	/// </summary>
	public Product[] GetProducts()
	{
		return storeController.products.all;
	}

	public Product GetProduct(string productId)
	{
		return storeController.products.WithID(productId);
	}

	#region IStoreListener
	
	/// <summary>
	/// Called by the Apple extension once a restore finishes; forwards the store's success flag to
	/// listeners.
	/// </summary>
	private void OnTransactionsRestored(bool success)
	{
		Debug.Log("Transactions restored.");

		if (onTransactionsRestored != null)
		{ 
			onTransactionsRestored.Invoke(success);
		}
	}
	
	/// <summary>
	/// Order matters: the extensions must be fetched before GetSubscriptionLog runs, because
	/// subscription lookups read the Apple extension.
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("OnInitialized");

		storeController = controller;
		extensionProvider = extensions;

		subscriptionGoogleStoreExtensions = extensions.GetExtension<IGooglePlayStoreExtensions>();
		subscriptionAppleStoreExtensions = extensions.GetExtension<IAppleExtensions>();

		// Resets the purchase flag so purchases can start once the store is ready.
		IsPurchaseProcess = false;

		if (onInitialized != null)
		{
			onInitialized.Invoke();
		}

		GetSubscriptionLog();
	}

	/// <summary>
	/// Logs a hint for the three listed reasons and only the generic message for any other. The
	/// purchase flag is cleared and onInitializeFailed is raised either way.
	/// </summary>
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("Billing failed to initialize!");
		IsPurchaseProcess = false;
		switch (error)
		{
			case InitializationFailureReason.AppNotKnown:
				Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
				break;
			case InitializationFailureReason.PurchasingUnavailable:
				Debug.LogError("Billing disabled!");
				break;
			case InitializationFailureReason.NoProductsAvailable:
				Debug.LogError("No products available for purchase!");
				break;
		}

		if (onInitializeFailed != null)
		{ 
			onInitializeFailed.Invoke();
		}
	}

	/// <summary>
	/// Clears the purchase flag before notifying listeners, so handlers can start another purchase
	/// at once.
	/// </summary>
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		Debug.Log("Purchase failed: " + i.definition.id);
		Debug.Log(p);
		IsPurchaseProcess = false;
		
		// On a duplicate transaction, recursively deletes the Unity/UnityPurchasing folder under
		// persistent data, with all its contents, before raising the event.
		if(p == PurchaseFailureReason.DuplicateTransaction)
		{
			Directory.Delete(Path.Combine(Path.Combine(Application.persistentDataPath, "Unity"),"UnityPurchasing"), true);
		}

		if (onPurchaseFailed != null)
		{
			onPurchaseFailed.Invoke(i, p);
		}
	}

	/// <summary>
	/// Called by the library for each completed purchase, including purchases redelivered at
	/// startup or on restore. onPurchaseComplete handlers run synchronously here, and returning
	/// Complete tells the store the transaction is finished, so any reward has to be granted inside
	/// those handlers.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		Debug.Log("ProcessPurchase: " + args.purchasedProduct.definition.id);
		Debug.Log("transactionID: " + args.purchasedProduct.transactionID);
		Debug.Log("Receipt: " + args.purchasedProduct.receipt);

		IsPurchaseProcess = false;
		
		if (onPurchaseComplete != null)
		{
			onPurchaseComplete.Invoke(args);
		}

		return PurchaseProcessingResult.Complete;
	}
	
	#endregion
}
