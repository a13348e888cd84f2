/*
 * Keeps a bindable list of the player's 神魂 entries in step with the server. While the component is
 * enabled it listens for the 发送玩家神魂列表 sub-event. Each time the view starts showing, OnShowStart
 * requests the list, and the reply handler rebuilds ItemList from the reply. Every row carries a
 * command that sends a 神魂合成 operation with that row's Id.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 神魂视图 : BaseViewModel<神魂视图>
{
    public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.发送玩家神魂列表, On洪荒_神魂列表);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.发送玩家神魂列表, On洪荒_神魂列表);
    }

    protected override void OnStart()
    {
    }

    private void On洪荒_神魂列表(EventData response)
    {
        // The list is cleared before parsing, so each reply fully replaces the rows; if parameter
        // 1 cannot be read, the view is left empty.
        ItemList.Clear();
        IList list;
        if (GameUtils.TryReadDic(response.Parameters, 1, out list))
        {
            // The foreach casts each element to Dictionary<byte, object>; an element of another
            // type throws InvalidCastException and stops the rebuild part way through.
            foreach (Dictionary<byte, object> dic in list)
            {
                ObjectId id;
                // The read results are not checked, and key 1 is never read in an entry; a field
                // the entry lacks gets whatever value the helper leaves in the out variable.
                GameUtils.TryReadDic(dic, 0, out id);
                string s_分类;
                GameUtils.TryReadDic(dic, 2, out s_分类);
                string s_名字;
                GameUtils.TryReadDic(dic, 3, out s_名字);
                int i_等级;
                GameUtils.TryReadDic(dic, 4, out i_等级);

                int i_拥有数量;
                GameUtils.TryReadDic(dic, 5, out i_拥有数量);
                int i_升级需要数量;
                GameUtils.TryReadDic(dic, 6, out i_升级需要数量);
                QualityTypeCode q_品质;
                GameUtils.TryReadDic(dic, 7, out q_品质);
                ItemViewModel vm = new ItemViewModel
                {
                    Id = id,
                    分类 = s_分类,
                    名字 = s_名字,
                    等级 = i_等级,
                    拥有数量 = i_拥有数量,
                    升级需要数量 = i_升级需要数量,
                    品质 = q_品质,
                    颜色 = Color.red,
                };
                // This replaces the red set in the initializer with the colour for the item's
                // quality.
                vm.颜色 = GameUtils.ToQualityColor(q_品质);
                // vm is declared inside the loop, so each lambda captures its own row and that
                // row's button sends that row's Id.
                vm.按钮 = new DelegateCommand(() => { 点击按钮(vm); });
                ItemList.Add(vm);
            }
        }
    }

    private void 点击按钮(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.神魂合成, vm.Id);
    }

    public override void OnShowStart()
    {
        Debug.LogFormat($"请求神魂列表");
        NetworkFactory.SendOperationEvent(OperationEventCode.获取神魂背包);
    }

    /// <summary>
    /// Row model for one entry; every property setter goes through SetProperty so bound widgets
    /// update, but Id is a plain field and raises no change notice.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;
        private Color _颜色;

        public Color 颜色
        {
            get => _颜色;
            set => SetProperty(ref _颜色, value);
        }

        private string _分类;

        public string 分类
        {
            get => _分类;
            set => SetProperty(ref _分类, value);
        }

        private string _名字;

        public string 名字
        {
            get => _名字;
            set => SetProperty(ref _名字, value);
        }

        private int _等级;

        public int 等级
        {
            get => _等级;
            set => SetProperty(ref _等级, value);
        }

        private int _拥有数量;

        public int 拥有数量
        {
            get => _拥有数量;
            set => SetProperty(ref _拥有数量, value);
        }

        private int _升级需要数量;

        public int 升级需要数量
        {
            get => _升级需要数量;
            set => SetProperty(ref _升级需要数量, value);
        }

        private QualityTypeCode _品质;

        public QualityTypeCode 品质
        {
            get => _品质;
            set => SetProperty(ref _品质, value);
        }

        private ICommand _按钮;

        public ICommand 按钮
        {
            get => _按钮;
            set => SetProperty(ref _按钮, value);
        }
    }
}
