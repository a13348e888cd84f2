/*
 * Shows a list of items fetched from the server and lets the player send an upgrade request for
 * one of them. OnShowStart sends the list operation, and the reply arrives through the sub-event
 * handler registered in OnEnable. That handler rebuilds ItemList from the payload, one
 * ItemViewModel per entry. Each item's button command sends the upgrade operation carrying that
 * item's ObjectId. ItemList is the state shared between the handler and the bound UI.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 修行视图 : BaseViewModel<修行视图>
{
    public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();

    /// <summary>
    /// The handler is attached only while the component is enabled, and OnDisable removes the same
    /// delegate, so each enable pairs with one removal.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_修行列表, On洪荒_修行列表);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_修行列表, On洪荒_修行列表);
    }


    protected override void OnStart()
    {
    }


    private void On洪荒_修行列表(EventData response)
    {

        // Cleared first, so a reply without key 1 leaves the list empty instead of showing the
        // previous entries.
        ItemList.Clear();
        if (GameUtils.TryReadDic(response.Parameters, 1, out IList list))
        {
            // foreach casts each element to Dictionary<byte,object>; an element of any other type
            // throws InvalidCastException.
            foreach (Dictionary<byte,object> dic in list)
            {
                // Return values are not checked, so a field whose key is absent keeps whatever
                // TryReadDic leaves in its out variable.
                GameUtils.TryReadDic(dic, 0, out ObjectId id);
                GameUtils.TryReadDic(dic, 3, out string name);
                GameUtils.TryReadDic(dic, 10, out string description);
                GameUtils.TryReadDic(dic, 4, out int level);
                GameUtils.TryReadDic(dic, 7, out QualityTypeCode quality);
                GameUtils.TryReadDic(dic, 19, out int count);

                // Two specific server names are replaced by other display labels; every other name
                // is shown unchanged.
                if (name == "法防")
                {
                    name = "血量";
                }else if (name == "物防")
                {
                    name = "防御";
                }

                var vm = new ItemViewModel()
                {
                    Id = id,
                    名字 = name,
                    描述 = description,
                    等级 = level,
                    品质 = quality,
                    颜色 = Color.red,
                    消耗 = count
                };
                // The displayed colour is derived from the item quality through
                // GameUtils.ToQualityColor.
                vm.颜色 = GameUtils.ToQualityColor(quality);
                // The lambda captures this iteration's vm, so each button sends its own item's Id.
                vm.按钮 = new DelegateCommand(() => { 点击按钮(vm); });
                ItemList.Add(vm);
            }
        }
        
    }


    /// <summary>
    /// One bindable row; every setter goes through SetProperty so the bound UI is notified when a
    /// value changes.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;
        
        private Color _颜色;
        private string _分类;
        private string _名字;
        private string _描述;
        private int _等级;
        private int _消耗;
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

        public string 描述
        {
            get => _描述;
            set => SetProperty(ref _描述, value);
        }

        public int 等级
        {
            get => _等级;
            set => SetProperty(ref _等级, value);
        }

        public int 消耗
        {
            get => _消耗;
            set => SetProperty(ref _消耗, value);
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
        // Only the Id is sent, and the row is not changed locally after the request.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_升级修行,vm.Id);
    }
    public override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_修行列表);
    }
}
