// Stand-in for Unity IAP (UnityEngine.Purchasing): a local store with the configured products; a purchase is declined unless a test marked it paid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum Result { True, False, Unsupported }

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }
	public static class AmazonApps { public const string Name = "AmazonAppStore"; }
	public static class MacAppStore { public const string Name = "MacAppStore"; }

	public class IDs : IEnumerable
	{
		internal readonly Dictionary<string, string> ids = new Dictionary<string, string>();
		public void Add(string id, string store) => ids[store] = id;
		IEnumerator IEnumerable.GetEnumerator() => ids.GetEnumerator();
	}

	public class ProductDefinition
	{
		public string id, storeSpecificId;
		public ProductType type;
	}

	/// <summary>
	/// The price string is always "$0.99" in this stub, unlike Unity IAP, which fills a product's
	/// metadata from the store's own product details.
	/// </summary>
	public class ProductMetadata { public string localizedPriceString = "$0.99"; }

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata = new ProductMetadata();
		public string receipt, transactionID;
		internal DateTime purchased;
		internal string store;
	}

	public class ProductCollection
	{
		public Product[] all;
		public Product WithID(string id) => Array.Find(all, p => p.definition.id == id || p.definition.storeSpecificId == id);
	}

	public class PurchaseEventArgs { public Product purchasedProduct; }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { Dictionary<string, string> GetIntroductoryPriceDictionary(); void RestoreTransactions(Action<bool> callback); }
	public interface IGooglePlayStoreExtensions : IStoreExtension { }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

	public class StandardPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		internal static readonly List<string> paid = new List<string>();
		public FakeStoreUIMode useFakeStoreUIMode;
		public static StandardPurchasingModule Instance() => instance;

		// Test hook: the next purchase of this product (id or store id) is paid. The game and the player never call it.
		public static void MarkPaid(string productId) => paid.Add(productId);
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string store = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer ? AppleAppStore.Name : GooglePlay.Name;
			products.Add(new Product { store = store, definition = new ProductDefinition { id = id, type = type, storeSpecificId = storeIDs.ids.TryGetValue(store, out var s) ? s : id } });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		// Products owned (non-consumables, subscriptions) stay owned on the device (its data folder) for the process.
		static readonly Dictionary<string, Product> owned = new Dictionary<string, Product>();

		class Store : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
		{
			public IStoreListener listener;
			public ProductCollection products { get; set; }
			public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
			/// <summary>
			/// The introductory price dictionary is always empty here, unlike Unity IAP, whose
			/// Apple extension builds it from the App Store's product data.
			/// </summary>
			public Dictionary<string, string> GetIntroductoryPriceDictionary() => new Dictionary<string, string>();
			// What was paid on this device is already owned at initialization: a restore adds nothing.
			public void RestoreTransactions(Action<bool> callback) => callback(true);

			public void InitiatePurchase(Product p)
			{
				Debug.Log("Billing stand-in: purchase " + p?.definition.id);
				if (p == null) { listener.OnPurchaseFailed(p, PurchaseFailureReason.ProductUnavailable); return; }
				int i = StandardPurchasingModule.paid.FindIndex(x => x == p.definition.id || x == p.definition.storeSpecificId);
				if (i < 0) { listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined); return; }
				StandardPurchasingModule.paid.RemoveAt(i);
				p.purchased = DateTime.UtcNow;
				p.transactionID = Guid.NewGuid().ToString("N");
				string dev = J(new() { ["is_free_trial"] = false, ["has_introductory_price_trial"] = false });
				string json = J(new() { ["orderId"] = p.transactionID, ["productId"] = p.definition.storeSpecificId, ["purchaseTime"] = new DateTimeOffset(p.purchased).ToUnixTimeMilliseconds(), ["developerPayload"] = dev });
				p.receipt = J(new() { ["Store"] = p.store, ["TransactionID"] = p.transactionID, ["Payload"] = J(new() { ["json"] = json, ["signature"] = "" }) });
				if (p.definition.type != ProductType.Consumable) owned[Application.persistentDataPath + "/" + p.definition.id] = p;
				listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
			}
		}

		static string J(Dictionary<string, object> d) => JsonSerializer.Serialize(d, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var all = builder.products.ConvertAll(p => owned.TryGetValue(Application.persistentDataPath + "/" + p.definition.id, out var o) ? o : p).ToArray();
			var store = new Store { listener = listener, products = new ProductCollection { all = all } };
			// The store answers on a later frame, as the device's store does.
			if (listener is MonoBehaviour mb) mb.StartCoroutine(Answer(listener, store));
			else listener.OnInitialized(store, store);
		}

		static IEnumerator Answer(IStoreListener listener, Store store)
		{
			yield return null;
			listener.OnInitialized(store, store);
		}
	}

	public class SubscriptionInfo
	{
		readonly Product product;
		internal SubscriptionInfo(Product p) => product = p;
		public string getProductId() => product.definition.storeSpecificId;
		public DateTime getPurchaseDate() => product.purchased;
		/// <summary>
		/// The expiry is always 30 days after the purchase time in this stub, unlike Unity IAP,
		/// whose SubscriptionInfo takes its dates from the store receipt.
		/// </summary>
		public DateTime getExpireDate() => product.purchased.AddDays(30);
		public Result isSubscribed() => DateTime.UtcNow < getExpireDate() ? Result.True : Result.False;
	}

	public class SubscriptionManager
	{
		readonly Product product;
		/// <summary>
		/// The intro_json argument is ignored and the product's receipt is never read here, unlike
		/// Unity IAP's SubscriptionManager, which parses the receipt and uses that JSON for
		/// introductory price details.
		/// </summary>
		public SubscriptionManager(Product product, string intro_json) => this.product = product;
		public SubscriptionInfo getSubscriptionInfo() => new SubscriptionInfo(product);
	}

	public static class MiniJson
	{
		public static object JsonDecode(string json)
		{
			try { using (var d = JsonDocument.Parse(json)) return Convert(d.RootElement); }
			catch (JsonException) { return null; }
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
					return d;
				case JsonValueKind.Array:
					var l = new List<object>();
					foreach (var x in e.EnumerateArray()) l.Add(Convert(x));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long n) ? n : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
