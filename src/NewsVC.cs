using System;
using UnityEngine;

/// <summary>
/// News window (Subview/GameMain/NewsVC). A news text is news_{msg_index} with the News args as
/// {0}..{3}.
/// </summary>
public class NewsVC : MonoBehaviour
{
    void Start()
    {
        g.news_vc = this;
    }

    public static string GetNewsText(int news_idx)
    {
        Global.news news = g.gl.News[news_idx];
        return string.Format(g.sub_lang.getString(string.Format("news_{0}", news.msg_index)), news.arg[0], news.arg[1], news.arg[2], news.arg[3]);
    }

    public void updateNews()
    {
        throw new NotImplementedException();
    }

    public void OnClose()
    {
        g.news_vc = null;
        Destroy(gameObject);
    }
}
