/*
 * Plays the level's closing dialogue on a single armature, advancing one step per StartDialogue
 * call and tracking progress in `index`. The first step scales the armature up, plays a sound and
 * shows story index 3. The seventh step plays a second sound, and every other step shows index 0.
 * ContinueDialogue runs the next step, and the base class handles skipping and finishing.
 */
using Level3;
using System.Collections;
using System.Linq;
using Bone2D;
using MyTools;
using UnityEngine;

namespace Level3
{
    public class LevelFinishStory : LevelStoryBase
    {
        public Armature lv3_2;
        private int index = 0;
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
            // Seven directions, four LEFT then three RIGHT, set after the base data is read.
            _direction = new[] {Direction.LEFT, Direction.LEFT, Direction.LEFT, Direction.LEFT, Direction.RIGHT, Direction.RIGHT, Direction.RIGHT}.ToList();
        }

        private void StartAnimation()
        {
            ShowArmature();
        }

        private void ShowArmature()
        {
            StartCoroutine(StartDialogue());
        }
        
        protected override IEnumerator StartDialogue()
        {
            // The first yield waits until after the next physics step. Only then is `index`
            // advanced and the step chosen.
            yield return new WaitForFixedUpdate();
            index++;
            switch (index)
            {
                case 1:
                    lv3_2.transform.localScale = Vector3.one;
                    AudioManager.Instance.PlaySoundEffect("Sounds/LV3/oven_ready", 1f, 3f);
                    PlayStory(lv3_2, 3, true, null);
                    break;
                case 7:
                    AudioManager.Instance.PlaySoundEffect("Sounds/LV3/hit", 1f, 2.5f);
                    PlayStory(lv3_2, 0, true, null);
                    break;
                default:
                    PlayStory(lv3_2, 0, true, null);
                    break;
            }
        }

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
