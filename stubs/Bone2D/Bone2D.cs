// Stand-in for the Bone2D skeletal-animation plug-in: an Armature plays its animations by index or
// name for a length (the lengths the scene gives, else a default), honours animator.speed and calls
// the completion callback once when an animation ends; a Slot shows one of its displays.
using System;
using UnityEngine;

namespace Bone2D
{
    public class Armature : MonoBehaviour
    {
        public const float DefaultLength = 1f;

        public string[] animationNames = new string[0];
        /// <summary>Length in seconds of each animation, by index; a missing one is DefaultLength.</summary>
        public float[] animationLengths = new float[0];
        public Animator animator;
        public bool flipX;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        [NonSerialized] public string currentAnimation = "";
        [NonSerialized] float m_Played, m_Length;
        [NonSerialized] Action m_OnComplete;

        void Awake()
        {
            if (animator == null) animator = gameObject.GetComponent<Animator>() ?? gameObject.AddComponent<Animator>();
        }

        public void PlayAnimationByIndex(int index, Action onComplete = null, float crossFade = 0)
        {
            var name = index < animationNames.Length ? animationNames[index] : "anim" + index;
            Play(name, index < animationLengths.Length ? animationLengths[index] : DefaultLength, onComplete);
        }

        public void PlayAnimation(string animationName, Action onComplete = null)
        {
            int index = Array.IndexOf(animationNames, animationName);
            Play(animationName, index >= 0 && index < animationLengths.Length ? animationLengths[index] : DefaultLength, onComplete);
        }

        void Play(string name, float length, Action onComplete)
        {
            currentAnimation = name;
            m_Played = 0;
            m_Length = length;
            m_OnComplete = onComplete;
        }

        void Update()
        {
            if (m_OnComplete == null) return;
            m_Played += Time.deltaTime * (animator != null ? animator.speed : 1);
            if (m_Played < m_Length) return;
            var call = m_OnComplete;
            m_OnComplete = null;
            call();
        }
    }

    /// <summary>A slot's displays are its children; displayIndex shows that one and hides the others.</summary>
    public class Slot : MonoBehaviour
    {
        [SerializeField] int m_DisplayIndex;
        public Color color = Color.white;

        public int displayIndex
        {
            get => m_DisplayIndex;
            set { m_DisplayIndex = value; UpdateCurrentDisplay(); }
        }

        public void UpdateCurrentDisplay()
        {
            for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).gameObject.SetActive(i == m_DisplayIndex);
        }
    }
}
