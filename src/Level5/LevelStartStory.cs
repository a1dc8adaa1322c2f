/*
 * Plays the level's opening story on one armature, advancing one dialogue step per StartDialogue
 * call and adding sounds on certain steps.
 */
using System.Collections;
using Bone2D;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Level5
{
public class LevelStartStory : LevelStoryBase
{
    public Bone2D.Armature lv5;

    int index = 0;

    protected override void Start()
    {
        base.Start();
    }

    public override void StartStory()
    {
        base.StartStory();

        StartAnimation();
    }

    protected override void ReadData()
    {
        base.ReadData();

        // Assigned after the base read, so this five-entry list replaces whatever the base set.
        _direction = new Direction[] { Direction.RIGHT, Direction.RIGHT, Direction.RIGHT, Direction.RIGHT, Direction.RIGHT }.ToList();
    }

    private void StartAnimation() {
        ShowArmature();
    }

    private void ShowArmature() {
        StartCoroutine(StartDialogue());
    }

    protected override IEnumerator StartDialogue()
    {
        // Each step starts one fixed update after the call that requests it.
        yield return new WaitForFixedUpdate();

        // The counter starts at 0 and is not reset in this class. The first call plays step 1,
        // which also restores the armature's scale; steps 3 and 4 add the light and broken sounds,
        // and every other step just plays the armature.
        index ++;

        switch (index)
        {
            case 1:
                lv5.transform.localScale = Vector3.one;
                PlayStory(this.lv5);
                break;

            case 3:
                AudioManager.Instance.PlaySoundEffect("Sounds/LV5/light", 1f, 2f);
                PlayStory(this.lv5);
                break;

            case 4:
                AudioManager.Instance.PlaySoundEffect("Sounds/LV5/broken", 1f, 2f);
                PlayStory(this.lv5);
                break;

            default:
                PlayStory(this.lv5);
                break;
        }
    }

    /// <summary>
    /// Each call advances the story by exactly one step.
    /// </summary>
    public void ContinueDialogue()
    {
        StartCoroutine(StartDialogue());
    }

    public override void Skip()
    {
        base.Skip();
    }

    public override void SkipAll()
    {
        base.SkipAll();
    }

    protected override void OnStoryFinish()
    {
        base.OnStoryFinish();
    }
}
}
