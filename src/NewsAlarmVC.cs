using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// News alarm line: each new news item (an index into g.gl.News) shows in textNews for three
/// seconds, one after another.
/// </summary>
public class NewsAlarmVC : MonoBehaviour
{
    public Text textNews;

    Queue<string> news_queue = new Queue<string>();
    WaitForSeconds show_duration = new WaitForSeconds(3f);

    void Awake()
    {
        // A later GameMain's copy of the bar is destroyed by MoneyVC.
        if (g.news_alarm_vc == null)
            g.news_alarm_vc = this;
        textNews.gameObject.SetActive(false);
    }

    public void NewNewsAlarm(int newsIdx)
    {
        // The text is made now: News is rebuilt at every login.
        news_queue.Enqueue(NewsVC.GetNewsText(newsIdx));
        if (news_queue.Count == 1)
            StartCoroutine("ShowNews");
    }

    IEnumerator ShowNews()
    {
        while (news_queue.Count > 0)
        {
            textNews.text = news_queue.Peek();
            textNews.gameObject.SetActive(true);
            yield return show_duration;
            news_queue.Dequeue();
        }
        textNews.gameObject.SetActive(false);
    }
}
