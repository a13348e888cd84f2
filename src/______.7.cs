/*
 * Detail panel for a single 神魂 entry, bound to the UIView with category 详情页 and name 神魂详情. OnStart
 * finds the view and builds the upgrade and close commands. While the component is enabled, each
 * 洪荒_神魂详情 sub-event copies the entry's fields, owned and needed counts, and attribute list into
 * bindable properties, then shows the view. The upgrade command sends 洪荒_神魂升级 with the Id from the
 * last event.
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

public class 神魂详情视图 : BaseViewModel<神魂详情视图>
{
    UIView _view;

    /// <summary>
    /// Id is a plain public field, so assigning it notifies no binding. Only On详情 sets it.
    /// </summary>
    public ObjectId Id;

    Color _颜色;
    string _分类;
    string _名字;
    int _等级;
    int _拥有数量;
    int _升级需要数量;


    ICommand _升级按钮;

    public Color 颜色 { get { return _颜色; } set { SetProperty(ref _颜色, value, nameof(颜色)); } }
    public string 分类 { get { return _分类; } set { SetProperty(ref _分类, value, nameof(分类)); } }
    public string 名字 { get { return _名字; } set { SetProperty(ref _名字, value, nameof(名字)); } }

    public int 等级 { get { return _等级; } set { SetProperty(ref _等级, value, nameof(等级)); } }
    public int 拥有数量 { get { return _拥有数量; } set { SetProperty(ref _拥有数量, value, nameof(拥有数量)); } }
    public int 升级需要数量 { get { return _升级需要数量; } set { SetProperty(ref _升级需要数量, value, nameof(升级需要数量)); } }

    public ICommand 升级按钮 { get { return _升级按钮; } set { SetProperty(ref _升级按钮, value, nameof(升级按钮)); } }

    public ObservableList<GainItemViewModel> 属性列表 { get; } = new ObservableList<GainItemViewModel>();

    protected override void OnStart()
    {
        _view = UIView.database.FirstOrDefault(p => p.Id.Category == "详情页" && p.Id.Name == "神魂详情");
        if (_view == null)
        {
            Debug.LogErrorFormat("{0}页面丢失", GetType().Name);
        }

        升级按钮 = new DelegateCommand(() => On升级按钮());
        关闭按钮 = new DelegateCommand(() => On关闭按钮());
    }

    /// <summary>
    /// The panel stays open after this request, and a later 洪荒_神魂详情 event refreshes it in place.
    /// </summary>
    void On升级按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_神魂升级, new object[] { Id });
    }

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_神魂详情, On详情);
    }
    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_神魂详情, On详情);
    }

    void On关闭按钮()
    {
        _view.Hide();
    }

    /// <summary>
    /// Reads flat parameters and ignores every return value, so each property is assigned whatever
    /// its read yields.
    /// </summary>
    void On详情(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, ParameterKey.ListItemName, out string 名字);
        GameUtils.TryReadDic(response.Parameters, ParameterKey.ListItemType, out string 分类);
        GameUtils.TryReadDic(response.Parameters, ParameterKey.ListItemLevel, out int 等级);
        GameUtils.TryReadDic(response.Parameters, ParameterKey.ListItemOwnedNumber, out int 拥有数量);
        GameUtils.TryReadDic(response.Parameters, ParameterKey.ListItemNeededNumber, out int 升级需要数量);
        GameUtils.TryReadDic(response.Parameters, ParameterKey.ListItemQualityCode, out Hope.Common.Meta.Model.QualityTypeCode 品质);
        GameUtils.TryReadDic(response.Parameters, ParameterKey.ListItemId, out ObjectId id);
        Id = id;
        this.名字 = 名字;
        this.分类 = 分类;
        this.等级 = 等级;
        this.拥有数量 = 拥有数量;
        this.升级需要数量 = 升级需要数量;
        // The color is derived from the quality code, which this class does not store.
        颜色 = GameUtils.ToQualityColor(品质);


        // Cleared first, so the previous entry's attributes do not carry over. Without a
        // ListAttributeList parameter, the list stays empty.
        属性列表.Clear();
        if (GameUtils.TryReadDic(response.Parameters, ParameterKey.ListAttributeList, out IList attributes))
        {
            foreach (Dictionary<byte, object> attribute in attributes)
            {
                GameUtils.TryReadDic(attribute, ParameterKey.ListAttributeName, out string name);
                GameUtils.TryReadDic(attribute, ParameterKey.ListAttributeValue, out string gainValue);
                属性列表.Add(new GainItemViewModel { Name = name, GainValue = gainValue });
            }
        }
        // The view is shown only after all properties and attribute rows are set.
        _view.Show();
    }


}
