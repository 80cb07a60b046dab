/*
 * Plays a vehicle's sounds through three AudioSources that Awake adds to its own GameObject: a
 * looping turbo, a looping jump thrust, and one shared source for one-shots. Until init runs,
 * every source plays at Unity's default volume. explode stops both loops before playing its
 * one-shot.
 */
using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// The vehicle's sounds: a looping turbo, the jump thrust while Space is held, and one-shots
    /// for splash, explosion and the carrier's runway.
    /// </summary>
    public class CarSound : MonoBehaviour
    {
        public AudioClip turboSnd;
        public AudioClip jumpSnd;
        public AudioClip splashSnd;
        public AudioClip explodeSnd;

        AudioSource srcTurbo, srcJump, srcFx;

        void Awake()
        {
            srcTurbo = newSource(turboSnd);
            srcJump = newSource(jumpSnd);
            srcFx = newSource(null);
        }

        AudioSource newSource(AudioClip clip)
        {
            AudioSource src = gameObject.AddComponent<AudioSource>();
            src.playOnAwake = false;
            src.clip = clip;
            // Only a source built with a clip loops. srcFx gets null, so it never loops and only
            // serves PlayOneShot calls, which can overlap each other.
            src.loop = clip != null;
            return src;
        }

        public void init()
        {
            // Without a Game instance, all three sources play at volume 1.
            float vol = Game.s ? Game.s.sfxVol : 1f;
            srcTurbo.volume = vol;
            srcJump.volume = vol;
            srcFx.volume = vol;
        }

        public void jump()
        {
            srcJump.Play();
        }

        public void stopJump()
        {
            srcJump.Stop();
        }

        public void startTurbo()
        {
            srcTurbo.Play();
        }

        public void stopTurbo()
        {
            srcTurbo.Stop();
        }

        public void splash()
        {
            srcFx.PlayOneShot(splashSnd);
        }

        public void explode()
        {
            srcTurbo.Stop();
            srcJump.Stop();
            srcFx.PlayOneShot(explodeSnd);
        }

        public void playRunwaySnd(AudioClip clip)
        {
            srcFx.PlayOneShot(clip);
        }
    }
}
