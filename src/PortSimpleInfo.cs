using UnityEngine;

/// <summary>
/// The small info box of the selected port on the GameMain map.
/// </summary>
public class PortSimpleInfo : MonoBehaviour
{
	public static bool saved_active = false;

	public void UpdateView(int port_idx)
	{
		throw new System.NotImplementedException();
	}

	public void UpdatePosition()
	{
		throw new System.NotImplementedException();
	}
}
