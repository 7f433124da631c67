using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's profile (Subview/Option/UserProfileVC), opened from the GameMain settings with the
/// clock stopped and its root registered as a subview. It holds the licences: the one held, the next one
/// and what it needs (LicenseValue, as GameTimer.CheckNewLicense reads it), and the trust reward when due.
/// </summary>
public class UserProfileVC : NetworkObject
{
	public Text textNickname;
	public Text textUserID;
	public Text textExp;
	public Text textTrust;
	public Text textLicense;
	public Text textNextLicense;
	public Button buttonTrustReward;

	enum REQUEST
	{
		LICENSE,
		TRUST_REWARD,
	};

	void Start()
	{
		textNickname.text = g.gl.User.nickname;
		textUserID.text = g.gl.UserID;
		textExp.text = g.gl.User.experience.ToString();
		textTrust.text = g.gl.User.trust + "%";
		buttonTrustReward.GetComponentInChildren<Text>().text = string.Format(g.sub_lang.getString("trust_reward"), g.gl.TrustRewardcredit);
		UpdateLicense();
	}

	void UpdateLicense()
	{
		int license = g.gl.User.license;
		textLicense.text = string.Format(g.sub_lang.getString("license"), license);

		// Licence 1 leads on by trust, the others by experience; none after licence 5.
		if (license < 5)
			textNextLicense.text = string.Format(g.sub_lang.getString(license == 1 ? "next_license_trust" : "next_license_exp"),
				license + 1, g.gl.LicenseValue[license]);
		else
			textNextLicense.text = string.Empty;

		buttonTrustReward.gameObject.SetActive(g.gl.User.trust_reward % 10 == 0 && g.gl.User.trust >= g.gl.LicenseValue[5]
			&& (g.gl.User.paid_account == 1 || g.gl.User.in_app_sum >= 3));
	}

	public void OnGetLicense()
	{
		int license = g.gl.User.license;
		if (license >= 5 || (license == 1 ? g.gl.User.trust : g.gl.User.experience) < g.gl.LicenseValue[license])
		{
			ShowMessageBox(1, 84);
			return;
		}

		RequestToServer("company/get_license.php", (int)REQUEST.LICENSE + "` " + g.gl.UserID + "` " + g.gl.Passwd);
	}

	public void OnTrustReward()
	{
		RequestToServer("company/get_license.php", (int)REQUEST.TRUST_REWARD + "` " + g.gl.UserID + "` " + g.gl.Passwd);
	}

	protected override void ResponseFromServer(string content)
	{
		string[] data = Regex.Split(content, "` ");

		if (data[data.Length - 1].Equals("get_license_ok"))
		{
			g.gl.User.license = int.Parse(data[0]);
			g.gl.User.trust_reward = int.Parse(data[1]);
			g.gl.User.credit = int.Parse(data[2]);

			g.game_timer.CheckNewLicense();
			g.game_main_vc.UpdateView();
			g.money_vc.UpdateValue();
			UpdateLicense();
		}
		else
		{
			ShowNetworkErrorMessage(content);
		}
	}

	public void OnClose()
	{
		g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
		Destroy(gameObject);
	}
}
