/*
 * Plays the Level 4 closing story. StartStory hands off through two private steps to a coroutine
 * that waits one fixed update and counts the call in index. On the first call only, it shows lv4_1
 * at full scale and plays its first animation. ContinueDialogue reruns that coroutine, and later
 * calls reach the empty default case.
 */
namespace Level4
{

    #region

    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Bone2D;
    using UnityEngine;

    #endregion

    public class LevelFinishStory : LevelStoryBase
    {
        public Armature lv4_1;

        /// <summary>
        /// Counts StartDialogue runs; only the value 1 has a case.
        /// </summary>
        private int index;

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

            // Replaces whatever the base read with a single RIGHT entry.
            _direction = new Direction[] { Direction.RIGHT }.ToList();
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
            yield return new WaitForFixedUpdate();

            index++;

            switch (index)
            {
                case 1:
                    lv4_1.transform.localScale = Vector3.one;
                    PlayStory(lv4_1, 0);
                    break;
                default:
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
