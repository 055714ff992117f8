using UnityEngine;
using UnityEngine.Purchasing;
using Fenlano;

namespace Fenlano
{
	public class IAPProduct
	{
		public string ProductID;
		public ProductType ProductType;
		public IAPProduct (string productID, ProductType productType)
		{
			ProductID = productID;
			ProductType = productType;
		}
	}

	public class IAPWrapper : MonoBehaviour, IStoreListener
	{
		private static IAPWrapper _instance;

		/// <summary>
		/// Array position must match the IAPProductType value, because product types and IDs are
		/// converted by index in both directions.
		/// </summary>
		private static readonly IAPProduct[] productIds_ios =
		{
			new IAPProduct ("com.teltavex.gyrosphereevolution.diamonds1", ProductType.Consumable),				// Undefined
			new IAPProduct ("com.teltavex.gyrosphereevolution.diamonds2", ProductType.Consumable),
			new IAPProduct ("com.teltavex.gyrosphereevolution.diamonds3", ProductType.Consumable),
			new IAPProduct ("com.teltavex.gyrosphereevolution.diamonds4", ProductType.Consumable),
			new IAPProduct ("com.teltavex.gyrosphereevolution.diamonds5", ProductType.Consumable),
			new IAPProduct ("com.teltavex.gyrosphereevolution.removeads", ProductType.NonConsumable),
		};

		private static readonly IAPProduct[] productIds_android =
		{
			new IAPProduct ("com.teltavex.gyrosphereevolution.diamonds1", ProductType.Consumable),				// Undefined
			new IAPProduct ("com.teltavex.gyrosphereevolution.diamonds2", ProductType.Consumable),
			new IAPProduct ("com.teltavex.gyrosphereevolution.diamonds3", ProductType.Consumable),
			new IAPProduct ("com.teltavex.gyrosphereevolution.diamonds4", ProductType.Consumable),
			new IAPProduct ("com.teltavex.gyrosphereevolution.diamonds5", ProductType.Consumable),
			new IAPProduct ("com.teltavex.gyrosphereevolution.removeads", ProductType.NonConsumable),
		};

		// delegates for in app purchasing
		public delegate void IAPPurchaseProductHandler(IAPProductType productType, IAPPurchaseResult result);
		public event IAPPurchaseProductHandler IAPPurchaseProductEventHandler;

		public delegate bool IAPPurchaseSuccessEconomicHandlerDelegate(IAPProductType productType);
		public IAPPurchaseSuccessEconomicHandlerDelegate IAPPurchaseSuccessEconomicHandler;

		private static IStoreController m_StoreController;          // The Unity Purchasing system.
		private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

		private IAPProduct[] IAPProducts;
		/// <summary>
		/// Created lazily together with its GameObject; the setter ignores any assigned value.
		/// </summary>
		public static IAPWrapper Instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject gameObject = new GameObject("IAPWrapper");
					_instance = gameObject.AddComponent(typeof(IAPWrapper)) as IAPWrapper;
					_instance.configure();
				}

