using UnityEngine;

/// <summary>
/// A sprite that follows the pointer while held, keeping where it was grabbed, while enabled.
/// </summary>
public class SpriteDrag : MonoBehaviour
{
    Vector3 offset;

    void OnMouseDown()
    {
        offset = transform.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    void OnMouseDrag()
    {
        if (!enabled)
        {
            return;
        }
        var p = Camera.main.ScreenToWorldPoint(Input.mousePosition) + offset;
        transform.position = new Vector3(p.x, p.y, transform.position.z);
    }
}
