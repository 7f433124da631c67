using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Second "are you sure" box (SubView/Misc/DoubleConfirmMessageVC) before a step that cannot be
/// undone. Each button calls its listener, then destroys the box.
/// </summary>
public class DoubleConfirmMessageVC : MonoBehaviour
{
    public enum TYPE
    {
        COPY_SOCIAL_ACCOUNT,    // the linked social account replaces the one on this device
        LOGOUT,                 // withdraw from the channel
    }

    public Text textMessage;
    public Text textButtonOk;
    public Text textButtonCancel;

    UnityEvent confirm_event = new UnityEvent();
    UnityEvent cancel_event = new UnityEvent();

    public void UpdateView(int type)
    {
        textMessage.text = g.sub_lang.getString(string.Format("double_confirm_{0}", type));
        textButtonOk.text = g.sub_lang.getString("ok");
        textButtonCancel.text = g.sub_lang.getString("cancel");
    }

    public void AddCofirmListener(UnityAction call)
    {
        confirm_event.AddListener(call);
    }

    public void AddCancelListener(UnityAction call)
    {
        cancel_event.AddListener(call);
    }

    public void OnConfirm()
    {
        confirm_event.Invoke();
        Destroy(gameObject);
    }

    public void OnCancel()
    {
        cancel_event.Invoke();
        Destroy(gameObject);
    }
}
