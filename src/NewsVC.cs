using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// News window (Subview/GameMain/NewsVC). A news text is news_{msg_index} with the News args as
/// {0}..{3}.
/// </summary>
public class NewsVC : MonoBehaviour
{
    public Text textTitle;
    public Text textNews;

    void Start()
    {
        g.news_vc = this;
        textTitle.text = g.sub_lang.getString("news");
        updateNews();
    }

    public static string GetNewsText(int news_idx)
    {
        Global.news news = g.gl.News[news_idx];
        return string.Format(g.sub_lang.getString(string.Format("news_{0}", news.msg_index)), news.arg[0], news.arg[1], news.arg[2], news.arg[3]);
    }

    // The news dated up to today, newest first, each with its date.
    public void updateNews()
    {
        string list = string.Empty;
        for (int i = g.gl.News.Count - 1; i >= 0; i--)
        {
            int date = g.gl.News[i].date;
            if (date <= g.gl.CurrentTime / 100)
                list += string.Format("{0}.{1:00}.{2:00} {3}\n", date / 10000, date / 100 % 100, date % 100, GetNewsText(i));
        }
        textNews.text = list;
    }

    public void OnClose()
    {
        g.news_vc = null;
        Destroy(gameObject);
    }
}
