/*
 * Turns a click on the panel into a world point and launches a cookie toward it through the Level2
 * game view controller.
 */
using Level2;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CookiePanel : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        var pos = Camera.main.ScreenToWorldPoint(eventData.position);
        
        LevelPageManager.Instance.gameViewController.LaunchCookie(pos);
    }
}
