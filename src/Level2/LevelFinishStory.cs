/*
 * Plays Level 2's closing story. StartStory runs the base setup and then one StartDialogue step.
 * ReadData supplies a fixed list of 21 directions. Each step raises index: the first plays the
 * swim sound, shows lv2_2 and calls PlayStory with 5f, and later steps started by ContinueDialogue
 * pass 0.
 */
using DG.Tweening;
using System.Collections;
using System.Linq;
using Bone2D;
using UnityEngine;

namespace Level2
{
    public class LevelFinishStory : LevelStoryBase
    {

        public Armature lv2_2;
       

        /// <summary>
        /// Counts dialogue steps; only step 1 has its own branch.
        /// </summary>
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
            // Replaces the base data with a fixed sequence of 21 directions.
            _direction = new Direction[] { Direction.LEFT, Direction.RIGHT,Direction.RIGHT,Direction.RIGHT,Direction.LEFT,Direction.LEFT,Direction.LEFT,Direction.LEFT,Direction.RIGHT,Direction.RIGHT,Direction.RIGHT,Direction.LEFT,Direction.LEFT,Direction.RIGHT,Direction.RIGHT,Direction.LEFT,Direction.LEFT,Direction.LEFT,Direction.RIGHT,Direction.LEFT,Direction.RIGHT}.ToList();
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
            // Waits one fixed update before advancing the step.
            yield return new WaitForFixedUpdate();
            index++;
            switch (index)
            {
                case 1:
                    AudioManager.Instance.PlaySoundEffect("Sounds/LV2/swim", 1f, 1.5f);
                    lv2_2.transform.localScale = Vector3.one;
                    PlayStory(lv2_2,5f,true);
                    yield break;
            }
            // Reached for every step after the first.
            PlayStory(lv2_2,0,true);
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
