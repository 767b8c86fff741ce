// Stand-in for the Particle Playground particle system: keeps emission state and manipulators; particles live for their lifetime after emission stops unless cleared; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace ParticlePlayground
{
    [System.Serializable]
    public class ManipulatorObjectC
    {
        public float strength;
    }

    public class PlaygroundParticlesC : MonoBehaviour
    {
        [SerializeField] float lifetime = 1f;
        public bool clearParticlesOnEmissionStop;
        public List<ManipulatorObjectC> manipulators = new List<ManipulatorObjectC>();
        bool emitting, everEmitted, cleared;
        float stoppedAt;

        public void Emit(bool setEmission)
        {
            if (setEmission) { emitting = everEmitted = true; cleared = false; return; }
            if (emitting) { emitting = false; stoppedAt = Time.time; cleared = clearParticlesOnEmissionStop; }
        }

        public bool IsAlive() => emitting || (everEmitted && !cleared && Time.time - stoppedAt < lifetime);
    }
}
