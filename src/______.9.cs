/*
 * Shows the details of one formation. OnStart locates the Doozy view and creates the equip,
 * unequip, upgrade and close commands. The view appears only when the server's detail sub-event
 * arrives. On详情 then copies the reply's fields into bindable properties, rebuilds the attribute
 * list and shows the view. The stored Id is the shared state: the latest reply sets it, and the
 * equip, unequip and upgrade buttons each send it as their only parameter. Equip, unequip and
 * close also hide the view.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Doozy.Runtime.UIManager.Containers;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Photon.Pun;
using UnityEngine;
using Doozy.Runtime.UIManager;
using System.Linq;
using Doozy.Runtime.Signals;
using Peppermint.DataBinding;
using MongoDB.Bson;
using Newtonsoft.Json;
using DG.Tweening;

public class 阵法详情视图: BaseViewModel<阵法详情视图>
{
    /// <summary>
    /// Found in OnStart by category "详情页" and name "阵法详情"; the reply handler and the hide actions
    /// all use it.
    /// </summary>
    UIView _view;

    /// <summary>
    /// Overwritten from key 0 of every detail reply; identifies the formation that the button
    /// operations act on.
    /// </summary>
    public ObjectId Id;

    private Color _颜色;
    private string _介绍;
    private string _分类;
    private string _名字;
    private int _等级;
    private int _拥有数量;
    private int _升级需要数量;
    private bool _是否已装备;
    private ICommand _升级按钮;
    private int _消耗;
    private ICommand _装备按钮;
    private ICommand _卸下按钮;

    /// <summary>
    /// Reuses the row type from 人物界面视图, filling its Name and GainValue from each attribute entry.
    /// </summary>
    public ObservableList<人物界面视图.GainItemViewModel> 属性列表 { get; } = new ObservableList<人物界面视图.GainItemViewModel>();

    protected override void OnStart()
    {
        _view = UIView.database.FirstOrDefault(p => p.Id.Category == "详情页" && p.Id.Name == "阵法详情");

        if (_view == null)
        {
            Debug.LogErrorFormat("{0}页面丢失", GetType().Name);
        }

        // Commands are created once here; the handlers they call read Id at click time, not at
        // creation.
        装备按钮 = new DelegateCommand(On装备按钮);
        卸下按钮 = new DelegateCommand(On卸下按钮);
        升级按钮 = new DelegateCommand(On升级按钮);
        关闭按钮 = new DelegateCommand(On关闭按钮);
    }
    
    void On卸下按钮()
    {
        // The view hides before the request is sent, so the unequip result is not shown in this
        // panel.
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.R_阵法卸下, new object[] {this.Id});
    }

    void On装备按钮()
    {
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.R_阵法装备, new object[] { this.Id });
    }

    void On升级按钮()
    {
        // Unlike equip and unequip, upgrading leaves the view open.
        NetworkFactory.SendOperationEvent(OperationEventCode.R_阵法升级, new object[] { this.Id });
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so detail replies are handled only while enabled.
        NetworkFactory.AddSubEventListener(SubEventCode.GT_阵法详情, On详情);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.GT_阵法详情, On详情);
    }

    void On关闭按钮()
    {
        _view.Hide();
    }


    public ICommand 升级按钮 { get => _升级按钮; set => SetProperty(ref _升级按钮, value); }
    public int 消耗 { get => _消耗; set => SetProperty(ref _消耗, value); }
    public ICommand 装备按钮 { get => _装备按钮; set => SetProperty(ref _装备按钮, value); }
    public ICommand 卸下按钮 { get => _卸下按钮; set => SetProperty(ref _卸下按钮, value); }


    /// <summary>
    /// Reads the reply by key: 0 id, 2 category, 3 name, 4 level, 7 quality, 10 description, 13
    /// equipped flag, 19 cost.
    /// </summary>
    void On详情(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 3, out string 名字);
        GameUtils.TryReadDic(response.Parameters, 2, out string 分类);

        GameUtils.TryReadDic(response.Parameters, 4, out int 等级);
        GameUtils.TryReadDic(response.Parameters, 13, out bool 是否装备);
        GameUtils.TryReadDic(response.Parameters, 7, out QualityTypeCode 品质);
        GameUtils.TryReadDic(response.Parameters, 0, out ObjectId id);
        GameUtils.TryReadDic(response.Parameters, 19, out int 消耗);
        GameUtils.TryReadDic(response.Parameters, 10, out string 说明);
        
        Debug.Log("阵法详情==="+说明); 

        this.消耗 = 消耗;
        this.介绍 = 说明;
        this.Id = id;
        this.名字 = 名字;
        this.分类 = 分类;
        this.等级 = 等级;
        this.是否已装备 = 是否装备;
        // The quality code is turned into a display color through GameUtils.ToQualityColor rather
        // than stored as-is.
        this.颜色 = GameUtils.ToQualityColor(品质);
        
        // Cleared before refilling, so a reply without key 9 shows no attributes instead of the
        // previous formation's attributes.
        属性列表.Clear();
        
        
        if (GameUtils.TryReadDic(response.Parameters, 9, out IList attributes))
        {
            // Each attribute entry must be a Dictionary<byte, object>; key 1 holds the attribute
            // name and key 2 the gain, both read as strings.
            foreach (Dictionary<byte, object> 属性 in attributes)
            {

                GameUtils.TryReadDic(属性, 1, out string 提升属性);
                GameUtils.TryReadDic(属性, 2, out string 提升量);

                属性列表.Add(new 人物界面视图.GainItemViewModel()
                {
                    Name = 提升属性,
                    GainValue = 提升量,
                });
            }
        }


        // Shown only after every property and the list are set, so the view opens already filled
        // in.
        _view.Show();
    }

    public Color 颜色 { get => _颜色; set => SetProperty(ref _颜色, value); }
    public string 介绍 { get => _介绍; set => SetProperty(ref _介绍, value); }
    public string 分类 { get => _分类; set => SetProperty(ref _分类, value); }
    public string 名字 { get => _名字; set => SetProperty(ref _名字, value); }
    public int 等级 { get => _等级; set => SetProperty(ref _等级, value); }
    public int 拥有数量 { get => _拥有数量; set => SetProperty(ref _拥有数量, value); }
    public int 升级需要数量 { get => _升级需要数量; set => SetProperty(ref _升级需要数量, value); }
    public bool 是否已装备 { get => _是否已装备; set => SetProperty(ref _是否已装备, value); }
}
