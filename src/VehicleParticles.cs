/*
 * Turns emission on or off for every listed legacy particle emitter at once. Particles already
 * emitted finish their lifetime after Stop.
 */
using UnityEngine;

public class VehicleParticles : MonoBehaviour
{

    public ParticleEmitter[] particles;

    public VehicleParticles()
    {
    }

    public void Play()
    {
        for (int i = 0; i < particles.Length; ++i)
        {
            particles[i].emit = true;
        }
    }

    public void Stop()
    {
        for (int i = 0; i < particles.Length; ++i)
        {
            particles[i].emit = false;
        }
    }
}
