// Stand-ins for the ads, billing and module services of the plug-in bridge (not rebuilt here):
// they print what they are asked. Every purchase answers unpaid and ads are never removed; only a
// test's own call (SetPurchased) records a purchase.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AdPosition { Scene, Banner, Exit }
public enum AdType { Interstitial, Banner, Video }

public class AdsPlugin
{
    public void ShowAd(AdPosition position) => Debug.output("ad: " + position);
}

public class IapPlugin
{
    readonly HashSet<string> purchased = new HashSet<string>();
    /// <summary>Raised with the product id when a purchase is recorded.</summary>
    public event Action<string> onPurchased;

    public bool IsPurchased(string productId) => purchased.Contains(productId);

    /// <summary>Asks the store for a product: the answer is always unpaid.</summary>
    public void Purchase(string productId, Action<bool> result = null)
    {
        Debug.output("purchase: " + productId + " (unpaid)");
        result?.Invoke(false);
    }

    /// <summary>For a test's own call only: records a completed purchase.</summary>
    public void SetPurchased(string productId)
    {
        purchased.Add(productId);
        onPurchased?.Invoke(productId);
    }
}

public class PluginManager
{
    static PluginManager s_Instance;
    public static PluginManager Instance => s_Instance ??= new PluginManager();
    /// <summary>Forgets every recorded purchase (a fresh install).</summary>
    public static void Reset() => s_Instance = null;

    public readonly AdsPlugin adsPlugin = new AdsPlugin();
    public readonly IapPlugin iapPlugin = new IapPlugin();
    public bool IsAdRemovedByIAP => false;
}

public class AdsManager
{
    public static readonly AdsManager Instance = new AdsManager();
    public void ShowAds(AdType type) => Debug.output("ad: " + type);
}

public class ModuleManager
{
    public static readonly ModuleManager Instance = new ModuleManager();
    public void EnterModule(string name, bool showAds) => Debug.output($"module: {name} (ads {(showAds ? "on" : "off")})");
}

// Namespaces the scripts only name in using lines; a namespace needs a type to exist.
namespace Hellmade.Sound { internal static class NamespaceMarker { } }
namespace MyTools { internal static class NamespaceMarker { } }
namespace UGUI.Common { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms.GameCenter { internal static class NamespaceMarker { } }
