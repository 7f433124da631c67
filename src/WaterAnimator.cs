/*
 * Scrolls the water sideways: Update adds wave_speed per second to its local x, wrapped by % 1;
 * wave_speed stays 0 until SetWaveSpeed, and Pause zeroes it.
 */
using UnityEngine;

/// <summary>
/// The GameMain sea, moving with the game speed.
/// </summary>
public class WaterAnimator : MonoBehaviour
{
	public Transform trWater;
	public float waveSpeed = 0.05f;

	private float wave_speed = 0f;

	void Awake()
	{
		g.water_animator = this;
	}

	void OnDestroy()
	{
		g.water_animator = null;
	}

	void Update()
	{
		Vector3 pos = trWater.localPosition;
		pos.x = (pos.x + wave_speed * Time.deltaTime) % 1f;
		trWater.localPosition = pos;
	}

	public void SetWaveSpeed(int speed)
	{
		wave_speed = waveSpeed * speed;
	}

	public void Pause()
	{
		wave_speed = 0f;
	}
}
