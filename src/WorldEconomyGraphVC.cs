using UnityEngine;

/// <summary>
/// The economy graph of the world (0) or of one region (1-7).
/// </summary>
public class WorldEconomyGraphVC : MonoBehaviour
{
	public void updateView(int local_idx)
	{
		throw new System.NotImplementedException();
	}
}
