/*
 * Runs a trace-the-targets interaction. A set of target colliders must each touch this object's
 * trigger. Each touching target is removed from the list and reported to an optional progress
 * indicator. When the list is empty, onComplete fires. Targets start disabled here, and
 * CompassesHandle enables them only while the mouse drags.
 */
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class Compasses : MonoBehaviour
{
    public Transform anchor;

    public List<Collider2D> colliders;
    public bool activeChild;
    public ProgressIndicator progress;
    public Transform tip;

    public UnityEvent onComplete;

    private CircleCollider2D head;
    private int allCount;

    void Start()
    {
        head = GetComponent<CircleCollider2D>();
        foreach (var item in colliders)
        {
            item.enabled = false;
        }
        // The total is fixed at start so the progress fraction survives removals: with 4 targets,
        // the first hit reports (4-3)/4 = 0.25.
        allCount = colliders.Count;
        tip.gameObject.SetActive(true);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (colliders.Contains(other))
        {
            tip.gameObject.SetActive(false);
            other.transform.parent.GetChild(0).gameObject.SetActive(activeChild);
            colliders.Remove(other);
            if(progress != null)
            {
                progress.setProgress(gameObject.name, (allCount - colliders.Count)/(float)allCount);
            }
            if (colliders.Count == 0)
            {
                onComplete.Invoke();
                if(progress != null)
                {
                    StartCoroutine(Hide());
                }
            }
        }
    }

    IEnumerator Hide()
    {
        yield return new WaitForSeconds(1f);
        progress.hideProgress();
    }
}
