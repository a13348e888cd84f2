/*
 * Shows a list of 羁绊 items received from the server. OnShowStart sends the 洪荒_羁绊 operation with no
 * arguments. While the component is enabled, the reply arrives as the 洪荒_羁绊列表 sub-event, and
 * On洪荒_羁绊列表 turns it into ItemViewModel rows in ItemList. Each row carries its own command that
 * calls 点击按钮 with that row.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 羁绊视图 : BaseViewModel<羁绊视图>
{
    /// <summary>
    /// The listener is registered only between OnEnable and OnDisable, so a list event that arrives
    /// while this component is disabled is not applied.
    /// </summary>
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_羁绊列表, On洪荒_羁绊列表);
    }
    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_羁绊列表, On洪荒_羁绊列表);
    }
    protected override void OnStart()
    {



    }

    void On洪荒_羁绊列表(EventData response)
    {
        // The list is cleared first, so every reply replaces the whole list. A reply without a
        // List parameter leaves ItemList empty.
        ItemList.Clear();
        if (GameUtils.TryReadDic(response.Parameters, ParameterKey.List, out IList list))
        {
            // Each element is cast to Dictionary<byte, object>, so an element of any other type
            // makes the loop throw.
            foreach (Dictionary<byte, object> item in list)
            {
                // The return values of these reads are not checked, so an item is added whatever
                // they yield. The id is read under key 1 and the quality under key 100 instead of
                // ParameterKey members.
                GameUtils.TryReadDic(item, 1, out short id);
                GameUtils.TryReadDic(item, ParameterKey.ListItemType, out string 分类);
                GameUtils.TryReadDic(item, ParameterKey.ListItemName, out string 名字);
                GameUtils.TryReadDic(item, ParameterKey.ListItemLevel, out int 等级);
                GameUtils.TryReadDic(item, ParameterKey.ListItemOwnedNumber, out int 拥有数量);
                GameUtils.TryReadDic(item, ParameterKey.ListItemNeededNumber, out int 升级需要数量);
                GameUtils.TryReadDic(item, 100, out QualityTypeCode 品质);

                var vm = new ItemViewModel { Id = id, 分类 = 分类, 名字 = 名字, 等级 = 等级, 拥有数量 = 拥有数量, 升级需要数量 = 升级需要数量, 品质 = 品质 };
                // The lambda captures the vm declared inside the loop body, so each command acts
                // on its own row rather than on the last row built.
                vm.按钮 = new DelegateCommand(() =>
                {
                    点击按钮(vm);
                });

                ItemList.Add(vm);
            }
        }
    }

    void 点击按钮(ItemViewModel vm)
    {
        冒泡消息视图.ShowMessage("开发中" + vm.名字);

    }

    #region Model
    public class ItemViewModel : BindableObject
    {
        public short Id;

        string _分类;
        string _名字;
        int _等级;
        int _拥有数量;
        int _升级需要数量;
        QualityTypeCode _品质;
        ICommand _按钮;

        public string 分类 { get { return _分类; } set { SetProperty(ref _分类, value, nameof(分类)); } }
        public string 名字 { get { return _名字; } set { SetProperty(ref _名字, value, nameof(名字)); } }
        public int 等级 { get { return _等级; } set { SetProperty(ref _等级, value, nameof(等级)); } }
        public int 拥有数量 { get { return _拥有数量; } set { SetProperty(ref _拥有数量, value, nameof(拥有数量)); } }
        public int 升级需要数量 { get { return _升级需要数量; } set { SetProperty(ref _升级需要数量, value, nameof(升级需要数量)); } }
        public QualityTypeCode 品质 { get { return _品质; } set { SetProperty(ref _品质, value, nameof(品质)); } }
        public ICommand 按钮 { get { return _按钮; } set { SetProperty(ref _按钮, value, nameof(按钮)); } }
    }

    #endregion

    /// <summary>
    /// The list is created once, and handlers only clear and refill it, so bindings keep pointing
    /// at the same instance.
    /// </summary>
    public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();

    public override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_羁绊, new object[] { });
    }
}
