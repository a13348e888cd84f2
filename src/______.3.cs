/*
 * Lists monsters received from the server and starts a battle against the chosen one. The
 * sub-event handler registered in OnEnable rebuilds ItemList from the payload. Each row's command
 * sends a signal to load the battle node, then sends the battle operation with the monster's short
 * Id. OnShowStart sends nothing, so the list changes only when the server pushes the monster-list
 * event.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;

using UnityEngine;

public class 副本活动视图 : BaseViewModel<副本活动视图>
{
    public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_怪物列表, On洪荒_怪物列表);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_怪物列表, On洪荒_怪物列表);
    }


    protected override void OnStart()
    {
    }


    private void On洪荒_怪物列表(EventData response)
    {
        // Cleared first, so a reply without key 1 leaves the list empty.
        ItemList.Clear();
        if (GameUtils.TryReadDic(response.Parameters, 1, out IList list))
        {
            foreach (Dictionary<byte,object> dic in list)
            {
                // The Id is read as a short and is sent back in that type with the battle request.
                GameUtils.TryReadDic(dic, 0, out short id);
                GameUtils.TryReadDic(dic, 3, out string name);
                GameUtils.TryReadDic(dic, 1, out string category);
                GameUtils.TryReadDic(dic, 4, out int level);
                
                var vm = new ItemViewModel()
                {
                    Id = id,
                    分类 = category,
                    名字 = name,
                    等级 = level,
                };
                // Captures this row's vm, so the battle request targets that row's Id.
                vm.按钮 = new DelegateCommand(() => { 点击按钮(vm); });
                ItemList.Add(vm);
            }
        }
        
    }


    /// <summary>
    /// The handler sets only 分类, 名字, 等级 and 按钮, so the other properties keep their default values.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public short Id;

        private string _分类;
        private string _名字;
        private int _等级;
        private int _拥有数量;
        private int _升级需要数量;
        private QualityTypeCode _品质;
        private ICommand _按钮;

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
    private void 点击按钮(ItemViewModel vm)
    {
        // The signal is sent first, without waiting for any server reply to the battle request.
        Doozy.Runtime.Signals.Signal.Send("加载节点","战斗","");
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_发起战斗,vm.Id);
    }
    public override void OnShowStart()
    {
        
    }
}
