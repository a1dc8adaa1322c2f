/*
 * Runs a soup-cooking popup in three stages. First the player picks three ingredients from a
 * sliding panel, and each is dropped as a sprite into the pot. Next the add button is pressed
 * three times to light the heat indicators, then the switch starts a four-second heating
 * coroutine. Finally a draggable spoon ladles soup into a plate four times. Each stage unlocks the
 * next by enabling its buttons and moving the click hint, while BlockLayer covers input during
 * animations. Finishing sets isFinish, so Close asks the game view to refresh its soup display.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using Level3;

public class MakeSoupPopup : BasePopUp
{
    [Space]
    public SpriteRenderer soup;
    public SpriteRenderer souphalf;
    public SpriteRenderer styleRef;

    [Space]
    public RectTransform content;
    public RectTransform vegIcon;
    public RectTransform bottomUI;

    [Space]
    public SpriteTouch switchBtn;
    public SpriteTouch addBtn, reduceBtn;
    public Sprite offSprite, onSprite;
    public Image[] states;

    [Space]
    public Transform clickTip;

    [Space]
    public GameObject steamPtc;
    public ProgressIndicator progress;
    public Transform plate;

    public RectTransform sponTool;
    public GameObject fill;
    public SpriteRenderer plateSoup;

#region 变量

    /// <summary>
    /// Ingredients picked so far; the third pick ends the selection stage.
    /// </summary>
    int vegCount = 0;
    /// <summary>
    /// Running depth for ingredient sprites, lowered by 1 on each pick.
    /// </summary>
    float z = 0;
    /// <summary>
    /// Ingredient sprites dropped into the pot, faded out during heating.
    /// </summary>
    List<SpriteRenderer> styleList = new List<SpriteRenderer>();
    /// <summary>
    /// Number of lit heat indicators, from 0 to 3.
    /// </summary>
    private int stateCount = 0;
    private bool isFinish;
    /// <summary>
    /// Spoonfuls poured into the plate; the fourth finishes the popup.
    /// </summary>
    private int sponCount = 0;

#endregion


#region 方法


#region 实现父类{显示 隐藏}方法

    protected override void OnShow()
    {
        ShowSecondBar(vegIcon);
        AudioManager.Instance.PlaySoundEffect("Vo/66");
    }

#endregion

    #region 食材选取
    public void OnVegSelect(Transform go)
    {
        BlockLayer.Show("BlockLayer2");
        LevelPageManager.Instance.PlayRandomSoundImmediately();
        // A clone of the template sprite, parented beside it and scaled by 100, takes the picked
        // icon's image.
        var img = Instantiate(styleRef).transform.GetComponent<SpriteRenderer>();
        img.transform.SetParent(styleRef.transform.parent);
        img.transform.localScale = Vector3.one * 100;
        styleList.Add(img);
        img.sprite = go.GetChild(0).GetComponent<Image>().sprite;
        // Disabling the toggle stops the same ingredient being picked twice.
        go.GetComponent<Toggle>().interactable = false;
        img.color = Color.white;
        img.transform.localPosition = new Vector3(0, 350, -3);
        Vector3 pos = soup.transform.position;
        pos.z = img.transform.position.z;
        // The final local position has x and y random in -40..40 and z from the running counter,
        // so the picks land at z -1, -2 and -3.
        pos.x = Random.Range(-1.0f, 1.0f) * 40;
        pos.y = Random.Range(-1.0f, 1.0f) * 40;
        z -= 1;
        pos.z = z;
        img.transform.localPosition = pos;
        vegCount++;
        LevelPageManager.Instance.gameViewController.PlaySmallParticle(img.transform.position);
        // On the third pick the panel slides off and the heat buttons become usable; otherwise
        // input is freed at once.
        if (vegCount == 3)
        {
            bottomUI.DOAnchorPosX(800, 0.7f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                bottomUI.gameObject.SetActive(false);
                addBtn.enabled = true;
                reduceBtn.enabled = true;
                clickTip.transform.position = addBtn.transform.position;
                clickTip.gameObject.SetActive(true);
                BlockLayer.Remove();
            });
        }
        else
        {
            BlockLayer.Remove();
        }
    }
    #endregion

    public void ShowSecondBar(RectTransform bar)
    {
        bar.gameObject.SetActive(true);
        bar.SetParent(content);
        bar.localScale = Vector3.one;
        // The panel starts offset by 30% of its width and springs to x 0; content width is matched
        // to the panel.
        bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0);
        content.sizeDelta = new Vector2(bar.sizeDelta.x, content.sizeDelta.y);
        content.anchoredPosition = Vector2.zero;
        bar.DOKill();
        bar.DOAnchorPosX(0, 1.0f).SetDelay(0.1f).SetEase(Ease.OutBack);
    }

    public void OnAddButtonClick()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/LV3/button");
        clickTip.gameObject.SetActive(false);
        stateCount++;
        // Indicators light in order: clicks 1, 2 and 3 light entries 0, 1 and 2, and the third
        // hands control to the switch.
        states[stateCount - 1].sprite = onSprite;
        if (stateCount == 3)
        {
            addBtn.enabled = false;
            reduceBtn.enabled = false;
            switchBtn.enabled = true;
            clickTip.transform.position = switchBtn.transform.position;
            clickTip.gameObject.SetActive(true);
        }
    }

    public void OnReduceButtonClick()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/LV3/button");
        // Turns off the last lit entry, e.g. going from 2 lit to 1 clears entry 1; at 0 it clamps
        // and clears entry 0 again.
        stateCount--;
        if (stateCount < 0)
        {
            stateCount = 0;
        }
        states[stateCount].sprite = offSprite;
    }

    public void OnSwitchButtonClick()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/LV3/button");
        clickTip.gameObject.SetActive(false);
        switchBtn.enabled = false;
        StartCoroutine(HeatProgress());
    }

    IEnumerator HeatProgress()
    {
        BlockLayer.Show("BlockLayer2");
        progress.showProgress("HeatSoup");
        steamPtc.gameObject.SetActive(true);
        float percent = 0;
        foreach (var item in styleList)
        {
            item.DOFade(0, 3).SetEase(Ease.Linear);
        }
        soup.DOFade(1, 4).SetEase(Ease.Linear).OnComplete(() =>
        {
            souphalf.gameObject.SetActive(false);
        });
        // percent counts elapsed seconds and progress shows percent / 4, reaching 1 after about 4
        // s, in step with the 4 s soup fade; the ingredients vanish in 3 s.
        while (percent < 4f)
        {
            percent += Time.deltaTime;
            progress.setProgress("HeatSoup", percent * 0.25f);
            yield return new WaitForSeconds(Time.deltaTime);
        }
        progress.hideProgress();
        steamPtc.gameObject.SetActive(false);
        LevelPageManager.Instance.gameViewController.PlaySmallParticle(steamPtc.transform.position);
        yield return new WaitForSeconds(1f);
        // The spoon and plate slide in, and input is freed once the plate arrives.
        sponTool.gameObject.SetActive(true);
        plate.gameObject.SetActive(true);
        sponTool.DOAnchorPosX(227, 0.7f);
        plate.DOLocalMoveX(0, 0.7f).OnComplete(() =>
        {
            BlockLayer.Remove();
        });
    }

    public void OnSponHover(CollisionTriggerTool tool)
    {
        // Dipping into the pan with an empty spoon lowers soup alpha by 0.25, so four dips take an
        // opaque soup to 0; fill marks a loaded spoon.
        if(tool.currentCollider.gameObject.name == "pan" && !fill.activeSelf)
        {
            var color = soup.color;
            color.a -= 0.25f;
            soup.color = color;
            fill.SetActive(true);
        }
        else if(tool.currentCollider.gameObject.name == "plate" && fill.activeSelf)
        {
            AudioManager.Instance.PlaySoundEffect("Sounds/LV3/pour_soup");
            fill.SetActive(false);
            sponCount++;
            // Plate soup scale grows with each pour: 22.5, 45, 67.5, then 90 for pours 1 to 4.
            plateSoup.transform.DOScale(Vector3.one * 0.25f * sponCount * 90, 0.3f);
            if(sponCount == 4)
            {
                tool.SetDragEnable(false);
                tool.drager.BackPosition();
                BlockLayer.Show("BlockLayer2");
                LevelPageManager.Instance.gameViewController.PlaySmallParticle(plateSoup.transform.position);
                // Closing waits for the spoon's return tween, and input stays blocked until then.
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
        // A finished popup reports to the game view before the base close runs.
        if (isFinish)
        {
            LevelPageManager.Instance.gameViewController.PlaySmallParticle(plate.transform.position);
            LevelPageManager.Instance.gameViewController.RefreshSoupDisplay(this);
        }
        base.Close();
    }

#endregion
}
