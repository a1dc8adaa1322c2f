/*
 * Plays the Level1 opening story as four dialogue steps on the lv1_1 armature. Each StartDialogue
 * run raises index and plays the next line, and ContinueDialogue starts the next step. When the
 * story finishes, the whole object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bone2D;
using Hellmade.Sound;
using UnityEngine;

namespace Level1
{
    public class LevelStartStory : LevelStoryBase
    {
        /// <summary>
        /// Raised before the switch, so the first run plays step 1, and runs after step 4 play
        /// nothing.
        /// </summary>
        private int index;
        public Armature lv1_1;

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

            // Four entries, the same count as the dialogue steps.
            _direction = new Direction[] {Direction.RIGHT, Direction.RIGHT, Direction.LEFT, Direction.LEFT}.ToList();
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
                    // The armature is revealed at full scale only on the first step.
                    lv1_1.transform.localScale = Vector3.one;
                    PlayStory(lv1_1, 0.3f, true);
                    break;
                case 2:
                case 3:
                case 4:
                    PlayStory(lv1_1, 0, true);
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
            // Destroyed after the base finish logic runs.
            Destroy(this.gameObject);
        }
    }
}
