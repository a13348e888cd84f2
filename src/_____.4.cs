/*
 * Runs one confirm dialog that serves both server requests and local callers. OnStart looks up the
 * Doozy UIView and creates the accept and refuse commands. OpenConfirm then fills in the title and
 * message, stores an optional local action and shows the view. A server OpenConfirmPanel event
 * opens the dialog with no action. The button handlers treat a missing action as a sign that the
 * answer goes back to the server as an AcceptConfirmPanel operation carrying true or false.
 */
using Doozy.Runtime.UIManager.Containers;
using Doozy.Runtime.UIManager.Triggers;
using Doozy.Runtime.UIManager.Triggers.Events;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using UnityEngine;
using System.Linq;
using Peppermint.DataBinding;

public class 确认框视图 : BaseViewModel<确认框视图>
{
    private UIView View;
    /// <summary>
    /// Null marks a server-opened dialog. It is not cleared after a click; the next OpenConfirm
    /// call overwrites it.
    /// </summary>
    public System.Action ClientAcceptAction;

    private string _message = "确认吗?";

    public string Message
    {
        get => _message;
        set => SetProperty(ref _message, value);
    }

    private string _title;

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    private ICommand _acceptCommand;

    public ICommand AcceptCommand
    {
        get => _acceptCommand;
        set => SetProperty(ref _acceptCommand, value);
    }


    private ICommand _refuseCommand;

    public ICommand RefuseCommand
    {
        get => _refuseCommand;
        set => SetProperty(ref _refuseCommand, value);
    }


    private void OnEnable()
    {
        NetworkFactory.AddEventListener(EventCode.OpenConfirmPanel, OnOpenConfirmPanelEvent);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveEventListener(EventCode.OpenConfirmPanel, OnOpenConfirmPanelEvent);
    }


    protected override void OnStart()
    {
        // The view is matched by category 功能页面 and name 确认框; if none matches, View stays null and
        // only an error is logged.
        View = Doozy.Runtime.UIManager.Containers.Internal.UIContainerComponent<UIView>.database.FirstOrDefault(p =>
            p.Id.Category == "功能页面" && p.Id.Name == "确认框");
        if (View == null)
        {
            Debug.LogErrorFormat("确认框视图页面丢失");
        }

        AcceptCommand = new DelegateCommand(Accept);
        RefuseCommand = new DelegateCommand(Refuse);
    }

    /// <summary>
    /// 当玩家接受确认
    /// </summary>
    public void Accept()
    {
        View.Hide(true);
        Debug.LogFormat($"你点击了接受按钮");
        // With no local action, accepting answers the server with true; otherwise only the local
        // action runs and nothing is sent.
        if (ClientAcceptAction == null)
        {
            NetworkFactory.SendOperation(OperationCode.AcceptConfirmPanel, new object[]
            {
                true
            });
            return;
        }

        ClientAcceptAction();
    }

    public void Refuse()
    {
        View.Hide(true);
        Debug.LogFormat($"你点击了拒绝按钮");
        // Only a dialog the server opened (no local action) reports false to the server.
        if (ClientAcceptAction != null)
        {
            return;
        }

        NetworkFactory.SendOperation(OperationCode.AcceptConfirmPanel, new object[]
        {
            false
        });
    }

    protected void OnOpenConfirmPanelEvent(ParameterDictionary dic)
    {
        string message;
        // Key 1 holds the message and key 2 the title; the read results are not checked.
        GameUtils.TryReadDic(dic, 1, out message);
        string title;
        GameUtils.TryReadDic(dic, 2, out title);
        OpenConfirm(title, message, null);
    }

    private void OnOpenConfirmPanelEvent(EventData response)
    {
        this.OnOpenConfirmPanelEvent(response.Parameters);
    }

    public void OpenConfirm(string title, string message,System.Action action)
    {
        ClientAcceptAction = action;
        Message = message;
        Title = title;
        View.Show();
    }
}
