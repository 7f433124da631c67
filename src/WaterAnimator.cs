using UnityEngine;

/// <summary>
/// The GameMain sea, moving with the game speed.
/// </summary>
public class WaterAnimator : MonoBehaviour
{
	void Awake()
	{
		g.water_animator = this;
	}

	void OnDestroy()
	{
		g.water_animator = null;
	}

	public void SetWaveSpeed(int speed)
	{
		throw new System.NotImplementedException();
	}

	public void Pause()
	{
		throw new System.NotImplementedException();
	}
}
