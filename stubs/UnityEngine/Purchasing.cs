// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid unless a test marks a product as paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum InitializationFailureReason { }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum PurchaseProcessingResult { Complete }

	public interface IPurchasingModule { }
	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class ProductDefinition
	{
		public string id { get; }
		public ProductType type { get; }
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
	}

	public class ProductCollection
	{
		internal readonly List<Product> list = new List<Product>();
		public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> defs = new List<ProductDefinition>();
		/// <summary>
		/// The modules passed in are ignored, whereas Unity uses them to choose a store.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			defs.RemoveAll(d => d.id == id);
			defs.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StoreStandIn(listener);
			foreach (var d in builder.defs)
			{
				store.products.list.Add(new Product { definition = d, metadata = new ProductMetadata { localizedPriceString = "" } });
			}
			// Initialization always succeeds, on a later EngineHost.Post callback. Unlike Unity's
			// listener, this one has no OnInitializeFailed.
			EngineHost.Post(() => listener.OnInitialized(store, store));
		}
	}

	// Not in Unity: the store's side. It knows no prices; tests mark product IDs as paid.
	public class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
	{
		public static readonly HashSet<string> Paid = new HashSet<string>();
		public static readonly List<string> Attempts = new List<string>();
		internal static void Reset() { Paid.Clear(); Attempts.Clear(); }

		readonly IStoreListener listener;
		internal StoreStandIn(IStoreListener listener) { this.listener = listener; }

		public ProductCollection products { get; } = new ProductCollection();
		public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
		public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));
		public void InitiatePurchase(Product product)
		{
			if (product == null) return;
			Attempts.Add(product.definition.id);
			EngineHost.Post(() =>
			{
				if (!Paid.Contains(product.definition.id)) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			});
		}
		public void RestoreTransactions(Action<bool> callback)
		{
			EngineHost.Post(() =>
			{
				foreach (var p in products.list.Where(p => p.definition.type == ProductType.NonConsumable && Paid.Contains(p.definition.id)))
					listener.ProcessPurchase(new PurchaseEventArgs(p));
				callback?.Invoke(true);
			});
		}
	}
}
