using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A scene's game view: StartPreLoad waits until the view's objects have started, then
/// PreLoadComplete fires OnPreloaded.
/// </summary>
public class BaseView : MonoBehaviour
{
    public event Action OnPreloaded;

    public bool isPreloaded;

    public void StartPreLoad()
    {
        StartCoroutine(PreLoad());
    }

    IEnumerator PreLoad()
    {
        // One frame: every object of the view runs its Start first.
        yield return null;
        PreLoadComplete();
    }

    protected virtual void PreLoadComplete()
    {
        isPreloaded = true;
        OnPreloaded?.Invoke();
    }

    protected IEnumerator DelayCallBack(float delay, Action callBack)
    {
        yield return new WaitForSeconds(delay);
        callBack();
    }
}
