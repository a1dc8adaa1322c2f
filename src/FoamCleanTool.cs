using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A scrubbing tool: while it is dragged it leaves foam (copies of foamPrefab) every foamSpacing
/// it moves; RemoveAllFoam fades all of it away.
/// </summary>
public class FoamCleanTool : MonoBehaviour
{
    public SpriteRenderer foamPrefab;
    public Transform foamParent;
    public float foamSpacing = 0.3f;

    readonly List<SpriteRenderer> foams = new List<SpriteRenderer>();
    Vector3 lastFoam;

    void Update()
    {
        var drag = GetComponent<UGUIDrag>();
        if (!drag.isDragging || Vector3.Distance(drag.triggerPos.position, lastFoam) < foamSpacing)
        {
            return;
        }
        lastFoam = drag.triggerPos.position;
        var foam = Instantiate(foamPrefab);
        foam.transform.SetParent(foamParent);
        foam.transform.position = lastFoam;
        foam.gameObject.SetActive(true);
        foams.Add(foam);
    }

    public void RemoveAllFoam()
    {
        foreach (var foam in foams)
        {
            var item = foam;
            item.DOFade(0, 0.5f).OnComplete(() => Destroy(item.gameObject));
        }
        foams.Clear();
    }
}
