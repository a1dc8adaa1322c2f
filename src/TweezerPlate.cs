using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The plate the tweezers drop what they took on: it slides in, takes the item, slides out again.
/// </summary>
public class TweezerPlate : MonoBehaviour
{
    public Transform dropPoint;
    public float slideDuration = 0.5f;

    float hiddenX;

    void Awake()
    {
        hiddenX = transform.localPosition.x;
    }

    public void Show(Action onShown)
    {
        gameObject.SetActive(true);
        transform.DOLocalMoveX(0, slideDuration).OnComplete(() => onShown());
    }

    /// <summary>Moves the tool over the plate, then slides the plate out and hides it.</summary>
    public void AddToPlateAndHide(RectTransform tool, Action onHidden)
    {
        tool.DOMove(dropPoint.position, slideDuration).OnComplete(() =>
        {
            transform.DOLocalMoveX(hiddenX, slideDuration).OnComplete(() =>
            {
                gameObject.SetActive(false);
                onHidden();
            });
        });
    }
}
