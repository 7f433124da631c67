using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The economy graph of the world (0) or of one region (1-7): its 40 index values, newest first,
/// drawn by GraphManager.
/// </summary>
public class WorldEconomyGraphVC : MonoBehaviour
{
	public Text textTitle;
	public GraphManager graphManager;

	public void updateView(int local_idx)
	{
		textTitle.text = g.sub_lang.getString(string.Format("local_name_{0}", local_idx));

		// The y axis runs in steps of 0.1, from below the lowest value to above the highest.
		float[] values = g.gl.RegionEconomy[local_idx].value;
		float min = Mathf.Floor(Mathf.Min(values) * 10) / 10;
		int steps = Mathf.Max(1, Mathf.CeilToInt((Mathf.Max(values) - min) * 10));

		graphManager.setDefaultGraphMinMaxValue(values.Length, steps, min, min + steps * 0.1f);
		graphManager.drawDefaultGraphFrame();
		graphManager.drawGraph(values, Color.white);
	}

	public void OnClose()
	{
		Destroy(gameObject);
	}
}
