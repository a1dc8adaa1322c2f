using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A tool that may be locked behind a purchase of its shop type: a tap on a locked tool opens the
/// purchase popup, and Unlock frees it and raises onUnlock.
/// </summary>
public class BaseTool : MonoBehaviour, IPointerClickHandler
{
    public IapPopUp.IapShopType iapShopType;
    public bool isLocked;
    public GameObject lockIcon;
    public UnityEvent onUnlock = new UnityEvent();

    protected virtual void Awake()
    {
        SetLocked(isLocked);
    }

    public virtual void Unlock(bool showEffect = true)
    {
        if (!isLocked)
        {
            return;
        }
        SetLocked(false);
        if (showEffect)
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
        onUnlock.Invoke();
    }

    protected virtual void SetLocked(bool locked)
    {
        isLocked = locked;
        if (lockIcon)
        {
            lockIcon.SetActive(locked);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isLocked)
        {
            BasePopUp.Show<IapPopUp>("IapPopUp").shopType = iapShopType;
        }
    }
}
