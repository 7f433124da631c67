using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Short notice (Subview/Misc/ToastVC): shows the text toast_{index} and destroys itself after two
/// seconds.
/// </summary>
public class ToastVC : MonoBehaviour
{
    public Text textMessage;

    public void Show(int index)
    {
        textMessage.text = g.sub_lang.getString(string.Format("toast_{0}", index));
        StartCoroutine(CloseLater());
    }

    IEnumerator CloseLater()
    {
        yield return new WaitForSeconds(2f);
        Destroy(gameObject);
    }
}
