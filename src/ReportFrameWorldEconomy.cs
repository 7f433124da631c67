/*
 * Refreshes the economy report each time the panel is enabled. Entry 0 of RegionEconomy fills the
 * world row with a percentage and a trend icon, and regions 1 to 7 are handed to the row
 * components. OnEconomyGraph opens a graph window for the chosen region.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ReportFrameWorldEconomy : MonoBehaviour {

	public Text textWorldEconomyText;

	public Text textWorldEconomy;
	public Image imageWorldEconomy;

	public ReportTextWorldEconomy[] textLocalEconomys;

	public Sprite[] spriteChange; // 0: 하락, 1: 유지, 2: 상승

	void OnEnable () {
		updateFrame ();
	}
	
	void updateFrame () {
		// 경제상황 갱신
		textWorldEconomyText.text = g.sub_lang.getString ("local_name_0");

		// The value is scaled by 100 and truncated, so 0.873 shows as "87".
		textWorldEconomy.text = string.Format ("{0}", (int)(g.gl.RegionEconomy [0].value [0] * 100));
		// A trend of -1, 0 or 1 maps to sprite 0, 1 or 2.
		imageWorldEconomy.sprite = spriteChange [g.gl.RegionEconomy [0].trend [0] + 1];

		// Row component i shows region i + 1.
		for (int i=0; i<7; i++) {
			textLocalEconomys [i].updateText (i + 1);
		}
	}

	public void OnEconomyGraph (int _local_idx)
	{
		var go = Instantiate (Resources.Load<GameObject> ("Subview/GameMain/WorldEconomyGraphVC"));
		var worldEconomy = go.GetComponent<WorldEconomyGraphVC> ();

		worldEconomy.updateView (_local_idx);
	}
}
