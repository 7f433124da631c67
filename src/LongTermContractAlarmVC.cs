/*
 * Fills a one-off alarm panel for a long-term shipping contract, or for a ship whose lifetime has
 * run out, and applies the contract's experience reward when the panel closes. UpdateView must run
 * first: it stores the alarm type and index that OnClose reads later. It fills the progress bars,
 * colours and message from the global contract list. OnClose then releases the subview through the
 * game manager and destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LongTermContractAlarmVC : MonoBehaviour
{

	public enum Type
	{
		NOT_STARTED_WARNING,
		NOT_STARTED,
		NOT_ENOUGH_SHIPMENT_WARNING,
		NOT_ENOUGH_SHIPMENT,
		YEAR_END,
		YEAR_START,
		END,
		SHIP_LIFETIME_OVER
	}

	public Text textMessage, textItem, textFareYear, textPeriod, textWeight, textExperience;
	public Text[] textPortName;

	public Image imageItem;
	public Image imageCharacter, imageTimeProgress, imageShipmentProgress, imageWeightProgress, imageExperience, imageUpperFrameBg;
	public Image[] imageNationalFlag;
	public Sprite spriteGoodCharacter, spriteCaptain, spriteWarningBg;
	public GameObject objBg2, objBottomGroup;

	/// <summary>
	/// Kept so that OnClose can tell whether this alarm grants experience.
	/// </summary>
	LongTermContractAlarmVC.Type alarm_type;
	/// <summary>
	/// For SHIP_LIFETIME_OVER this holds a ship index, not a contract index.
	/// </summary>
	int user_long_contract_idx;
	
	public void UpdateView(LongTermContractAlarmVC.Type type, int idx)
	{
		alarm_type = type;
		user_long_contract_idx = idx;

		// Here idx indexes UserShip. The contract widgets are hidden and the method returns early,
		// so none of the contract lookups below run.
		if (type == LongTermContractAlarmVC.Type.SHIP_LIFETIME_OVER)
		{
			objBg2.SetActive(false);
			objBottomGroup.SetActive(false);
			textMessage.text = string.Format(g.sub_lang.getString("ship_lifetime_over"), g.gl.UserShip[idx].name);
			imageUpperFrameBg.sprite = spriteWarningBg;
			return;
		}

		textItem.text = g.sub_lang.getString(string.Format("item_{0}", g.gl.UserLongContract[idx].item));
		imageItem.sprite = g.gl.ContractItemSmall[g.gl.UserLongContract[idx].item];		
		textPortName[0].text = g.gl.PortInfo[g.gl.UserLongContract[idx].port_from].name;
		textPortName[1].text = g.gl.PortInfo[g.gl.UserLongContract[idx].port_to].name;
		imageNationalFlag[0].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[idx].port_from].country_idx);
		imageNationalFlag[1].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[idx].port_to].country_idx);
		textFareYear.text = Currency.currencyS(g.gl.UserLongContract[idx].fare_year);	
		textPeriod.text = string.Format("{0}/{1} y", g.gl.UserLongContract[idx].current_period, g.gl.UserLongContract[idx].period);	
		
		int startTime = g.gl.UserLongContract[idx].start_time;
		int contract_year = g.gl.UserLongContract[idx].current_period;
		// A start_time of 0 means the contract has no start time yet, so the contract time stands
		// in for it and the year is forced to 1. The NOT_ENOUGH_SHIPMENT and YEAR_* messages then
		// also show year 1.
		if (g.gl.UserLongContract[idx].start_time == 0)
		{
			startTime = g.gl.UserLongContract[idx].contract_time;
			contract_year = 1;
		}

		// Adds contract_year-1 years, so this is the start of the current contract year. For year 3 it is
		// start_time plus 2 years.
		int year_start_time = DateFunc.addYearToDate(startTime, contract_year-1);

		// Fraction of a 365-day year elapsed since the current year started, clamped to 0..1. For
		// example, 73 days gives 0.2, and 400 days gives 1.
		imageTimeProgress.fillAmount = Mathf.Clamp01(DateFunc.getDayInterval(year_start_time, g.gl.CurrentTime) / 365.0f);
		
		float sliderShipmentWeight = Mathf.Clamp01((float)g.gl.UserLongContract[idx].shipment_weight / (float)g.gl.UserLongContract[idx].weight_year);
		imageShipmentProgress.fillAmount = sliderShipmentWeight;
		
		float sliderWeight = Mathf.Clamp01((float)g.gl.UserLongContract[idx].complete_weight / (float)g.gl.UserLongContract[idx].weight_year);
		imageWeightProgress.fillAmount = sliderWeight;
		textWeight.text = string.Format("{0}t", Currency.currency(g.gl.UserLongContract[idx].complete_weight));

        Vector2 v = textWeight.rectTransform.anchoredPosition;
        // Places the weight label just past the filled part of the bar. With a bar 300 wide at 0.5
        // fill, x becomes 154.
        v.x = imageWeightProgress.GetComponent<RectTransform>().sizeDelta.x * sliderWeight + 4;
        textWeight.rectTransform.anchoredPosition = v;

        // The time bar is coloured red for both not-started types and blue for all others.
        if (type == LongTermContractAlarmVC.Type.NOT_STARTED_WARNING || type == LongTermContractAlarmVC.Type.NOT_STARTED)
			imageTimeProgress.color = new Color(1, 0.1921569f, 0.1921569f, 0.6f);
		else
		{
			imageTimeProgress.color = new Color(0.3294118f, 0.6823529f, 1, 0.6f);

			if (type == LongTermContractAlarmVC.Type.END || type == LongTermContractAlarmVC.Type.YEAR_END)
			{
				imageShipmentProgress.color = new Color(0.1960784f, 1, 0, 0.3f);
				imageWeightProgress.color = new Color(0.6666667f, 1, 0.6666667f);
			}
			else if (imageTimeProgress.fillAmount > imageWeightProgress.fillAmount)
			{
				imageShipmentProgress.color = new Color(1, 0.1960784f, 0, 0.3f);
				imageWeightProgress.color = new Color(1, 0.1960784f, 0);
			}
			else
			{
				imageShipmentProgress.color = new Color(0.1960784f, 0.8235294f, 0, 0.3f);
				imageWeightProgress.color = new Color(0.1960784f, 0.8235294f, 0);
			}
		}
		
		// The experience widgets are only shown for END. The same type makes OnClose add the
		// reward.
		if (type == LongTermContractAlarmVC.Type.END) 
			textExperience.text = g.gl.UserLongContract[idx].earn_experience.ToString();
		else
		{
			imageExperience.gameObject.SetActive(false);
			textExperience.gameObject.SetActive(false);
		}
		
		int cancelFee = 0;

		switch (type)
		{
			case LongTermContractAlarmVC.Type.NOT_STARTED_WARNING:
				textMessage.text = g.sub_lang.getString("long_term_contract_not_started_warning");
				imageUpperFrameBg.sprite = spriteWarningBg;
				break;

			case LongTermContractAlarmVC.Type.NOT_STARTED:
				// The fee is 30% of the yearly fare. For a fare_year of 100000, the fee is 30000.
				cancelFee = (int)(g.gl.UserLongContract[idx].fare_year * 0.3f);
				textMessage.text = string.Format("{0}\n{1} : {2}", g.sub_lang.getString("long_term_contract_not_started"), g.sub_lang.getString("contract_fail_fee"), Currency.currencyS(cancelFee));
				imageUpperFrameBg.sprite = spriteWarningBg;
				break;

			case LongTermContractAlarmVC.Type.NOT_ENOUGH_SHIPMENT_WARNING:
				textMessage.text = g.sub_lang.getString("long_term_contract_not_enough_shipment_warning");
				imageUpperFrameBg.sprite = spriteWarningBg;
				break;

			case LongTermContractAlarmVC.Type.NOT_ENOUGH_SHIPMENT:
				// The fee is twice the yearly fare, scaled by the undelivered share. With fare
				// 100000, weight_year 1000 and complete 750, that is 100000*2*250/1000 = 50000.
				cancelFee = (int)(g.gl.UserLongContract[idx].fare_year * 2f * (g.gl.UserLongContract[idx].weight_year - g.gl.UserLongContract[idx].complete_weight) / g.gl.UserLongContract[idx].weight_year);
				string str = string.Format(g.sub_lang.getString("long_term_contract_not_enough_shipment"), contract_year);
				textMessage.text = string.Format("{0}\n{1} : {2}", str, g.sub_lang.getString("contract_fail_fee"), Currency.currencyS(cancelFee));
				imageUpperFrameBg.sprite = spriteWarningBg;
				break;

			case LongTermContractAlarmVC.Type.END:
				textMessage.text = g.sub_lang.getString("long_term_contract_end");
				imageCharacter.sprite = spriteGoodCharacter;
				break;

			case LongTermContractAlarmVC.Type.YEAR_END:
				textMessage.text = string.Format(g.sub_lang.getString("long_term_contract_year_end"), contract_year);
				imageCharacter.sprite = spriteCaptain;
				// The x scale of -1 mirrors the captain sprite horizontally.
				imageCharacter.transform.localScale = new Vector3(-1, 1, 1);
				break;

			case LongTermContractAlarmVC.Type.YEAR_START:
				textMessage.text = string.Format(g.sub_lang.getString("long_term_contract_year_start"), contract_year);
				imageCharacter.sprite = spriteCaptain;
				imageCharacter.transform.localScale = new Vector3(-1, 1, 1);
				break;
		}
	}
		
	public void OnClose()
	{
		// The reward is added only here, on close, so it counts once for each panel that is
		// closed.
		if (alarm_type == LongTermContractAlarmVC.Type.END)
		{
			g.gl.User.experience += g.gl.UserLongContract[user_long_contract_idx].earn_experience;
			g.money_vc.UpdateExpAndTrust();
		}
		
		// Tells the game manager this subview is gone before the object is destroyed.
		g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), false);
		Destroy(gameObject);
	}
}
