/*
 * Chooses the displayed sprite from per-direction arrays indexed by spriteIndex and shows the dead
 * sprite on Die. Orientation changes at most once per changeCooldown seconds.
 */
using UnityEngine;

public class SpriteManager : MonoBehaviour
{   
    public Sprite[] up;
    public Sprite[] down;
    public Sprite[] right;
    public Sprite[] left;
    public Sprite[] dead;

    public int spriteIndex = 0;

    private SpriteRenderer renderer;

    public float changeCooldown = 0.5f;
    /// <summary>
    /// Starts at 10, so the first orientation request applies at once.
    /// </summary>
    private float changeCoolDownCounter = 10f;

    // Use this for initialization
    void Start()
    {
        renderer = gameObject.GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        changeCoolDownCounter += Time.deltaTime;
    }

    public void Die()
    {
        renderer.sprite = dead[spriteIndex];
    }

    public void UpdateSpriteOrientation(Vector3 direction)
    {
        if(changeCoolDownCounter> changeCooldown)
        {
            changeCoolDownCounter = 0f;

            // Horizontal checks come first, so diagonals favour left or right; (0.6,0,0.8) shows
            // right. A zero direction matches no branch and keeps the sprite, but it still resets
            // the cooldown.
            direction = direction.normalized;

            if (direction.x < -0.4f)
            {
                renderer.sprite = left[spriteIndex];
            }
            else if (direction.x > 0.4f)
            {
                renderer.sprite = right[spriteIndex];
            }
            else if (direction.z > 0.4f)
            {
                renderer.sprite = up[spriteIndex];
            }
            else if (direction.z < -0.4f)
            {
                renderer.sprite = down[spriteIndex];
            }
        }
    }
}
