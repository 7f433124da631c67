using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The business report window: its tabs show the company's income and expenses, its value and volume graphs,
/// and the world economy. Each frame fills itself when shown.
/// </summary>
public class ReportVC : MonoBehaviour
{
	public Text textTitle;
	public Text[] textTabs;
	public ReportFrameIncomeExp frameIncomeExp;
	public ReportFrameGraph frameGraph;
	public ReportFrameWorldEconomy frameWorldEconomy;

	void Start()
	{
		g.gl.PlayEffect(SFX.OPEN_WINDOW);
		textTitle.text = g.sub_lang.getString("report");
		textTabs[0].text = g.sub_lang.getString("income_expense");
		textTabs[1].text = g.sub_lang.getString("value_volume");
		textTabs[2].text = g.sub_lang.getString("world_economy");
		showFrame(0);
	}

	public void OnTab(int idx)
	{
		g.gl.PlayEffect(SFX.TAB);
		showFrame(idx);
	}

	void showFrame(int idx)
	{
		frameIncomeExp.gameObject.SetActive(idx == 0);
		frameGraph.gameObject.SetActive(idx == 1);
		frameWorldEconomy.gameObject.SetActive(idx == 2);
	}

	public void OnClose()
	{
		Destroy(gameObject);
	}
}
