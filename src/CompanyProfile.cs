using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The company's profile (Subview/Option/CompanyProfile), opened from the GameMain settings with the
/// clock stopped and its root registered as a subview.
/// </summary>
public class CompanyProfile : MonoBehaviour
{
	public Text textCompanyName;
	public Text textMainPort;
	public Text textShips;
	public Text textValue;

	void Start()
	{
		textCompanyName.text = g.gl.User.company_name;
		textMainPort.text = g.gl.PortInfo[g.gl.User.main_port].name;
		textShips.text = string.Format("{0} {1}", g.gl.User.ship_num, g.sub_lang.getString("total_ships"));
		textValue.text = "$" + Currency.currency(g.gl.User.company_value);
	}

	public void OnClose()
	{
		g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
		Destroy(gameObject);
	}
}
