/*
 * Plays the opening cutscene of level 4 on the lv4 armature, one dialogue step per call, and
 * destroys its own object once the story finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace Level4
{
    public class LevelStartStory : LevelStoryBase
    {
        public Bone2D.Armature lv4;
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
            // Replaces the base direction list with a fixed sequence of 19 entries.
            _direction = new Direction[] {
                Direction.RIGHT,Direction.LEFT,Direction.RIGHT,Direction.LEFT,Direction.RIGHT,Direction.LEFT,Direction.LEFT,Direction.RIGHT,
                Direction.RIGHT,Direction.RIGHT,Direction.LEFT,Direction.RIGHT,Direction.RIGHT,Direction.LEFT,Direction.LEFT,Direction.RIGHT,Direction.LEFT,Direction.RIGHT,Direction.LEFT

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
        /// <summary>
        /// Each call waits one fixed update and advances index; the first step shows the armature
        /// at full scale and plays with a 2 second tail delay, and every later step uses PlayStory
        /// with 0.
        /// </summary>
        protected override IEnumerator StartDialogue()
        {
            yield return new WaitForFixedUpdate();
            index++;
            switch (index)
            {
                case 1:
                    lv4.transform.localScale = Vector3.one;
                    PlayStoryWithTailDelay(lv4, 1, 2f,true);
                    break;
                default:
                    PlayStory(lv4, 0, true);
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
            // The object is destroyed only after the base finish handling has run.
            Destroy(gameObject);
        }
    }
}
