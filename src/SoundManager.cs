/*
 * Holds the game's audio sources and plays them when the player, NPCs or shop ask. Pooled effects
 * cycle through arrays, so overlapping sounds use separate sources.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioSource walk;
    public AudioSource ambience;
    public AudioSource[] gunShots;
    public int gunShotIndex;
    public AudioSource heartbeat;
    public float heartbeatVolume;
    public AudioSource harvesting;
    public AudioSource dying;
    public AudioSource bodyDrop;
    public AudioSource[] bulletImpactHuman;
    public int bulletImpactHumanIndex;
    public AudioSource takingDamage;
    public AudioSource[] shopTalk;

    private void Start()
    {
        ambience.Play();
    }

    void Update()
    {
        
    }

    public void FireGun()
    {
        // The pool is used in turn: with three sources and index 2, source 2 plays and the index
        // wraps to 0.
        gunShots[gunShotIndex].Play();
        gunShotIndex++;
        gunShotIndex %= gunShots.Length;
    }

    public void Walk(bool isWalking)
    {
        // Walking starts a looped clip if it is not already playing. Stopping only clears loop, so
        // the current pass finishes.
        if(isWalking && !walk.isPlaying)
        {
            walk.Play();
            walk.loop = true;
        }
        else if(!isWalking)
        {
           walk.loop = false;
        }
    }

    public void SetHeartbeatVolume(float volume)
    {
        // The caller's volume is scaled by the heartbeatVolume set in the inspector.
        heartbeat.volume = volume * heartbeatVolume;
    }

    public void StopHeartbeat()
    {
        heartbeat.Stop();
    }

    public void StartHarvesting()
    {
        harvesting.Play();
    }


    public void StopHarvesting()
    {
        harvesting.Stop();
    }

    public void Die()
    {
        dying.Play();
        bodyDrop.PlayDelayed(0.35f);
    }

    public void OpenShop()
    {
        // One talk clip is picked at random and skipped if it is already playing.
        AudioSource talk = shopTalk[Random.Range(0, shopTalk.Length)];
        if (!talk.isPlaying)
            talk.Play();
    }

    public void BulletImpactHuman()
    {
        bulletImpactHuman[bulletImpactHumanIndex].Play();
        bulletImpactHumanIndex++;
        bulletImpactHumanIndex %= bulletImpactHuman.Length;

        // Each impact also has a 25 percent chance of the damage sound, unless that sound is
        // already playing.
        if(Random.Range(0f,1f) < 0.25f &&!takingDamage.isPlaying)
            takingDamage.Play();
    }
}
