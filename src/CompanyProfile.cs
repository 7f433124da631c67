using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The company's profile (Subview/Option/CompanyProfile), opened from the GameMain settings with the
/// clock stopped and its root registered as a subview. In the CompanyProfile scene (after login_ok_ch)
/// it names the new company: textCompanyName is then the entry field's text, sent by OnConfirm.
/// </summary>
public class CompanyProfile : NetworkObject
{
	public Text textCompanyName;
	public Text textMainPort;
	public Text textShips;
	public Text textValue;

	void Start()
	{
		if (SceneManager.GetActiveScene().name.Equals("CompanyProfile"))
			return;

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

	public void OnConfirm()
	{
		string company_name = textCompanyName.text.Trim();
		if (company_name.Length == 0)
		{
			ShowMessageBox(1, 3);
			return;
		}

		string body = string.Format("{0}` {1}` {2}", company_name, g.gl.UserID, g.gl.Passwd);
		RequestToServer("login/register_company_name.php", body);
	}

	protected override void ResponseFromServer(string content)
	{
		if (content.Equals("register_company_name_ok"))
		{
			g.game_mgr.RequestLogin();
		}
		else
		{
			ShowNetworkErrorMessage(content);
		}
	}
}
