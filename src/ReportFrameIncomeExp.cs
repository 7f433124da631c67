using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The report's income and expense page: each line of the company's detail (g.gl.User) for this month,
/// last month and the month before, as far as it is kept (the last four lines keep two months).
/// </summary>
public class ReportFrameIncomeExp : MonoBehaviour {

	public Text[] textMonths;		// 0: this month, 1: last month, 2: the month before
	public Text[] textItems;
	public Text[] textThisMonth;
	public Text[] textLastMonth;
	public Text[] textMonthBefore;

	static readonly string[] items = { "freight_income", "subsidiary_income", "port_income", "operation_exp", "docking_exp",
		"sailing_exp", "fuel_exp", "maintenance_exp", "depreciation_exp", "asset_sales_loss", "contract_penalty_exp",
		"sellship_income", "sellasset_income", "buyship_exp", "buyasset_exp" };

	void OnEnable () {
		updateFrame ();
	}

	void updateFrame () {
		textMonths [0].text = g.sub_lang.getString ("this_month");
		textMonths [1].text = g.sub_lang.getString ("last_month");
		textMonths [2].text = g.sub_lang.getString ("month_before");

		Global.user user = g.gl.User;
		long[][] lines = { user.freight_income, user.subsidiary_income, user.port_income, user.operation_exp, user.docking_exp,
			user.sailing_exp, user.fuel_exp, user.maintenance_exp, user.depreciation_exp, user.asset_sales_loss, user.contract_penalty_exp,
			user.sellship_income, user.sellasset_income, user.buyship_exp, user.buyasset_exp };

		for (int i = 0; i < lines.Length; i++) {
			textItems [i].text = g.sub_lang.getString (items [i]);
			textThisMonth [i].text = Currency.currencyLS (lines [i] [0]);
			textLastMonth [i].text = Currency.currencyLS (lines [i] [1]);
			textMonthBefore [i].text = lines [i].Length > 2 ? Currency.currencyLS (lines [i] [2]) : string.Empty;
		}
	}
}
