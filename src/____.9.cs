/*
 * Shows the player's items as one bound list. OnShowStart sends an ItemList request, and the reply
 * reaches On洪荒_道具列表 only while the component is enabled, since the listener is attached in
 * OnEnable and removed in OnDisable. The handler rebuilds ItemList and gives each row a command
 * that sends ItemGet with the row's Id; 道具详情视图 listens on C_S_ItemGet.
 */
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using UnityEngine;

public class 道具视图 : BaseViewModel<道具视图>
{
    public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();
    /// <summary>
    /// Same shape as the formation row; this view fills only Id, name, count, quality and colour.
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

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.C_S_ItemList, On洪荒_道具列表);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.C_S_ItemList, On洪荒_道具列表);
    }

    protected override void OnStart()
    {
    }
    
    /// <summary>
    /// ItemList is cleared before reading, so each reply replaces the list; a reply without key 1
    /// leaves it empty.
    /// </summary>
    private void On洪荒_道具列表(EventData response)
    {
        ItemList.Clear();
        if (response.Parameters.TryReadDic(1, out System.Collections.IList items))
        {
            foreach (Dictionary<byte,object> dic in items)
            {
                dic.TryReadDic(0, out ObjectId id);
                dic.TryReadDic(3, out string name);
                dic.TryReadDic(5, out int count);
                dic.TryReadDic(7, out QualityTypeCode quality);
                ItemViewModel vm = new ItemViewModel{Id = id, 名字 = name, 拥有数量 = count, 品质 = quality, 颜色 = Color.red};
                // The colour is derived from the quality read at key 7 and replaces the red given
                // in the initializer.
                vm.颜色 = vm.品质.ToQualityColor();
                // Captures this iteration's vm, so each button sends its own row's Id.
                vm.按钮 = new DelegateCommand(() => { 点击按钮(vm); });
                ItemList.Add(vm);
            }
        }
        Debug.LogFormat("收到了道具列表:"+ItemList.Count);
    }

    private void 点击按钮(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.ItemGet, new object[]{vm.Id});
    }

    public override void OnShowStart()
    {
        // Requested on every show; the result arrives later through the handler.
        NetworkFactory.SendOperationEvent(OperationEventCode.ItemList, Array.Empty<object>());
    }
}
