using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A popup made from a prefab: it waits for its game view to be loaded, scales in from
/// scaleCenter (or its own place), and on Close scales back and is destroyed. OnUnlockContents
/// runs when all content is or becomes owned.
/// </summary>
public class BasePopUp : MonoBehaviour
{
    public const float ScaleDuration = 0.4f;

    /// <summary>Where the popup grows from and shrinks back to; none scales in place.</summary>
    public Transform scaleCenter;

    /// <summary>A view that must finish preloading before the popup shows.</summary>
    public BaseView checkViewLoaded;

    public static T Show<T>(string prefabName, Transform startPos = null) where T : BasePopUp
    {
        var popup = Instantiate(Resources.Load<T>(prefabName));
        popup.scaleCenter = startPos;
        return popup;
    }

    protected virtual IEnumerator Start()
    {
        if (UnlockManager.instance.GetUnlockAllContent())
        {
            OnUnlockContents();
        }
        Messenger.AddListener("event_unlock_contents", OnUnlockContents);

        while (checkViewLoaded != null && !checkViewLoaded.isPreloaded)
        {
            yield return null;
        }
        OnStart();

        BlockLayer.Show("BlockLayer2");
        var restPosition = transform.position;
        if (scaleCenter != null)
        {
            transform.position = scaleCenter.position;
            transform.DOMove(restPosition, ScaleDuration);
        }
        transform.localScale = Vector3.zero;
        yield return transform.DOScale(Vector3.one, ScaleDuration).SetEase(Ease.OutBack).WaitForCompletion();
        BlockLayer.Remove();

        OnShow();
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnUnlockContents()
    {
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("event_unlock_contents", OnUnlockContents);
    }

    public virtual void Close()
    {
        transform.DOKill();
        if (scaleCenter != null)
        {
            transform.DOMove(scaleCenter.position, ScaleDuration);
        }
        transform.DOScale(Vector3.zero, ScaleDuration).SetEase(Ease.InBack).OnComplete(() =>
        {
            OnClose();
            Destroy(gameObject);
        });
    }

    protected virtual void OnClose()
    {
    }
}
