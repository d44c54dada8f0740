/*
 * Waits stopEmissionTime seconds after Start, then turns off emission on the particle systems of
 * this object and its active children, letting particles already emitted finish their lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Util
{
    public class ParticleEmissionStopper : MonoBehaviour
    {
        public float stopEmissionTime = 5f;
        
        private void Start()
        {
            StartCoroutine(StopParticleEmitters());
        }
        
        private IEnumerator StopParticleEmitters()
        {
            yield return new WaitForSeconds(this.stopEmissionTime);
            
            ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particle in particles)
            {
                var em = particle.emission;
                em.enabled = false;
            }
        }
    }
}
