/*
 * Plays a particle burst from a source rect toward a target rect, pulling each particle into the
 * target once it is nearer to the target than to the emitter. Show places the emitter on the
 * source, turns it toward the target and starts a per-frame coroutine that rewrites particle
 * positions. Hide stops emission, and the coroutine deactivates the object once no particles
 * remain. Init sizes three arrays to maxParticles: the particle buffer, plus the per-slot position
 * and remaining lifetime recorded when homing began.
 */
using UnityEngine;
using UnityEngine.UI;
using CaltaLia;
using System.Collections.Generic;
using System.Collections;

namespace Fenlano
{
    [ExecuteInEditMode]
    public class CurrencyParticles : UIItem
    {
        public ParticleSystem particleSystem;
        ParticleSystem.Particle[] particles;

        /// <summary>
        /// Per-slot start position and remaining lifetime captured when a particle starts homing. A
        /// stored lifetime of 0 marks the slot as not homing yet.
        /// </summary>
        Vector3[] particlesStoredValue1;
        float[] particlesStoredValue2;

        public RectTransform source;
        public RectTransform target;

        public float factor = 1;

        protected override void Init()
        {
            base.Init();

            particleSystem = GetComponent<ParticleSystem>();
            particles = new ParticleSystem.Particle[particleSystem.main.maxParticles];
            particlesStoredValue1 = new Vector3[particleSystem.main.maxParticles];
            particlesStoredValue2 = new float[particleSystem.main.maxParticles];
        }

        public override void Show(bool instant = false)
        {
            // Without both endpoints Show does nothing.
            if (target != null && source != null)
            {
                gameObject.SetActive(true);
                particleSystem.Play();

                // Restarts the coroutine so only one update loop runs at a time.
                if (updateParticlesCo != null)
                {
                    StopCoroutine(updateParticlesCo);
                    updateParticlesCo = null;
                }

                updateParticlesCo = StartCoroutine(UpdateParticles());
            }
        }

        public override void Hide(bool instant = false)
        {
            particleSystem.Stop();

            // A non-instant hide lets live particles finish, and the running coroutine deactivates
            // the object when the count reaches zero.
            if (instant)
            {
                particleSystem.Clear();

                gameObject.SetActive(false);
            }
        }

        Coroutine updateParticlesCo;
        IEnumerator UpdateParticles()
        {
            // stick to source
            rectTransform.position = source.position;

            // Turns the transform's forward axis toward the target.
            transform.LookAt(target.position);

            // Keeps running while the system still emits or any particle is alive.
            while (particleSystem.particleCount > 0 || particleSystem.isPlaying)
            {
                AffectParticles();
                yield return null;
            }

            gameObject.SetActive(false);
        }

        void AffectParticles()
        {
            // GetParticles copies the live particles into the buffer and returns their count.
            // SetParticles writes back only those first num entries.
            int num = particleSystem.GetParticles(particles);
            for (int i = 0; i < num; i++)
            {
                AffectParticle(i, ref particles[i]);
            }

            particleSystem.SetParticles(particles, num);
        }

        void AffectParticle(int i, ref ParticleSystem.Particle particle)
        {
            // Homing starts once the particle is nearer to the target than to the emitter.
            if ((rectTransform.position - particle.position).sqrMagnitude > (target.position - particle.position).sqrMagnitude)
            {
                // store initial values
                if (particlesStoredValue2[i] == 0)
                {
                    particlesStoredValue1[i] = particle.position;
                    particlesStoredValue2[i] = particle.remainingLifetime;
                }

                // Fraction of the stored lifetime already used. For example, 2 s stored with 1.5 s
                // left gives 0.25, so the particle sits a quarter of the way from its capture
                // point to the target.
                float lfe = (particlesStoredValue2[i] - particle.remainingLifetime) / particlesStoredValue2[i];

                // The last 5% snaps to the target, so the particle reaches it before its lifetime
                // ends.
                if (lfe >= 0.95f)
                    lfe = 1f;

                particle.position = Vector3.Lerp(particlesStoredValue1[i], target.position, lfe);
                // Zeroing velocity stops the simulation from moving the particle away from the
                // interpolated position.
                particle.velocity = Vector3.zero;
            }
            else
            {
                // Clearing the slot makes the next particle using this index capture its own start
                // values.
                particlesStoredValue1[i] = Vector3.zero;
                particlesStoredValue2[i] = 0;
            }
        }
    }
}
