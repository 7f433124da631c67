using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The selected ship's figures (Subview/Port/ShipStatisticsVC, opened by ShipDetail1VC): its
/// freight and profit this month ([0]) and in each of the twelve months before.
/// </summary>
public class ShipStatisticsVC : MonoBehaviour
{
	public Text textName;
	public Text textTotalVolume;
	public Text textTotalDistance;
	public Text[] textProfit;
	public Text[] textShipments;

	void Start()
	{
		int ship_idx = g.gl.SelectedShipIdx;

		textName.text = g.gl.UserShip[ship_idx].name;
		textTotalVolume.text = Currency.currency(g.gl.UserShip[ship_idx].total_volume) + " t";
		textTotalDistance.text = Currency.currency(g.gl.UserShip[ship_idx].total_distance) + " nm";

		for (int i = 0; i < 13; i++)
		{
			textProfit[i].text = Currency.currencyLS(g.gl.UserShip[ship_idx].profit[i]);
			textShipments[i].text = Currency.currency(g.gl.UserShip[ship_idx].shipments[i]) + " t";
		}
	}

	public void OnClose()
	{
		Destroy(gameObject);
	}
}
