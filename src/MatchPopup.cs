/*
 * Lights a match by holding a dragged tool over a target. Each hover call adds 0.04 to fireValue,
 * so about 25 calls fill it. At 1 the tool stops dragging, shows its first child, destroys its
 * third and returns home. When that return ends, the popup closes and the game view refreshes its
 * match display.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

using Level3;

public class MatchPopup : BasePopUp
{
    public Transform match;

    private float fireValue;
    private bool isFinish;

    protected override void OnShow()
    {
        base.OnShow();

    }

    public void OnMatchHover(CollisionTriggerTool tool)
    {
        fireValue += 0.04f;
        if (fireValue >= 1f)
        {
            tool.RemoveCurrentCollider(null, true);
            tool.transform.GetChild(0).gameObject.SetActive(true);
            tool.SetDragEnable(false);
            LevelPageManager.Instance.gameViewController.PlaySmallParticle(tool.transform.position);
            tool.drager.BackPosition();
            BlockLayer.Show("BlockLayer2");
            Destroy(tool.transform.GetChild(2).gameObject);
            tool.drager.OnTweenOverAction += (obj) =>
            {
                BlockLayer.Remove();
                isFinish = true;
                Close();
            };
        }
    }

    public override void Close()
    {
        scaleCenter = null;
        if (isFinish)
        {
            LevelPageManager.Instance.gameViewController.RefreshMatchDisplay(this);
        }
        base.Close();
    }
}
