/*
 * A unique scrap that spins about world up and moves env_Anchor forward, both in proportion to
 * speed, which SteamEngine sets.
 */
using UnityEngine;

public class Propeller : UniqueScrap
{
	public float _speed;
	public float speedFactor;
	public float envSpeedFactor;
	public Transform env_Anchor;
	public float particleThreshold;
	public ParticleSystem particles;

	public float speed
	{
		get
		{
			return _speed;
		}
		set
		{
			// Particles start or stop only when speed crosses particleThreshold, so setting a
			// value on the same side again does nothing.
			if (_speed < particleThreshold && value > particleThreshold)
				particles.Play();
			else if (_speed > particleThreshold && value < particleThreshold)
				particles.Stop();
			_speed = value;
		}
	}

	public void Update()
	{
		transform.Rotate(Vector3.up, speed * speedFactor * Time.deltaTime, Space.World);
		env_Anchor.Translate(Vector3.forward * envSpeedFactor * speed * Time.deltaTime);
	}
}