				return _instance;
			}
			set
			{

			}
		}


		void configure()
		{
			SessionManager.OnApplicationEnteredBackground += HandleApplicationWillEnteredBackground;
			RemoteSettings.Updated += new RemoteSettings.UpdatedEventHandler(RemoteSettingsUpdated);

			initialisePurchasing();
		}

		// Invoked when purchase button is clicked
		public void PurchaseProduct(IAPProductType productType)
		{
			// Types past the end of the table are sent as an unknown ID, which then reports
			// FailProductNotAvailable through buyProductID.
			int productOrder = (int)productType;
			if (productOrder < IAPProducts.Length)
			{
				buyProductID(IAPProducts[productOrder].ProductID);
			}
			else
			{
				buyProductID("undefined");
			}
		}

		void RemoteSettingsUpdated()
		{
		}

		private void HandleApplicationWillEnteredBackground(GameSessionStatus sessionStatus)
		{

		}

		void initialisePurchasing()
		{
			IAPProducts = null;

			// The Android table is used on every platform.
			IAPProducts = productIds_android;

			if (IAPProducts != null)
			{
				ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

				// Add IAPProducts to the builder.
				for (int i = 0; i < IAPProducts.Length; i++)
				{
					builder.AddProduct(IAPProducts[i].ProductID, IAPProducts[i].ProductType);
				}


				// Initialization is asynchronous; until OnInitialized stores the controller,
				// purchases report FailIAPNotInitialised.
				UnityPurchasing.Initialize(this, builder);
			}
		}

		/// <summary>
		/// The economy handler runs only for successful purchases, and its answer decides the
		/// return value; the general event fires for every result.
		/// </summary>
		bool sendPuchaseProductEvent(IAPProductType type, IAPPurchaseResult result)
		{
			bool returnValue = false;
			if (IAPPurchaseSuccessEconomicHandler != null)
			{
				if (result == IAPPurchaseResult.Success)
				{
					returnValue = IAPPurchaseSuccessEconomicHandler(type);
				}
			}

			if (IAPPurchaseProductEventHandler != null)
			{
				IAPPurchaseProductEventHandler(type, result);
			}

			return returnValue;
		}

		public bool IAPIsInitialized()
		{
			// Only say we are initialized if both the Purchasing references are set.
			return m_StoreController != null && m_StoreExtensionProvider != null;
		}


		private void buyProductID(string productId)
		{
			// If Purchasing has been initialized ...
			if (IAPIsInitialized())
			{
				// ... look up the Product reference with the general product identifier and the Purchasing 
				// system's products collection.
				Product product = m_StoreController.products.WithID(productId);

				// If the look up found a product for this device's store and that product is ready to be sold ... 
				if (product != null && product.availableToPurchase)
				{
					logDebugMessage(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
					// Marks the session as being in a purchase before the store takes over, so
					// leaving for the store dialog can be told apart.
					SessionManager.SetSessionStatus(GameSessionStatus.IAP);
					// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
					// asynchronously.
					m_StoreController.InitiatePurchase(product);
				}
				else
				{
					logDebugMessage("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
					sendPuchaseProductEvent(productIDToIAPProductType(productId), IAPPurchaseResult.FailProductNotAvailable);
				}
			}
			// Otherwise ...
			else
			{
				// ... report the fact Purchasing has not succeeded initializing yet.
				logDebugMessage("BuyProductID FAIL. Not initialized.");
				sendPuchaseProductEvent(productIDToIAPProductType(productId), IAPPurchaseResult.FailIAPNotInitialised);
			}
		}


		// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
		// Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
		public void RestorePurchases()
		{
			// If Purchasing has not yet been set up ...
			if (!IAPIsInitialized())
			{
				// ... report the situation and stop restoring.
				logDebugMessage("RestorePurchases FAIL. Not initialized.");
				return;
			}

			// If we are running on an Apple device ... 
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
			{
				// ... begin restoring purchases
				logDebugMessage("RestorePurchases started ...");

				// Fetch the Apple store-specific subsystem.
				var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

				// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
				// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
				apple.RestoreTransactions((result) => {

					// The first phase of restoration. If no more responses are received on ProcessPurchase then 
					// no purchases are available to be restored.
					logDebugMessage("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				});
			}
			// Otherwise ...
			else
			{
				// We are not running on an Apple device. No work is necessary to restore purchases.
				logDebugMessage("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
			}


		}


		/// <summary>
		/// Unknown IDs map to Undefined, which is also the type of the first product in the table.
		/// </summary>
		private IAPProductType productIDToIAPProductType(string productID)
		{
			IAPProductType type = IAPProductType.Undefined;
			for (int i = 0; i < IAPProducts.Length; i++)
			{
				if (string.Equals(IAPProducts[i].ProductID, productID, System.StringComparison.Ordinal))
				{
					type = (IAPProductType)i;
					break;
				}
			}

			return type;
		}



		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			// Capture the current store controller and extensions
			m_StoreController = controller;
			m_StoreExtensionProvider = extensions;
			logDebugMessage("Initialized!");
		}


		public void OnInitializeFailed(InitializationFailureReason error)
		{
			// Purchasing set-up has not succeeded. Check error for reason.
			logDebugMessage("OnInitializeFailed InitializationFailureReason: " + error);
		}


		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			// Check that the product ID is one of those in the IAPProducts list,
			// and thus allowable to be purchased.
			logDebugMessage("ProcessPurchase for " + args.purchasedProduct.definition.id);

			IAPProductType productType = productIDToIAPProductType(args.purchasedProduct.definition.id);

			PurchaseProcessingResult processResult = PurchaseProcessingResult.Pending;

			// A purchase stays Pending unless the economy handler confirms it was granted, so the
			// store redelivers it later. Because the first product maps to Undefined, it takes the
			// failure branch and always stays Pending.
			if (productType != IAPProductType.Undefined)
			{
				if (sendPuchaseProductEvent(productType, IAPPurchaseResult.Success))
				{
					logDebugMessage("Purchase Complete for " + productType.ToString());
					processResult = PurchaseProcessingResult.Complete;
				}
			}
			else
			{
				logDebugMessage("Purchase Processing failed for " + productType.ToString());
				sendPuchaseProductEvent(productType, IAPPurchaseResult.FailPurchaseFailed);
			}

			// Return a flag indicating whether this product has completely been received, or if the application needs 
			// to be reminded of this purchase at next app launch.
			return processResult;
		}


		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			logDebugMessage(string.Format("OnPurchaseFailed: FAIL. Product: {0}, PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
			sendPuchaseProductEvent(productIDToIAPProductType(product.definition.id), IAPPurchaseResult.FailPurchaseFailed);
		}


		void logDebugMessage(string messageString)
		{
		}
	}
}
