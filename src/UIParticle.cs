using UnityEngine;

/// <summary>
/// Particle effects over the UI.
/// </summary>
public class UIParticle : MonoBehaviour
{
	void Awake()
	{
		g.ui_particle = this;
	}
}
