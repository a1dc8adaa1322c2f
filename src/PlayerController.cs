/*
 * Lets the player drag a character within fixed bounds while its life drains over time. Pickups
 * refill it, and touching an enemy or running out of life ends the game through the level's view
 * controller. WillPass stops the drain.
 */
using UnityEngine;
using Bone2D;
using Level5;

public class PlayerController : MonoBehaviour
{
    public float playerLife;
    public float lifeReduceSpped;
    public float pickHP;
    public Armature paopao;

    private Vector2 offset;

    [SerializeField]
    float currentLife;

    [HideInInspector]
    public bool gameIsRun = false;

    bool willDeath = false;
    bool willPass = false;

    void OnMouseDown()
    {
        if (!gameIsRun)
        {
            return;
        }

        offset = transform.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    void OnMouseDrag()
    {
        if (!gameIsRun)
        {
            return;
        }

        // Each axis is checked on its own. A target y outside -2.8 to 4.2, or an x beyond 2.5
        // either way, keeps the old value on that axis, so the character slides along the edge.
        Vector2 newPos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition) + offset;
        if (newPos.y < -2.8f || newPos.y > 4.2f)
        {
            newPos.y = transform.position.y;
        }
        if (Mathf.Abs(newPos.x) > 2.5f)
        {
            newPos.x = transform.position.x;
        }

        transform.position = newPos;
    }

    public void PlayerStart()
    {
        currentLife = playerLife;
        gameIsRun = true;
        willDeath = false;
        willPass = false;

        paopao.PlayAnimationByIndex(1);
    }
	
    public void PlayerDeath()
    {
        gameIsRun = false;
        AudioManager.Instance.PlaySoundEffect("Sounds/LV5/broken");
        LevelPageManager.Instance.gameViewController.GameOver(1.85f);
    }

    public void WillPass()
    {
        currentLife = playerLife;
        gameIsRun = true;
        willDeath = false;
        willPass = true;

        paopao.PlayAnimationByIndex(1);
    }

    void Update()
    {
        if(!gameIsRun || willPass)
        {
            return;
        }

        // With playerLife 5 and lifeReduceSpped 1, the warning animation starts after 3.85s and
        // death comes after 5.3s.
        currentLife -= lifeReduceSpped * Time.deltaTime;

        // willDeath makes the warning animation start only once; an HP pickup clears it so it can
        // play again.
        if(currentLife <= 1.15f && !willDeath)
        {
            willDeath = true;

            paopao.PlayAnimationByIndex(3);
        }

        if(currentLife <= -0.3f)
        {
            PlayerDeath();
        }
    }

    void OnParticleCollision(GameObject other)
    {
        if (!gameIsRun)
        {
            return;
        }

        if (other.tag == "HP")
        {
            AudioManager.Instance.PlaySoundEffect("Sounds/LV5/light");
            willDeath = false;
            currentLife = playerLife;

            paopao.PlayAnimationByIndex(1);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!gameIsRun)
        {
            return;
        }

        if(other.tag == "Enemy")
        {
            gameIsRun = false;

            // Touching an enemy ends the game with a delay of 0, where PlayerDeath passes 1.85.
            LevelPageManager.Instance.gameViewController.GameOver(0f);
        }
    }
}
