using UnityEngine.UI;

/// <summary>
/// One row of the notice list: g.gl.Notice[main_idx], which AlarmVC sorted newest first.
/// </summary>
public class NoticeListUnit : ScrollViewUnit
{
	public Text textTitle;
	public Text textMessage;
	public Text textDate;

	public override void UpdateUnit(int _main_idx)
	{
		main_idx = _main_idx;
		Global.notice notice = g.gl.Notice[main_idx];

		textTitle.text = notice.title;
		textMessage.text = notice.msg;
		// The date is the server's yyyyMMddHHmmss, shown as "2020.01.31".
		textDate.text = string.Format("{0}.{1:00}.{2:00}", notice.date / 10000000000, notice.date / 100000000 % 100, notice.date / 1000000 % 100);
	}
}
