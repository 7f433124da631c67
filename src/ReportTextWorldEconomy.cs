/*
 * Fills one region row: a localized name with its initial, an underline sized to the name, the
 * economy value as a percentage, and a trend icon placed just after the number.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReportTextWorldEconomy : MonoBehaviour {

	public Text textLocalName;
	public Image imageLine;
	public Text textEconomy;
	public Image imageChange;

	public Sprite[] spriteChange; // 0: 하락, 1: 유지, 2: 상승

	public void updateText (int _local_idx) {

		textLocalName.text = string.Format ("{0}({1})", g.sub_lang.getString (string.Format ("local_name_{0}", _local_idx)), g.gl.LocalInitialName[_local_idx]);
		// Underline width is clamped: a name wider than its box uses the box width, a name
		// narrower than 120 uses 120 (preferred width 90 gives 120), and anything else uses the
		// text width.
		if (textLocalName.preferredWidth > textLocalName.rectTransform.rect.width) {
			imageLine.rectTransform.sizeDelta = new Vector2 (textLocalName.rectTransform.rect.width, 2f);
		} else if (textLocalName.preferredWidth < 120f) {
			imageLine.rectTransform.sizeDelta = new Vector2 (120f, 2f);
		} else {
			imageLine.rectTransform.sizeDelta = new Vector2 (textLocalName.preferredWidth, 2f);
		}

		textEconomy.text = string.Format ("{0}", (int)(g.gl.RegionEconomy [_local_idx].value [0] * 100));
		// The icon sits 10 units to the right of the number's width.
		imageChange.rectTransform.anchoredPosition = new Vector2 (textEconomy.preferredWidth + 10, 0f);
		imageChange.sprite = spriteChange [g.gl.RegionEconomy [_local_idx].trend [0] + 1];
	}
}
