/*
 * Shows one line of text in a UIView found in OnStart by category and name. Server Message events,
 * ShowMessage and ShowTips all set the bound Message and show that view at once. Accept hides it.
 */
using System.Linq;
using Doozy.Runtime.UIManager.Containers;
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;

public class 小提示视图 : BaseViewModel<小提示视图> {
    private UIView View;

    private string _message = "点击屏幕继续";

    private void OnEnable() {
        NetworkFactory.AddEventListener(EventCode.Message, OnOpenTipsEvent);
    }

    private void OnDisable() {
        NetworkFactory.RemoveEventListener(EventCode.Message, OnOpenTipsEvent);
    }

    /// <summary>
    /// This is static and uses Instance and its View, so it depends on OnStart having already found
    /// the view.
    /// </summary>
    public static void ShowMessage(string message) {
        Instance.Message = message;
        Instance.View.InstantShow();
    }

    void OnOpenTipsEvent(ExitGames.Client.Photon.EventData response) {
        // The read result is discarded before the message replaces the current text.
        _ = response.Parameters.TryReadDic((byte)ParameterCode.Message, out string message);
        this.Message = message;
        this.View.InstantShow();
    }

    public static void ShowTips(string str) {
        Instance.Message = str;
        Instance.View.InstantShow();
    }

    protected override void OnStart() {
        this.View = UIView.database.FirstOrDefault(
            p => p.Id.Category == "功能页面" && p.Id.Name == "小提示");
        // A failed lookup only logs an error; View stays unset.
        if (!this.View) {
            UnityEngine.Debug.LogErrorFormat("小提示视图页面丢失");
        }
    }

    public void Accept() {
        this.View.Hide();
        Debug.LogFormat("你点击了接受按钮");
    }

    public string Message {
        get => _message;
        set => this.SetProperty(ref this._message, value);
    }
}
