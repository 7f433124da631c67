using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// News window (Subview/GameMain/NewsVC). A news text is news_{msg_index} with the News args as
/// {0}..{3}; a port (news 1, 13, 14) is named, a new model (news 6) is its dwt and ship type.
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
        object[] args = { news.arg[0], news.arg[1], news.arg[2], news.arg[3] };
        if (news.msg_index == 1 || news.msg_index == (int)MESSAGE_INDEX.NEW_NEWS_PORT.HAPPEN_STRIKE || news.msg_index == (int)MESSAGE_INDEX.NEW_NEWS_PORT.END_STRIKE)
            args[0] = g.gl.PortInfo[news.arg[0]].name;
        else if (news.msg_index == (int)MyConstants.NEWS.NEW_RELEASE)
            args = new object[] { Currency.currency(g.gl.ShipInfo[news.arg[0]].dwt), g.sub_lang.getString("ship_type_" + g.gl.ShipInfo[news.arg[0]].type) };
        return string.Format(g.sub_lang.getString(string.Format("news_{0}", news.msg_index)), args);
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
