/*
 * Plays the Level1 closing story as an eleven-step dialogue. Each StartDialogue run raises index
 * by one and plays the next line, and ContinueDialogue starts the next step. Steps 1 to 4 use the
 * lv1_2 armature with paopao shown. Step 5 swaps to lv1_3 for the rest, and step 7 plays a punch
 * animation and sound before its line.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bone2D;
using Hellmade.Sound;
using UnityEngine;

namespace Level1
{
    public class LevelFinishStory : LevelStoryBase
    {
        public Armature lv1_2;
        public Armature lv1_3;

        /// <summary>
        /// The step counter starts at 0 and is raised before the switch, so the first run plays
        /// step 1 and any run past 11 does nothing.
        /// </summary>
        private int index;

        public GameObject paopao;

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

            // Eleven entries, the same count as the dialogue steps the switch handles.
            _direction = new Direction[] {
                Direction.RIGHT, Direction.RIGHT, Direction.RIGHT, Direction.LEFT, Direction.LEFT, Direction.RIGHT, Direction.RIGHT, Direction.RIGHT, Direction.RIGHT, Direction.RIGHT,
                Direction.RIGHT
            }.ToList();
        }

        void StartAnimation()
        {
            ShowArmature();
        }

        private void ShowArmature()
        {
            StartCoroutine(StartDialogue());
        }

        protected override IEnumerator StartDialogue()
        {
            yield return new WaitForFixedUpdate();

            index++;
            switch (index)
            {
                case 1:
                    lv1_2.transform.localScale = Vector3.one;
                    paopao.SetActive(true);
                    PlayStory(lv1_2, 1.5f, true);
                    break;
                case 2:
                case 3:
                case 4:
                    PlayStory(lv1_2, 0, true);
                    break;
                case 5:
                    // The first armature is hidden by zero scale when the second is shown at full
                    // scale.
                    lv1_2.transform.localScale = Vector3.zero;
                    lv1_3.transform.localScale = Vector3.one;
                    PlayStory(lv1_3, 2, true);
                    break;
                case 6:
                    PlayStory(lv1_3, 0, true);
                    break;
                case 7:
                    AudioManager.Instance.PlaySoundEffect("Sounds/LV1/punch");
                    // The line is played only in the punch animation's callback, so it follows the
                    // punch.
                    lv1_3.PlayAnimation("punch", () => { PlayStory(lv1_3, 0, true); });
                    break;
                    
                case 8:
                case 9:
                case 10:
                case 11:
                    PlayStory(lv1_3, 0, true);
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
