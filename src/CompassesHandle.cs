/*
 * Drives the child Compasses with the mouse. Pressing enables its remaining target colliders,
 * shows progress and turns on a sound object; dragging swings the anchor; releasing disables the
 * colliders and sound, so targets only register mid-drag.
 */
using UnityEngine;

public class CompassesHandle : MonoBehaviour
{
    public GameObject audioSource;

    private Compasses compasses;

    void Start()
    {
        compasses = GetComponentInChildren<Compasses>();
    }

    private void OnMouseDown()
    {
        foreach (var item in compasses.colliders)
        {
            item.enabled = true;
        }

        if(compasses.progress != null)
        {
            compasses.progress.showProgress(compasses.gameObject.name);
        }
        audioSource.SetActive(true);
    }

    private void OnMouseDrag()
    {
        Vector2 p = Camera.main.ScreenToWorldPoint(Input.mousePosition) - compasses.anchor.transform.position;
        // Points the anchor's local x axis away from the cursor, leaving its negative x facing the
        // pointer.
        compasses.anchor.transform.right = -p;
    }

    private void OnMouseUp()
    {
        foreach (var item in compasses.colliders)
        {
            item.enabled = false;
        }
        audioSource.SetActive(false);
    }
}
