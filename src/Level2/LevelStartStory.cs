/*
 * Plays the opening Level2 story on one armature, with all three story steps facing right. Each
 * call to StartDialogue, whether from StartStory or ContinueDialogue, waits one fixed update and
 * moves a step counter forward. The first step shows the armature and plays a sound, and later
 * steps play it plainly. When the story finishes, this object removes itself.
 */
using System.Collections;
using System.Linq;
using Bone2D;
using UnityEngine;

namespace Level2
{
    public class LevelStartStory : LevelStoryBase
    {
        public Armature lv2_1;

        /// <summary>
        /// Counts dialogue steps; it starts at 0, so the first StartDialogue call handles case 1.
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
            // Replaces whatever the base read with three RIGHT entries.
            _direction = new Direction[] { Direction.RIGHT, Direction.RIGHT, Direction.RIGHT }.ToList();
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
            // Waits one fixed step before acting, so the step runs after the current frame's call.
            yield return new WaitForFixedUpdate();
            index++;
            switch (index)
            {
                case 1:
                    // The armature is set to full scale only on the first step.
                    lv2_1.transform.localScale = Vector3.one;
                    PlayStory(lv2_1, 1.5f);
                    AudioManager.Instance.PlaySoundEffect("Sounds/LV2/dolphin", 1f, 1f);
                    break;
                default:
                    PlayStory(lv2_1);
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
            // Destroys this object after the base finish logic has run, so the story can't be
            // replayed.
            Destroy(gameObject);
        }
    }
}
