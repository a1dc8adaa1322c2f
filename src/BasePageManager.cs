using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scene's page: Init on Start, OnLoadingRemoved once no loading screen is left, and the unlock
/// calls when the purchases are or become owned. sharedData carries values from page to page.
/// </summary>
public class BasePageManager : MonoBehaviour
{
    public static Dictionary<string, object> sharedData = new Dictionary<string, object>();

    protected virtual void Start()
    {
        Init();
        if (UnlockManager.instance.GetUnlockAllContent())
        {
            OnUnlockContents();
        }
        if (UnlockManager.instance.GetUnlockFullVersion())
        {
            OnUnlockLevels();
        }
        Messenger.AddListener("event_unlock_contents", OnUnlockContents);
        Messenger.AddListener("event_unlock_level", OnUnlockLevels);
        StartCoroutine(WaitLoadingRemoved());
    }

    protected virtual void OnDestroy()
    {
        Messenger.RemoveListener("event_unlock_contents", OnUnlockContents);
        Messenger.RemoveListener("event_unlock_level", OnUnlockLevels);
    }

    IEnumerator WaitLoadingRemoved()
    {
        while (Loading.current)
        {
            yield return null;
        }
        OnLoadingRemoved();
    }

    protected virtual void Init()
    {
    }

    protected virtual void OnLoadingRemoved()
    {
    }

    protected virtual void OnUnlockContents()
    {
    }

    protected virtual void OnUnlockLevels()
    {
    }
}
