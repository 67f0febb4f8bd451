/*
 * Moves a fired bullet at constant velocity and removes it once it has travelled a set distance.
 * On trigger contact it damages a player or NPC other than its shooter, or simply stops at a
 * building. Expiry checks wait until Initialise has run.
 */
using UnityEngine;

public class ProjectileScript : MonoBehaviour
{
    private Vector3 direction;
    private float speed;
    private float maxDistanceSqr;
    private Vector3 startPosition;
    private float damage;
    private bool isInitialised = false;

    private GameObject parentNPC;

    public void Initialise(Vector3 newDirection, float newDamage, float newSpeed, float newMaxDistance,GameObject newParentNPC)
    {
        direction = newDirection;
        damage = newDamage;
        speed = newSpeed;
        // The range is kept squared so Update can compare without a square root; 100 becomes
        // 10000.
        maxDistanceSqr = newMaxDistance * newMaxDistance;
        startPosition = transform.position;

        // Velocity is direction times speed, so the length of the direction passed in also scales
        // the bullet's speed.
        GetComponent<Rigidbody>().velocity = direction * speed;

        isInitialised = true;

        parentNPC = newParentNPC;
    }

    void Update()
    {
        if(isInitialised)
        {
            if((startPosition - transform.position).sqrMagnitude > maxDistanceSqr)
            {
                Destroy(gameObject);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {       
        if(other.gameObject != parentNPC)
        {
            // Only a non-trigger Player collider counts as a hit. The impact passes true so the
            // player's shield can absorb it.
            if(other.tag.Equals("Player") && !other.isTrigger)
            {
                other.GetComponent<PlayerScript>().Hit(damage,true);
                Destroy(gameObject);
            }

            if (other.tag.Equals("NPC"))
            {
                other.GetComponent<NPCScript>().Hit(damage);
                Destroy(gameObject);
            }
            if (other.tag.Equals("Building"))
            {
                Destroy(gameObject);
            }
        }
    }

}
