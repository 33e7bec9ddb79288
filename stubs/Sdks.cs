// Stand-ins for the SDKs that the scripts call: Google Mobile Ads, Unity Ads, Unity IAP and Firebase
// Analytics. An ad loads when its id is not empty; every ad and billing callback comes on a later
// frame; each call prints a line. Written from the game's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public class Builder
        {
            /// <summary>
            /// The device id is ignored.
            /// </summary>
            public Builder AddTestDevice(string deviceId) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    /// <summary>What the three ad kinds share: loading by unit id, and the common events.</summary>
    public abstract class Ad
    {
        protected string adUnitId;
        protected bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public bool IsLoaded() { return loaded; }

        public void Destroy() { loaded = false; }

        protected void Load(string unitId)
        {
            Console.WriteLine(GetType().Name + ".LoadAd " + unitId);
            Host.Later(() =>
            {
                loaded = !string.IsNullOrEmpty(unitId);
                if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
                else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad unit id" });
            });
        }

        /// <summary>Shows a loaded ad on a later frame: opening, what the kind adds, closed.</summary>
        protected void Show(Action whileOpen)
        {
            if (!loaded) return;
            Console.WriteLine(GetType().Name + ".Show " + adUnitId);
            loaded = false;
            Host.Later(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                whileOpen();
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class BannerView : Ad
    {
        /// <summary>
        /// Ad size and position are ignored and nothing is drawn. Show and Hide below only print.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) { Load(adUnitId); }
        public void Show() { Console.WriteLine("BannerView shown " + adUnitId); }
        public void Hide() { Console.WriteLine("BannerView hidden " + adUnitId); }
    }

    public class InterstitialAd : Ad
    {
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) { Load(adUnitId); }
        public void Show() { Show(() => { }); }
    }

    public class RewardBasedVideoAd : Ad
    {
        internal static RewardBasedVideoAd instance;

        public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            Load(adUnitId);
        }

        public void Show()
        {
            Show(() =>
            {
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                // Always pays Type coins and Amount 1, whereas the real SDK pays what the ad unit
                // is set up to give.
                OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
            });
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        internal static bool initialized;

        public static void Initialize(string gameId, bool testMode)
        {
            Console.WriteLine("Advertisement.Initialize " + gameId);
            // testMode is ignored, and any non-empty game id counts as initialized one frame
            // later.
            Host.Later(() => initialized = !string.IsNullOrEmpty(gameId));
        }

        /// <summary>
        /// Once initialized, any non-empty placement id counts as ready, with no check that such a
        /// placement exists.
        /// </summary>
        public static bool IsReady(string placementId) { return initialized && !string.IsNullOrEmpty(placementId); }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine("Advertisement.Show " + placementId);
            var result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            Host.Later(() => showOptions.resultCallback?.Invoke(result));
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public string id { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
    }

    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();

        public Product WithID(string id) { return all.FirstOrDefault(p => p.id == id); }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        class Store : IStoreController, IExtensionProvider
        {
            public ProductCollection products { get; } = new ProductCollection();
        }

        /// <summary>Succeeds with the builder's products, priced from Host.Prices.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Console.WriteLine("UnityPurchasing.Initialize " + string.Join(", ", builder.ids));
            var store = new Store();
            foreach (var id in builder.ids)
            {
                decimal price;
                Host.Prices.TryGetValue(id, out price);
                store.products.all.Add(new Product { id = id, metadata = new ProductMetadata { localizedPrice = price } });
            }
            // OnInitializeFailed is never called, whatever ids the builder holds.
            Host.Later(() => listener.OnInitialized(store, store));
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>
        /// Only prints, and no event reaches Firebase.
        /// </summary>
        public static void LogEvent(string name) { Console.WriteLine("Firebase " + name); }
        public static void LogEvent(string name, string parameterName, int parameterValue) { Console.WriteLine("Firebase " + name + " " + parameterName + "=" + parameterValue); }
    }
}
