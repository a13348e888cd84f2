/*
 * Drives the item detail popup. OnStart finds the UIView registered under category 详情页 and name
 * 道具详情 and creates the use and close commands. When a C_S_ItemGet reply arrives while the
 * component is enabled, On详情 copies the item's fields and attribute gains into bound properties
 * and then shows the popup. The use command sends Item_Use with the Id from that reply and hides
 * the popup.
 */
using MongoDB.Bson;
using System.Collections.Generic;
using System.Linq;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using UnityEngine;

public class 道具详情视图 : BaseViewModel<道具详情视图>
{
    private UIView _view;
    public ObjectId Id;
    private Color _颜色;
    private string _描述;
    private string _名字;
    private int _等级;
    private int _拥有数量;
    private ICommand _使用按钮;
    public ObservableList<人物界面视图.GainItemViewModel> 属性列表 { get; } = new ObservableList<人物界面视图.GainItemViewModel>();

    protected override void OnStart()
    {
        // Looked up once at start and reused by every Show and Hide below.
        _view = UIView.database.FirstOrDefault(p =>
            p.Id.Category == "详情页" && p.Id.Name == "道具详情");

        if (_view == null)
        {
            Debug.LogErrorFormat("{0}页面丢失", GetType().Name);
        }

        使用按钮 = new DelegateCommand(On使用按钮);
        关闭按钮 = new DelegateCommand(On关闭按钮);
    }

    private void On使用按钮()
    {
        // Sends the Id from the most recent detail reply, not any list selection.
        NetworkFactory.SendOperationEvent(OperationEventCode.Item_Use, new object[]{Id});
        _view.Hide();
    }

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.C_S_ItemGet, On详情);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.C_S_ItemGet, On详情);
    }

    void On关闭按钮()
    {
        _view.Hide();
    }
    
    /// <summary>
    /// Overwrites the displayed fields on every reply, then rebuilds 属性列表 from key 9, where each
    /// entry gives the attribute at key 1 and the gain at key 2, both as strings.
    /// </summary>
    private void On详情(EventData response)
    {
        response.Parameters.TryReadDic(3, out string name);
        response.Parameters.TryReadDic(10, out string description);
        response.Parameters.TryReadDic(5, out int count);
        response.Parameters.TryReadDic(7, out QualityTypeCode quality);
        response.Parameters.TryReadDic(0, out ObjectId id);

        this.Id = id;
        this.名字 = name;
        this.描述 = description;
        this.拥有数量 = count;
        this.颜色 = quality.ToQualityColor();

        属性列表.Clear();
        if (response.Parameters.TryReadDic(9, out System.Collections.IList gainResults))
        {
            foreach (Dictionary<byte,object> dic in gainResults)
            {
                dic.TryReadDic(1, out string 提升属性);
                dic.TryReadDic(2, out string 提升量);
                属性列表.Add(new 人物界面视图.GainItemViewModel{Name = 提升属性, GainValue = 提升量});
            }
        }
        
        // Shown only after all properties are set, so the popup opens with the new item's data.
        _view.Show();
    }

    public Color 颜色
    {
        get => _颜色;
        set => SetProperty(ref _颜色, value);
    }

    public string 描述
    {
        get => _描述;
        set => SetProperty(ref _描述, value);
    }

    public string 名字
    {
        get => _名字;
        set => SetProperty(ref _名字, value);
    }
    
    public int 等级
    {
        get => _等级;
        set => SetProperty(ref _等级, value);
    }

    public int 拥有数量
    {
        get => _拥有数量;
        set => SetProperty(ref _拥有数量, value);
    }

    public ICommand 使用按钮
    {
        get => _使用按钮;
        set => SetProperty(ref _使用按钮, value);
    }
}
