/*
 * Plays the closing cutscene of level 5 on the lv5 armature in six dialogue steps, one per call;
 * unlike the level 4 opening story, its finish handling does not destroy it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Level5
{
    public class LevelFinishStory : LevelStoryBase
    {
        public Bone2D.Armature lv5;
        public GameObject paopao;
        private int index = 0;
        // Start is called before the first frame update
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
            // Replaces the base direction list with a fixed sequence of six entries.
            _direction = new Direction[] {
                Direction.LEFT,Direction.RIGHT,Direction.LEFT,Direction.RIGHT,Direction.LEFT,Direction.LEFT
            }.ToList();
        }
        void StartAnimation()
        {
            ShowArmature();
        }
        void ShowArmature()
        {
            StartCoroutine(StartDialogue());

        }
        protected override IEnumerator StartDialogue()
        {
            yield return new WaitForFixedUpdate();
            index++;
            // Step 1 shows the armature at full scale together with the paopao object; steps 1 and
            // 5 pass 2 to PlayStory and the others 0. Calls past step 6 only advance index and
            // play nothing.
            switch (index)
            {
                case 1:
                    lv5.transform.localScale = Vector3.one;
                    paopao.SetActive(true);
                    PlayStory(lv5, 2f, true);
                    break;
                case 2:
                case 3:
                case 4:
                    PlayStory(lv5, 0, true);
                    break;
                case 5:
                    PlayStory(lv5, 2, true);
                    break;
                case 6:
                    PlayStory(lv5, 0f, true);
                    break;
            }
        }
        /// <summary>
        /// Advances one step per call by starting a new StartDialogue coroutine.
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
