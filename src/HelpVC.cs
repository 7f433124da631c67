/*
 * Fills a help panel with localized text chosen by g.gl.HelpIdx and sizes its layout to fit the
 * text. Index 1 also shows a graph image, with a second message stacked below it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HelpVC : MonoBehaviour {

    public Text textTitle;
    public Text textMessage;
    public Text textMessage1;
    public Image imageGraph;

    public RectTransform rectLayer;

	// Use this for initialization
	void Start () {
        updateView();
	}

    private void updateView()
    {
        textTitle.text = g.sub_lang.getString("help_title");

        // Index 1 formats its message with 100, then stacks the message, the image and the second
        // message downward, each offset by the preferred height of what sits above it.
        if (g.gl.HelpIdx == 1)
        {
            textMessage.text = string.Format(g.sub_lang.getString(string.Format("help_msg_{0}", g.gl.HelpIdx)), 100);
            textMessage.GetComponent<RectTransform>().sizeDelta = new Vector2( rectLayer.rect.width, textMessage.preferredHeight     + 50);
            imageGraph.gameObject.SetActive(true);
            imageGraph.rectTransform.localPosition = new Vector2(0, -textMessage.preferredHeight - 10);
            textMessage1.rectTransform.localPosition = new Vector2(0, -textMessage.preferredHeight - imageGraph.rectTransform.rect.height - 30);
            textMessage1.text = g.sub_lang.getString(string.Format("help_msg_{0}_1", g.gl.HelpIdx));
            textMessage1.GetComponent<RectTransform>().sizeDelta = new Vector2(rectLayer.rect.width, textMessage1.preferredHeight + 50);
            // The layer grows to the two text heights plus the image height plus 200 px of
            // padding.
            rectLayer.sizeDelta = new Vector2(rectLayer.rect.width, textMessage.preferredHeight + 200 + imageGraph.rectTransform.rect.height  + textMessage1.preferredHeight);
        }
        else
        {
            textMessage.text = g.sub_lang.getString(string.Format("help_msg_{0}", g.gl.HelpIdx));
            textMessage.GetComponent<RectTransform>().sizeDelta = new Vector2(rectLayer.rect.width, textMessage.preferredHeight + 50);
            textMessage1.text = string.Empty;
           
            imageGraph.gameObject.SetActive(false);
            // Other indexes hide the image and clear the second message, so only the first
            // message's height plus 200 px is used.
            rectLayer.sizeDelta = new Vector2(rectLayer.rect.width, textMessage.preferredHeight + 200);

           
        }
    }

    public void OnClose()
    {
        // Destroys the whole panel object, not only this component.
        Destroy(gameObject);
    }

}
