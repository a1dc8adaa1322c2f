/*
 * Raises onCollide whenever exactly the assigned targetCollider enters this trigger; other
 * colliders are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class ObjectCollider : MonoBehaviour
{
    public Collider2D targetCollider;
    public UnityEvent onCollide;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other == targetCollider)
        {
            onCollide.Invoke();
        }
    }

}
