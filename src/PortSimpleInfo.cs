using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The small info box of the selected port on the GameMain map.
/// </summary>
public class PortSimpleInfo : MonoBehaviour
{
	public static bool saved_active = false;

	public Text textPortName;
	public Text textCountry;

	private int port_idx;

	// Back in GameMain, the box is shown again if it was open when the player left.
	void Start()
	{
		if (saved_active && g.gl.SelectedPortIdx >= 0)
			UpdateView(g.gl.SelectedPortIdx);
		else
			gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		saved_active = gameObject.activeSelf;
	}

	public void UpdateView(int port_idx)
	{
		this.port_idx = port_idx;
		textPortName.text = g.gl.PortInfo[port_idx].name;
		textCountry.text = g.gl.CountryName[g.gl.PortInfo[port_idx].country_idx];
	}

	public void UpdatePosition()
	{
		transform.position = g.gl.PortInfo[port_idx].position;
	}
}
