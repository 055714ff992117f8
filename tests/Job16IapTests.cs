using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Fenlano.Tests
{
    public class Job16IapTests : EngineTest
    {
        readonly List<string> events = new List<string>();
        readonly Economy economy = new Economy();
        readonly IAPWrapper iap;

        public Job16IapTests()
        {
            Job20SessionTests.LoadSessionManager();
            economy.Init();
            // As StateLoading.LoadIAP wires it.
            iap = IAPWrapper.Instance;
            iap.IAPPurchaseSuccessEconomicHandler = economy.BuyIAPProduct;
            iap.IAPPurchaseProductEventHandler += (type, result) => events.Add(type + ":" + result);
        }

        [Fact]
        public void RemoveAds_UnpaidChangesNothing_PaidIsGrantedKeptAndCompleted()
        {
            Assert.True(iap.IAPIsInitialized());
            iap.PurchaseProduct(IAPProductType.RemoveAds);
            Assert.Equal(new[] { "RemoveAds:FailPurchaseFailed" }, events);
            Assert.False(economy.HasPurchasedRemoveAds());
            // The store's dialog sent the app to the background and back: the status before the purchase is current again.
            Assert.Equal(GameSessionStatus.Loading, SessionManager.CurrentSessionStatus);

            StandardPurchasingModule.ApproveNextPurchaseForTest();
            iap.PurchaseProduct(IAPProductType.RemoveAds);
            Assert.Equal(new[] { "RemoveAds:FailPurchaseFailed", "RemoveAds:Success" }, events);
            Assert.True(economy.HasPurchasedRemoveAds());

            var relaunched = new Economy();
            relaunched.Init();
            Assert.True(relaunched.HasPurchasedRemoveAds());
            // The handler's answer is what lets ProcessPurchase report the purchase Complete rather than Pending.
            Assert.True(iap.IAPPurchaseSuccessEconomicHandler(IAPProductType.RemoveAds));
        }

        [Fact]
        public void UnknownProducts_AndProductsTheEconomyDoesNotGrant()
        {
            // A type past the product table goes out as an unknown id.
            iap.PurchaseProduct(IAPProductType.Undefined);
            Assert.Equal(new[] { "Undefined:FailProductNotAvailable" }, events);

            // A paid diamonds pack reaches the economy, which does not grant it: not completed, ads not removed.
            StandardPurchasingModule.ApproveNextPurchaseForTest();
            iap.PurchaseProduct(IAPProductType.Diamonds2);
            Assert.Equal("Diamonds2:Success", events[1]);
            Assert.False(iap.IAPPurchaseSuccessEconomicHandler(IAPProductType.Diamonds2));
            Assert.False(economy.HasPurchasedRemoveAds());
        }
    }
}
