/*
 * Keeps a single top bar alive across scenes: a second copy destroys itself in Awake. The bar that
 * survives refreshes its money texts on every scene load and destroys itself when Title loads.
 * Other code calls the Update methods to refresh one part of the bar at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Top bar: cash, company value, credit, game date and time of day, experience and trust.
/// </summary>
public class MoneyVC : MonoBehaviour
{
    public Text textCash;
    public Text textValue;
    public Text textCredit;
    public Text textDate;
    public Text textClock;
    public Text textExp;
    public Text textTrust;

    // The bar (with GameTimer and NewsAlarmVC) comes with the first GameMain and stays until Title.
    void Awake()
    {
        if (g.money_vc != null)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        g.money_vc = this;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDestroy()
    {
        // Unsubscribes so that sceneLoaded stops calling the destroyed bar; a duplicate that never
        // subscribed is not affected.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name.Equals("Title"))
            Destroy(gameObject);
        else
            UpdateValue();
    }

    void Start()
    {
        UpdateValue();
        UpdateDate();
        UpdateColock();
        UpdateExpAndTrust();
    }

    public void UpdateValue()
    {
        textCash.text = "$" + Currency.currency(g.gl.User.company_cash);
        textValue.text = "$" + Currency.currency(g.gl.User.company_value);
        textCredit.text = Currency.currency(g.gl.User.credit);
    }

    // CurrentTime is YYYYMMDDtt
    public void UpdateDate()
    {
        // Example: 2020013150 gives year 2020, month 01, day 31 and tick 50.
        int year = g.gl.CurrentTime / 1000000;
        int month = (g.gl.CurrentTime % 1000000) / 10000;
        int day = (g.gl.CurrentTime % 10000) / 100;
        textDate.text = string.Format("{0}.{1:00}.{2:00}", year, month, day);
    }

    // 100 ticks a day
    public void UpdateColock()
    {
        int tick = g.gl.CurrentTime % 100;
        // Tick 50 gives 12:00; tick 33 gives 792/100 = 7 hours and 47520/100 % 60 = 55 minutes, so
        // 07:55.
        textClock.text = string.Format("{0:00}:{1:00}", tick * 24 / 100, tick * 1440 / 100 % 60);
    }

    public void UpdateViewAtEveryDay()
    {
        UpdateValue();
        UpdateExpAndTrust();
    }

    public void UpdateExpAndTrust()
    {
        textExp.text = g.gl.User.experience.ToString();
        textTrust.text = string.Format("{0}%", g.gl.User.trust);
    }
}
