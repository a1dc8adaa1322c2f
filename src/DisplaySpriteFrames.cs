using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one of its frames on the object's sprite or image; an index past the end shows the last.
/// </summary>
public class DisplaySpriteFrames : MonoBehaviour
{
    public Sprite[] frames;

    [SerializeField] int m_DisplayIndex;

    public int displayIndex
    {
        get { return m_DisplayIndex; }
        set
        {
            m_DisplayIndex = value;
            var frame = frames[Mathf.Clamp(value, 0, frames.Length - 1)];
            var sprite = GetComponent<SpriteRenderer>();
            if (sprite)
            {
                sprite.sprite = frame;
            }
            var image = GetComponent<Image>();
            if (image)
            {
                image.sprite = frame;
            }
        }
    }
}
