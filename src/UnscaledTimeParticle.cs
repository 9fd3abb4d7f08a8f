/*
 * Advances a particle system by unscaled frame time each frame while play is true, so it keeps
 * animating when Time.timeScale is zero.
 */
using UnityEngine;

public class UnscaledTimeParticle : MonoBehaviour {

	private ParticleSystem particles;

	public bool play = true;

	private void Awake() {
		particles = gameObject.GetComponent<ParticleSystem>();
	}

	void Update () {
		if (play) {
			// Simulates this system and its children by the unscaled delta without restarting,
			// continuing from the current state.
			particles.Simulate(Time.unscaledDeltaTime, true, false);
		}
	}
}
