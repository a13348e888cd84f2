/*
 * Shows the player's formations split into two bound lists, activated and not activated.
 * OnShowStart sends a FormationList request. The reply arrives through On洪荒_阵法列表, which is
 * attached only between OnEnable and OnDisable. The handler rebuilds both lists, gives each row a
 * command that sends Formation_Enable with that row's Id, and then republishes the activated
 * count.
 */
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using UnityEngine;

public class 阵法视图 : BaseViewModel<阵法视图>
{
    private int _已激活数量;

    public ObservableList<ItemViewModel> 已激活列表 { get; } = new ObservableList<ItemViewModel>();
    
    public ObservableList<ItemViewModel> 未激活列表 { get; } = new ObservableList<ItemViewModel>();


    
    /// <summary>
    /// Row model shared by both lists; every setter goes through SetProperty so bound widgets
    /// refresh when a value changes.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;
        private Color _颜色;
        private string _分类;
        private string _名字;
        private int _等级;
        private int _拥有数量;
        private int _升级需要数量;
        private QualityTypeCode _品质;
        private ICommand _按钮;
        
        public Color 颜色
        {
            get => _颜色;
            set => SetProperty(ref _颜色, value);
        }

        public string 分类
        {
            get => _分类;
            set => SetProperty(ref _分类, value);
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

        public int 升级需要数量
        {
            get => _升级需要数量;
            set => SetProperty(ref _升级需要数量, value);
        }

        public QualityTypeCode 品质
        {
            get => _品质;
            set => SetProperty(ref _品质, value);
        }

        public ICommand 按钮
        {
            get => _按钮;
            set => SetProperty(ref _按钮, value);
        }
    }
    

    /// <summary>
    /// Paired with OnDisable, which passes the same method, so a disabled view stops receiving list
    /// replies.
    /// </summary>
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.C_S_ZhenfaList, On洪荒_阵法列表);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.C_S_ZhenfaList, On洪荒_阵法列表);
    }
    
    protected override void OnStart()
    {
    }
    
    /// <summary>
    /// Both lists are cleared first, so each reply replaces the previous contents rather than
    /// adding to them; if key 1 is absent both lists stay empty and the count drops to 0.
    /// </summary>
    private void On洪荒_阵法列表(EventData response)
    {
        已激活列表.Clear();
        未激活列表.Clear();
        
        if (response.Parameters.TryReadDic(1, out System.Collections.IList formations))
        {
            foreach (Dictionary<byte,object> dic in formations)
            {
                dic.TryReadDic(0, out ObjectId id);
                dic.TryReadDic(3, out string name);
                dic.TryReadDic(2, out string category);
                dic.TryReadDic(5, out int count);
                // The flag read at key 13 alone decides which of the two lists the row joins.
                dic.TryReadDic(13, out bool enable);
                dic.TryReadDic(7, out QualityTypeCode quality);
                dic.TryReadDic(4, out int level);
                ItemViewModel vm = new ItemViewModel{Id = id, 名字 = name, 拥有数量 = count, 品质 = quality, 颜色 = Color.red, 分类 = category, 等级 = level};
                vm.颜色 = vm.品质.ToQualityColor();
                // The lambda captures this iteration's vm, so each row's button sends its own Id.
                vm.按钮 = new DelegateCommand(() => { 点击按钮(vm); });
                if (enable)
                    已激活列表.Add(vm);
                else
                    未激活列表.Add(vm);
            }
        }
        // Set after the loop so the published count matches the finished list, e.g. a reply with
        // five entries, three of them enabled, gives 3.
        已激活数量 = 已激活列表.Count;
    }

    /// <summary>
    /// Only sends the request; neither list is changed here.
    /// </summary>
    private void 点击按钮(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Formation_Enable, new object[]{vm.Id});
    }

    public int 已激活数量
    {
        get => _已激活数量;
        set => SetProperty(ref _已激活数量, value);
    }

    /// <summary>
    /// Every show asks for a fresh list; the reply is handled only if OnEnable has already attached
    /// the listener.
    /// </summary>
    public override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.FormationList, Array.Empty<object>());
    }
}
