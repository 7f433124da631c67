using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The report's company page: the company value and volume of the last twelve month ends (value_history and
/// volume_history [1..12], newest first), each drawn by a GraphManager.
/// </summary>
public class ReportFrameGraph : MonoBehaviour {

	public Text textValueText;
	public GraphManager graphValue;
	public Text textVolumeText;
	public GraphManager graphVolume;

	// Drawn once: a GraphManager adds new lines and labels each time it draws.
	void Start () {
		textValueText.text = g.sub_lang.getString ("company_value");
		textVolumeText.text = g.sub_lang.getString ("volume");

		drawHistory (graphValue, g.gl.User.value_history);
		drawHistory (graphVolume, g.gl.User.volume_history);
	}

	// [1] is the month that ended last; on the x axis it stands under the current month, the rightmost.
	void drawHistory (GraphManager graph, long[] history) {
		long[] values = new long[12];
		System.Array.Copy (history, 1, values, 0, 12);

		graph.setDefaultGraphValue (12, 5, values);
		graph.drawDefaultGraphFrame ();
		graph.drawGraph (values, Color.white);
	}
}
