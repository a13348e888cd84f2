/*
 * A shared prompt dialog bound to the 提示框 view found at start. It opens in one of two ways: when
 * the 任意入侵成功 event arrives while the component is enabled, taking message, title and QQ flag from
 * the event, or when Show is called directly. The accept command only hides the view.
 */
using System.Linq;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Peppermint.DataBinding;
using Hope.Common.Code;
using UnityEngine;

public class 提示框视图 : BaseViewModel<提示框视图>
{
	UIView View;

	void OnEnable()
	{
		NetworkFactory.AddEventListener(EventCode.任意入侵成功, OnOpenAlertPanelEvent);
	}

	void OnDisable()
	{
		NetworkFactory.RemoveEventListener(EventCode.任意入侵成功, OnOpenAlertPanelEvent);
	}

	void OnOpenAlertPanelEvent(EventData response) {
		ParameterDictionary parameters = response.Parameters;
		GameUtils.TryReadDic(parameters, (byte)ParameterCode.MESSAGE, out string message);
		GameUtils.TryReadDic(parameters, (byte)ParameterCode.TitleType, out string title);
		GameUtils.TryReadDic(parameters, (byte)ParameterCode.ShowQQ, out bool showQQ);
		ShowQQ = showQQ;
		// Title is blanked, then set again after Message, the same order Show uses.
		Title = "";
		Message = message;
		Title = title;
		// Requires OnStart to have run and found the view.
		View.Show();
	}

	/// <summary>
	/// Shown until the first event or Show call supplies a message.
	/// </summary>
	string _message = "确认吗?";
	public string Message
	{
		get { return _message; }
		set { SetProperty(ref _message, value, nameof(Message)); }
	}

	string _title;
	public string Title
	{
		get { return _title; }
		set { SetProperty(ref _title, value, nameof(Title)); }
	}

	bool _showQQ;
	public bool ShowQQ {
		get { return _showQQ; }
		set { SetProperty(ref _showQQ, value, nameof(ShowQQ)); }
	}

	ICommand _acceptCommand;
	public ICommand AcceptCommand
	{
		get { return _acceptCommand; }
		set { SetProperty(ref _acceptCommand, value, nameof(AcceptCommand)); }
	}

	protected override void OnStart()
	{
		// Takes the first view in UIView.database with category 功能页面 and name 提示框; Accept, Show
		// and the event handler all use it.
		View = UIView.database.FirstOrDefault(p => p.Id.Category == "功能页面" && p.Id.Name == "提示框");
		if (View == null) Debug.LogErrorFormat("提示框视图页面丢失");

		AcceptCommand = new DelegateCommand(Accept);
	}

	public void Accept()
	{
		View.Hide();
		Debug.LogFormat("你点击了接受按钮");
	}

	/// <summary>
	/// Unlike the event path, this leaves ShowQQ as it was.
	/// </summary>
	public void Show(string title,string message) {
		Title = "";
		Message = message;
		Title = title;
		View.Show();
	}
}
