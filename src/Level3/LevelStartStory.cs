/*
 * Plays the level's opening dialogue on one armature. Each StartDialogue call advances `index` and
 * shows story index 0, and the first call also scales the armature to full size. When the base
 * class finishes the story, the whole object is destroyed, so it runs only once.
 */
using System.Collections;
using System.Linq;
using Bone2D;
using Level3;
using MyTools;
using UnityEngine;
using UnityEngine.UI;

namespace Level3
{
    public class LevelStartStory : LevelStoryBase
    {
        public Armature lv3_1;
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
            // Six entries, all holding the enum's default (zero) value.
            _direction = new Direction[6].ToList();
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
                    lv3_1.transform.localScale = Vector3.one;
                    PlayStory(lv3_1, 0, true, null);
                    break;
                default:
                    PlayStory(lv3_1, 0, true, null);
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
            // Runs after base.OnStoryFinish, which precedes the object's removal.
            Destroy(gameObject);
        }
    }
}
