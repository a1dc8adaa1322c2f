/*
 * Runs the hammer mini-game inside a popup: each hover of the hammer tool fades the current stone
 * out while fading the next one in, and advances the shared progress bar. Once the third stone is
 * gone, the hammer is sent back. The end of its return tween closes the popup, and the finishing
 * path of Close slides the last stone and hands it to the game view before the popup really
 * closes.
 */
#region

using Bone2D;
using DG.Tweening;
using Level4;
using UnityEngine;

#endregion

public class HammerGamePopup : BasePopUp
{
    public SpriteRenderer[] stones;

    public Armature hammer;

    public ProgressIndicator progress;

    /// <summary>
    /// Index of the stone being faded. It runs from 0 to 3, so stones needs at least four entries.
    /// </summary>
    private int stoneCount;

    private float hammerProgress;

    private bool isFinish;

    protected override void OnShow()
    {
        base.OnShow();
        AudioManager.Instance.PlaySoundEffect("Vo/104");
    }

    public void OnHammerHover(CollisionTriggerTool tool)
    {
        Color c = stones[stoneCount].color;

        c.a -= 0.01f;

        // The next stone gets the complementary alpha, so when the current stone is at 0.7 the
        // next one is at 0.3.
        Color c1 = new Color(c.r, c.g, c.b, 1 - c.a);

        stones[stoneCount].color = c;

        if (stoneCount < 3)
        {
            stones[stoneCount + 1].color = c1;
        }

        // At 0.01 alpha per hover a stone takes about 100 hovers, so three stones take about 300
        // hovers and bring the bar to about 0.99.
        hammerProgress += 0.0033f;
        progress.setProgress("HammerTool", hammerProgress);

        if (c.a <= 0)
        {
            stoneCount++;

            if (stoneCount == 3)
            {
                Destroy(tool.transform.GetChild(2).gameObject);
                BlockLayer.Show("BlockLayer2");
                progress.hideProgress();

                LevelPageManager.Instance.quanpingsmallParticle.transform.position = stones[stoneCount].transform.position;
                LevelPageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/Shiny");
                tool.SetDragEnable(false);
                tool.drager.BackPosition();
                tool.transform.GetChild(0).GetComponent<Armature>().PlayAnimationByIndex(0);

                // isFinish is set before Close is called, so Close takes the animated path instead
                // of closing at once.
                tool.drager.OnTweenOverAction += (obj) =>
                                                 {
                                                     isFinish = true;
                                                     Close();
                                                     BlockLayer.Remove();
                                                 };
            }
        }
    }

    public override void Close()
    {
        scaleCenter = null;
        if (isFinish)
        {
            BlockLayer.Show("BlockLayer2");
            stones[3].transform.DOLocalMoveX(0, 1).SetEase(Ease.Linear).OnComplete(() =>
                                                                                   {
                                                                                       LevelPageManager.Instance.gameViewController
                                                                                                       .RefreshHammerDisplay(this);
                                                                                       BlockLayer.Remove();
                                                                                       base.Close();
                                                                                   });
        }
        else
        {
            base.Close();
        }
    }
}
