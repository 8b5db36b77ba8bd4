/*
 * After each frame's updates, removes rain particles whose energy exceeds energyLimit and spawns a
 * splash prefab at each removed particle's position. The splashes are grouped under a shared _RAIN
 * container, and the surviving particles are written back to the emitter.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ELDEREL
{
    /// <summary>
    /// Rain effect.
    /// </summary>
    public class RainManager : MonoBehaviour
    {

        public Transform splashPrefab;

        /// <summary>
        /// Energy threshold above which a particle is removed and replaced by a splash.
        /// </summary>
        private float energyLimit = 100.0f;

        private void LateUpdate()
        {
            List<Particle> particles = GetComponent<ParticleEmitter>().particles.ToList();
            int[] actives = new int[particles.Count];
            int c = 0;

            for (int i = 0; i < GetComponent<ParticleEmitter>().particleCount; i++)
            {
                Particle particle = particles[i];
                if (particle.energy > energyLimit)
                {
                    particle.color = Color.yellow;
                    particles[i] = particle;
                    if (splashPrefab)
                    {
                        GameObject container = BasicFunctions.CreateContainerIfNotExists("_RAIN");
                        Transform instance = Instantiate(splashPrefab, particles[i].position, Quaternion.identity) as Transform;
                        if (instance)
                        {
                            instance.parent = container.transform;
                        }
                    }
                }
                else
                {
                    // actives collects surviving indices in order. For five particles where 1 and
                    // 3 exceed the limit, it holds 0, 2 and 4, and c ends at 3.
                    actives[c++] = i;
                }
            }

            Particle[] newParticles = new Particle[c];
            for (int i = 0; i < c; i++)
            {
                newParticles[i] = particles[actives[i]];
            }
            GetComponent<ParticleEmitter>().particles = newParticles;
        }

    }
}
