using UnityEngine;

/// <summary>
/// The player's progress, kept in PlayerPrefs: the highest map level reached, the level the map
/// opens on, the completed level count and whether the rating was used. The purchases come from
/// the billing plug-in.
/// </summary>
public class UnlockManager : MonoBehaviour
{
    public const int MaxMapLevel = 6;
    public const string FullVersionProduct = "full_version";
    public const string AllContentProduct = "all_content";

    public static UnlockManager instance;

    /// <summary>The level the map opens on; loaded in Awake, before any scene reads it.</summary>
    public static int currentLv = 1;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        currentLv = PlayerPrefs.GetInt("CurrentLv", 1);
        PluginManager.Instance.iapPlugin.onPurchased += OnPurchased;
    }

    void OnDestroy()
    {
        PluginManager.Instance.iapPlugin.onPurchased -= OnPurchased;
    }

    void OnPurchased(string productId)
    {
        if (productId == FullVersionProduct)
        {
            Messenger.DispatchEvent("event_unlock_level");
        }
        else if (productId == AllContentProduct)
        {
            Messenger.DispatchEvent("event_unlock_contents");
        }
    }

    public bool GetUnlockFullVersion()
    {
        return PluginManager.Instance.iapPlugin.IsPurchased(FullVersionProduct);
    }

    public bool GetUnlockAllContent()
    {
        return PluginManager.Instance.iapPlugin.IsPurchased(AllContentProduct);
    }

    /// <summary>The highest level the player may open; every level with the full version.</summary>
    public int GetUnlockMapLevel()
    {
        return GetUnlockFullVersion() ? MaxMapLevel : PlayerPrefs.GetInt("MapLevel", 1);
    }

    /// <summary>The map level only rises.</summary>
    public void SetMapLevel(int level)
    {
        if (level > PlayerPrefs.GetInt("MapLevel", 1))
        {
            PlayerPrefs.SetInt("MapLevel", Mathf.Min(level, MaxMapLevel));
        }
    }

    public void SaveCurrentlv()
    {
        PlayerPrefs.SetInt("CurrentLv", currentLv);
    }

    public int GetLvCompleteCount()
    {
        return PlayerPrefs.GetInt("LvCompleteCount", 0);
    }

    public void SaveLvCompleteCount()
    {
        PlayerPrefs.SetInt("LvCompleteCount", GetLvCompleteCount() + 1);
    }

    public bool GetRateused()
    {
        return PlayerPrefs.GetInt("RateUsed", 0) == 1;
    }

    public void SetRateused()
    {
        PlayerPrefs.SetInt("RateUsed", 1);
    }
}
