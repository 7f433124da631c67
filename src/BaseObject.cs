/*
 * Lets subclasses show one message box and one toast at a time. The prefabs are loaded from
 * Resources on first use and cached in static fields that every instance shares. ShowMessageBox
 * uses the confirm prefab for group 3 and the alarm prefab for any other group, then attaches the
 * needed callbacks. Each callback is a virtual handler that closes the box, so a subclass can
 * override it, call base and then react to the message index.
 */
using UnityEngine;
using UnityEngine.Events;

public class BaseObject : MonoBehaviour
{
	private static GameObject prefab_confirm_message;
	private static GameObject prefab_alarm_message = null;
	private static GameObject prefab_toast;
	
	private MessageVC message_vc;
	private ToastVC toast_vc;
	
	// 메시지 창 보이기 (group 3: 확인/취소 창)
	protected void ShowMessageBox(int group, int index, string message_add = null, bool changeView = false)
	{
		// Only one box per object: a call made while message_vc is still set is ignored until
		// CloseMessageVC clears it.
		if (message_vc != null) return;
		
		GameObject message_object;
		
		if (group == 3) {
			if (prefab_confirm_message == null) {
				prefab_confirm_message = Resources.Load<GameObject>("Subview/Misc/ConfirmMessageVC");
			}
			message_object = Instantiate<GameObject>(prefab_confirm_message);
		}
		else {
			if (prefab_alarm_message == null) {
				prefab_alarm_message = Resources.Load<GameObject>("Subview/Misc/AlarmMessageVC");
			}
			message_object = Instantiate<GameObject>(prefab_alarm_message);
		}
		
		message_vc = message_object.GetComponent<MessageVC>();
		message_vc.Show(group, index, message_add);
		
		// Group 3 always gets the OK callback, but only indices 12, 13 and 20 also get a cancel
		// callback.
		if (group == 3) {
			message_vc.SetOkFunction(new UnityAction<int>(CloseMessage_Ok));
			if (index == 12 || index == 13 || index == 20) {
				message_vc.SetCancelFunction(new UnityAction<int>(CloseMessage_Cancel));
			}
		}
		
		// The close callback is attached only on request, so ChangeViewByMessageClose runs only
		// for boxes opened with changeView true.
		if (changeView) {
			message_vc.SetCloseFunction(new UnityAction<int>(ChangeViewByMessageClose));
		}
	}
	
	protected virtual void CloseMessage_Ok(int message_index)
	{
		CloseMessageVC();
	}
	
	protected virtual void CloseMessage_Cancel(int message_index)
	{
		CloseMessageVC();
	}
	
	protected virtual void ChangeViewByMessageClose(int message_index)
	{
		CloseMessageVC();
	}
	
	private void CloseMessageVC()
	{
		if (message_vc != null) {
			message_vc.Close();
			// Clearing the reference is what lets the next ShowMessageBox open a new box.
			message_vc = null;
		}
	}
	
	// 토스트 메시지 보이기
	protected void ShowToastBox(int index)
	{
		// Returns early for as long as toast_vc holds a reference.
		if (toast_vc != null) return;
		
		if (prefab_toast == null) {
			prefab_toast = Resources.Load<GameObject>("Subview/Misc/ToastVC");
		}
		
		GameObject toast_object = Instantiate<GameObject>(prefab_toast);
		toast_vc = toast_object.GetComponent<ToastVC>();
		toast_vc.Show(index);
	}
}
