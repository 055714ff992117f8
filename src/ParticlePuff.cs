/*
 * Same as ParticleHit: multiplies start size and lifetime of each listed system. Repeated calls
 * compound, so 2 then 0.5 returns to the original values.
 */
using UnityEngine;


public class ParticlePuff : MonoBehaviour {
    public ParticleSystem[] particleSystems;

   

    public void SetScale(float value)
    {
        for(int i =0; i < particleSystems.Length; i++)
        {
            ParticleSystem.MainModule main = particleSystems[i].main;
            main.startSizeMultiplier *= value;
            main.startLifetimeMultiplier *= value;
        }
    }
}
