using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// Pooled effect that puts itself away after particleTime seconds, or once stopped and its
/// particles have died out.
/// </summary>
public class VFX : MonoBehaviour
{
	public VFXId vfxId;
	public ParticleSystem particles;
	public ParticlePlayground.PlaygroundParticlesC particlesPP;
	public int instances = 5; // Amount of instances in the pool

	// Stored timer
	public bool storedWithTimer = true;
	public float particleTime = 2;
	private float _timer;

	// Stored when particles are OFF
	private bool _waitForParticleEndToStore;

	// Reset playground values on enable (this avoids the values to be changed when new VFx are created in the pools)
	[System.NonSerialized] public List<float> particlePPManipulatorStrenght = new List<float>();



	/// <summary>
	/// The Unity ParticleSystem is checked before Particle Playground; with neither assigned, the
	/// effect counts as dead.
	/// </summary>
	public bool isAlive()
	{
		if (particles != null) {			
			return particles.IsAlive();
		}
        if (particlesPP != null) {
            return particlesPP.IsAlive();
        }

		return false;
    }

	public void Stop()
	{
		if (particles != null) {
			particles.Stop(true);
		}
		else if (particlesPP != null) {
			particlesPP.Emit(false);
        }
	}

	private void OnEnable()
	{
		// Pooled objects are re-enabled on reuse, so the countdown and the stop-wait flag must be
		// reset here.
		_timer = particleTime;
		_waitForParticleEndToStore = false;
		if (particlesPP != null) {
			particlesPP.clearParticlesOnEmissionStop = true;
			particlesPP.Emit(true);
		}
	}

	void Update()
	{
		if (!storedWithTimer && !_waitForParticleEndToStore) {
			return;
		}
		// Waiting for isAlive to turn false after StopParticles lets live particles finish before
		// the object is stored.
		if (_waitForParticleEndToStore && !isAlive()) {
			// instances of 0 means there is no pool, so the object is only deactivated.
			if (instances > 0) {
				VFXPoolManager.Instance.store(this.gameObject);
            } else {
				this.gameObject.SetActive(false);
            }
			if (_waitForParticleEndToStore) {
				_waitForParticleEndToStore = false;
			}
		} else {
			_timer -= Time.deltaTime;
			if (_timer <= 0) {
				VFXManager.Instance.StopVFX(this);
			}
		}
	}

	public void InitializePPParticles() {
        // Save initial manipulator values for reset
        if (particlePPManipulatorStrenght.Count <= 0 && particlesPP.manipulators.Count > 0) {
			foreach (ParticlePlayground.ManipulatorObjectC manipulator in particlesPP.manipulators) {
				particlePPManipulatorStrenght.Add(manipulator.strength);
			}
        }
    }

	public void StopParticles() {
		Stop();
		_waitForParticleEndToStore = true;
    }
}
