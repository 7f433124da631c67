using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Message box on Subview/Misc/AlarmMessageVC (OK only) and Subview/Misc/ConfirmMessageVC (OK and
/// Cancel). Texts come from Language/message_language, one row per (group, index). The box destroys
/// itself on every close: BaseObject forgets it only once it is destroyed.
/// </summary>
public class MessageVC : MonoBehaviour
{
    public Text textMessage;
    public Text textButtonOk;
    public Text textButtonCancel;

    // "group_index" -> text in the chosen language
    static Dictionary<string, string> messages;

    int message_index;
    UnityAction<int> ok_function;
    UnityAction<int> cancel_function;
    UnityAction<int> close_function;

    /// <summary>
    /// Tab-separated rows: group, index, then one text column per language (0..6). {0} takes the
    /// message_add of Show.
    /// </summary>
    public static void InitMessageLanguage(int lang)
    {
        messages = new Dictionary<string, string>();

        TextAsset message_data = Resources.Load<TextAsset>("Language/message_language");
        string[] message_line = Regex.Split(message_data.text, "\n");
        for (int i = 0; i < message_line.Length - 1; i++)
        {
            string[] column = Regex.Split(message_line[i], "\t");
            messages[column[0] + "_" + column[1]] = column[2 + lang];
        }
    }

    public void Show(int group, int index, string message_add)
    {
        message_index = index;
        textMessage.text = string.Format(messages[group + "_" + index], message_add);

        textButtonOk.text = g.sub_lang.getString("ok");
        // AlarmMessageVC has no Cancel button.
        if (textButtonCancel != null)
            textButtonCancel.text = g.sub_lang.getString("cancel");
    }

    public void SetOkFunction(UnityAction<int> function)
    {
        ok_function = function;
    }

    public void SetCancelFunction(UnityAction<int> function)
    {
        cancel_function = function;
    }

    public void SetCloseFunction(UnityAction<int> function)
    {
        close_function = function;
    }

    public void OnOk()
    {
        if (ok_function != null)
            ok_function(message_index);
        if (close_function != null)
            close_function(message_index);
        Close();
    }

    public void OnCancel()
    {
        if (cancel_function != null)
            cancel_function(message_index);
        if (close_function != null)
            close_function(message_index);
        Close();
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
