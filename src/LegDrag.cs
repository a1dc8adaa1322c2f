/*
 * Lets the player pull an object down by dragging, sliding two sprite masks with it. Once the
 * object passes targetPosY, it fires onComplete and destroys itself and both masks.
 */
using UnityEngine;
using UnityEngine.Events;

public class LegDrag : MonoBehaviour
{
    public SpriteMask weiba;
    public SpriteMask leg;

    public float targetPosY;
    public UnityEvent onComplete;

    /// <summary>
    /// 404 marks that no grab offset exists yet. The first press skips setting it, and the first
    /// drag frame sets it instead.
    /// </summary>
    private float offset = 404;

    private void OnMouseDown()
    {
        if (offset == 404)
        {
            return;
        }
        offset = transform.position.y - Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
    }

    private void OnMouseDrag()
    {
        if (offset == 404)
        {
            offset = transform.position.y - Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
        }
        var deltaY = Camera.main.ScreenToWorldPoint(Input.mousePosition).y + offset - transform.position.y;

        // Only downward pulls move anything; upward drags are ignored.
        if (deltaY > 0)
        {
            return;
        }

        // The object moves by a fraction of the drag, while both masks move by the full drag.
        transform.position = new Vector3(transform.position.x, transform.position.y + deltaY * 0.8802817f,
            transform.position.z);
        weiba.maskSize = new Rect(weiba.maskSize.x, weiba.maskSize.y + deltaY, weiba.maskSize.width,
            weiba.maskSize.height);
        leg.maskSize = new Rect(leg.maskSize.x, leg.maskSize.y + deltaY, leg.maskSize.width, leg.maskSize.height);

        if (transform.localPosition.y < targetPosY)
        {
            onComplete.Invoke();
            Destroy(weiba.gameObject);
            Destroy(leg.gameObject);
            Destroy(this.gameObject);
        }
    }
}
