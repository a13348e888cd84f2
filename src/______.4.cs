/*
 * Shows the details of one shop item in a UIView found in OnStart. A DetailList event stores the
 * item Id, fills the name, description, price, color and attribute list, and then shows the view.
 * Six buy commands send ResourceMallBuyMallItems with that Id and an amount. The first three use
 * the fields 购买数量1 to 购买数量3, and the last three send the fixed amounts 4, 5 and 6. Close hides the
 * view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 商店详情视图 : BaseViewModel<商店详情视图> {
    private Doozy.Runtime.UIManager.Containers.UIView _view;

    /// <summary>
    /// Set from each DetailList reply and sent with every purchase; it stays 0 until the first
    /// reply arrives.
    /// </summary>
    public int Id;

    private Color _颜色;
    private string _描述;
    private string _名字;
    private int _等级;
    private int _价格;
    private ICommand _购买按钮1;
    private ICommand _购买按钮2;
    private ICommand _购买按钮3;
    private ICommand _购买按钮4;
    private ICommand _购买按钮5;
    private ICommand _购买按钮6;
    /// <summary>
    /// As public fields on a Unity component these can be changed per instance in the inspector; 1,
    /// 10 and 100 are only defaults.
    /// </summary>
    public int 购买数量1 = 1;
    public int 购买数量2 = 10;
    public int 购买数量3 = 100;

    /// <summary>
    /// Reuses the gain row type of another view, filling only Name and GainValue.
    /// </summary>
    public ObservableList<人物界面视图.GainItemViewModel> 属性列表 { get; } = new();

    protected override void OnStart() {
        _view = Doozy.Runtime.UIManager.Containers.UIView.database.FirstOrDefault(
            p => p.Id.Category == "详情页" && p.Id.Name == "商店详情");
        if (!_view) {
            Debug.LogErrorFormat("{0}页面丢失", GetType().Name);
        }

        购买按钮1 = new DelegateCommand(OnClick1);
        购买按钮2 = new DelegateCommand(OnClick2);
        购买按钮3 = new DelegateCommand(OnClick3);
        购买按钮4 = new DelegateCommand(OnClick4);
        购买按钮5 = new DelegateCommand(OnClick5);
        购买按钮6 = new DelegateCommand(OnClick6);
        关闭按钮 = new DelegateCommand(On关闭按钮);
    }

    void OnClick1() {
        点击购买(购买数量1);
    }

    void OnClick2() {
        点击购买(购买数量2);
    }

    void OnClick3() {
        点击购买(购买数量3);
    }

    void OnClick4() {
        点击购买(4);
    }

    void OnClick5() {
        点击购买(5);
    }

    void OnClick6() {
        点击购买(6);
    }

    /// <summary>
    /// Buys the item from the most recent detail reply; a click on the second button with default
    /// values sends Id and 10.
    /// </summary>
    private void 点击购买(int amount) {
        NetworkFactory.SendOperationEvent(OperationEventCode.ResourceMallBuyMallItems,
            Id, amount);
    }


    private void OnEnable() {
        NetworkFactory.AddSubEventListener(SubEventCode.DetailList, On详情);

    }

    private void OnDisable() {
        NetworkFactory.RemoveSubEventListener(SubEventCode.DetailList, On详情);

    }

    private void On关闭按钮() {
        _view.Hide();
    }

    void On详情(ExitGames.Client.Photon.EventData response) {
        _ = response.Parameters.TryReadDic((byte)ParameterCode.EventId, out string eventId);
        _ = response.Parameters.TryReadDic((byte)ParameterCode.Message, out string message);
        _ = response.Parameters.TryReadDic((byte)ParameterCode.Gold, out int gold);
        _ = response.Parameters.TryReadDic((byte)ParameterCode.QualityTypeCode, out QualityTypeCode quality);
        // The read results are discarded, so each field below takes whatever value the read
        // produced.
        _ = response.Parameters.TryReadDic((byte)ParameterCode.Id, out int id);

        Id = id;
        // The name is taken from the EventId parameter; 等级 is not set by this handler.
        名字 = eventId;
        描述 = message;
        价格 = gold;
        颜色 = GameUtils.ToQualityColor(quality);

        // The attribute list is cleared even when the reply has no Result list, so stale rows
        // never remain.
        this.属性列表.Clear();
        if (response.Parameters.TryReadDic((byte)ParameterCode.Result, out IList resultList)) {
            foreach (Dictionary<byte, object> m in resultList) {
                // Inner entries are keyed with ResultCode, not ParameterCode.
                _ = m.TryReadDic((byte)ResultCode.Name, out string name);
                _ = m.TryReadDic((byte)ResultCode.Result, out string result);
                this.属性列表.Add(new 人物界面视图.GainItemViewModel {
                    Name = name,
                    GainValue = result,
                });
            }
        }

        // The view is shown only after every field and row is set, so it opens with the new item.
        _view.Show();
    }

    public Color 颜色 {
        get => _颜色;
        set => this.SetProperty(ref _颜色, value);
    }

    public string 描述 {
        get => _描述;
        set => this.SetProperty(ref _描述, value);
    }

    public string 名字 {
        get => _名字;
        set => this.SetProperty(ref _名字, value);
    }

    public int 等级 {
        get => _等级;
        set => this.SetProperty(ref _等级, value);
    }

    public int 价格 {
        get => _价格;
        set => this.SetProperty(ref _价格, value);
    }

    public ICommand 购买按钮1 {
        get => _购买按钮1;
        set => this.SetProperty(ref _购买按钮1, value);
    }

    public ICommand 购买按钮2 {
        get => _购买按钮2;
        set => this.SetProperty(ref _购买按钮2, value);
    }

    public ICommand 购买按钮3 {
        get => _购买按钮3;
        set => this.SetProperty(ref _购买按钮3, value);
    }

    public ICommand 购买按钮4 {
        get => _购买按钮4;
        set => this.SetProperty(ref _购买按钮4, value);
    }

    public ICommand 购买按钮5 {
        get => _购买按钮5;
        set => this.SetProperty(ref _购买按钮5, value);
    }

    public ICommand 购买按钮6 {
        get => _购买按钮6;
        set => this.SetProperty(ref _购买按钮6, value);
    }
}
