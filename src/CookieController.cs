/*
 * Flies a cookie in a straight line once Launch gives it a target. It stops when it touches an
 * object named MouseCollider or OutArea and reports either hit to the Level2 game view controller.
 */
using Level2;
using UnityEngine;

public class CookieController : MonoBehaviour
{
    public float moveSpeed;
    private Vector3 targetDir;

    private bool isLaunch;

    public void Launch(Vector3 targetPos)
    {
        // A target exactly on the cookie would give a zero direction, so the world point
        // Vector3.up is aimed at instead.
        if (targetPos == transform.position)
        {
            targetPos = Vector3.up;
        }

        // Matching z keeps the direction in the 2D plane.
        targetPos.z = transform.position.z;

        targetDir = Vector3.Normalize(targetPos - transform.position);

        isLaunch = true;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.name == "MouseCollider")
        {
            isLaunch = false;
            LevelPageManager.Instance.gameViewController.OnCookiesTrigger(transform, other.transform);
        }
        if (other.gameObject.name == "OutArea")
        {
            isLaunch = false;
            LevelPageManager.Instance.gameViewController.OnCookiesOut(transform);
        }
    }

    private void Update()
    {
        if (!isLaunch)
            return;
        
        transform.Translate(targetDir * Time.deltaTime * moveSpeed);
    }
}
