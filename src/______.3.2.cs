/*
 * Detail panel for a single 种族 entry, bound to the UIView found under category 详情页 and name 种族详情.
 * OnStart locates that view and creates the button commands. While the component is enabled, each
 * 洪荒_种族详情 sub-event copies the entry's fields and attribute list into the bindable properties and
 * then shows the view. Equip and unequip hide the view before sending their operation with the
 * stored Id, while upgrade and the 9080 operation send Id and leave the view as it is. Id is set
 * only by On详情, so every button acts on the last entry received.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;
using static 人物界面视图;

public class 种族详情视图 : BaseViewModel<种族详情视图>
{
    /// <summary>
    /// Looked up once in OnStart. Every handler that hides or shows the panel uses this reference.
    /// </summary>
    UIView _view;

    public ObjectId Id;

    Color _颜色;
    string _分类;
    int _消耗;
    string _名字;
    int _等级;
    int _拥有数量;
    int _升级需要数量;
    bool _是否已装备;

    ICommand _升级按钮;
    ICommand _装备按钮;
    ICommand _卸下按钮;

    public Color 颜色 { get { return _颜色; } set { SetProperty(ref _颜色, value, nameof(颜色)); } }
    public string 分类 { get { return _分类; } set { SetProperty(ref _分类, value, nameof(分类)); } }
    public int 消耗 { get { return _消耗; } set { SetProperty(ref _消耗, value, nameof(消耗)); } }
    public string 名字 { get { return _名字; } set { SetProperty(ref _名字, value, nameof(名字)); } }

    public int 等级 { get { return _等级; } set { SetProperty(ref _等级, value, nameof(等级)); } }
    public int 拥有数量 { get { return _拥有数量; } set { SetProperty(ref _拥有数量, value, nameof(拥有数量)); } }
    public int 升级需要数量 { get { return _升级需要数量; } set { SetProperty(ref _升级需要数量, value, nameof(升级需要数量)); } }
    public bool 是否已装备 { get { return _是否已装备; } set { SetProperty(ref _是否已装备, value, nameof(是否已装备)); } }

    public ICommand 升级按钮 { get { return _升级按钮; } set { SetProperty(ref _升级按钮, value, nameof(升级按钮)); } }
    public ICommand 装备按钮 { get { return _装备按钮; } set { SetProperty(ref _装备按钮, value, nameof(装备按钮)); } }
    public ICommand 卸下按钮 { get { return _卸下按钮; } set { SetProperty(ref _卸下按钮, value, nameof(卸下按钮)); } }

    public ObservableList<GainItemViewModel> 属性列表 { get; } = new ObservableList<GainItemViewModel>();

    protected override void OnStart()
    {
        _view = UIView.database.FirstOrDefault(p => p.Id.Category == "详情页" && p.Id.Name == "种族详情");
        if (_view == null)
        {
            Debug.LogErrorFormat("{0}页面丢失", GetType().Name);
        }

        卸下按钮 = new DelegateCommand(() => On卸下按钮());
        装备按钮 = new DelegateCommand(() => On装备按钮());
        升级按钮 = new DelegateCommand(() => On升级按钮());
        关闭按钮 = new DelegateCommand(() => On关闭按钮());
        重置按钮 = new DelegateCommand(() => On重置按钮());
    }

    void On重置按钮()
    {
        // Sends operation code 9080, cast to short, with the current Id. It uses a raw number
        // rather than an OperationEventCode member.
        NetworkFactory.SendOperationEvent((short)9080, new object[] { Id });
    }

    void On卸下按钮()
    {
        // The view is hidden before the request is sent, so the panel closes without waiting for
        // any reply.
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_种族卸下, new object[] { Id });
    }

    void On装备按钮()
    {
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_种族装备, new object[] { Id });
    }

    void On升级按钮()
    {
        // Upgrade leaves the panel open, and a later 洪荒_种族详情 event refills the same properties in
        // place.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_种族升级, new object[] { Id });
    }

    void OnEnable()
    {
       
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_种族详情, On详情);
    }
    void OnDisable()
    {
       
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_种族详情, On详情);
    }

    void On关闭按钮()
    {
        _view.Hide();
    }

    void On详情(EventData response)
    {
        // Fields are read directly from response.Parameters, not from a nested List as in the list
        // views.
        GameUtils.TryReadDic(response.Parameters, ParameterKey.ListItemName, out string 名字);
        GameUtils.TryReadDic(response.Parameters, ParameterKey.ListItemType, out string 分类);
        GameUtils.TryReadDic(response.Parameters, ParameterKey.ListItemLevel, out int 等级);
        GameUtils.TryReadDic(response.Parameters, ParameterKey.ListItemIsUsed, out bool 是否已装备);
        GameUtils.TryReadDic(response.Parameters, ParameterKey.ListItemQualityCode, out Hope.Common.Meta.Model.QualityTypeCode 品质);
        GameUtils.TryReadDic(response.Parameters, ParameterKey.ListItemId, out ObjectId id);
       
        // The cost shown as 消耗 is read from the InteractPrice key.
        GameUtils.TryReadDic(response.Parameters, ParameterKey.InteractPrice, out int 消耗);
        this.消耗 = 消耗;

        Debug.LogFormat("isUsed=" + 是否已装备.ToString());
        // Id is overwritten on every event, and the button handlers send whatever value it holds.
        Id = id;
        this.名字 = 名字;
        this.分类 = 分类;
        this.等级 = 等级;
        this.是否已装备 = 是否已装备;
        颜色 = GameUtils.ToQualityColor(品质);


        // Cleared before refilling, so attributes of the previously shown entry do not remain.
        // Without a ListAttributeList parameter, the list stays empty.
        属性列表.Clear();
        if (GameUtils.TryReadDic(response.Parameters, ParameterKey.ListAttributeList, out IList attributes))
        {
            foreach (Dictionary<byte, object> attribute in attributes)
            {
                GameUtils.TryReadDic(attribute, ParameterKey.ListAttributeName, out string name);
                GameUtils.TryReadDic(attribute, ParameterKey.ListAttributeValue, out string gainValue);
                // GainItemViewModel resolves through the using static import of 人物界面视图.
                属性列表.Add(new GainItemViewModel { Name = name, GainValue = gainValue });
            }
        }
        // The view is shown last, after every bound property and attribute row has been set.
        _view.Show();
    }
}
