/*
 * Lists shop goods received from the server and sends an exchange request when a row's button is
 * pressed. OnShowStart sends the goods-list operation, and the reply handler registered in
 * OnEnable rebuilds ItemList. Each row's command then sends the exchange operation with that row's
 * integer Id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 商店视图 : BaseViewModel<商店视图>
{
    private string _角色名;
    public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel>();
    /// <summary>
    /// The listener exists only between OnEnable and OnDisable, which removes the same delegate.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_商店商品列表, On洪荒_商店商品列表);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_商店商品列表, On洪荒_商店商品列表);
    }

    private void On洪荒_商店商品列表(EventData response)
    {
        // The result of TryReadDic is ignored here; if key 1 is missing, list is null and the
        // foreach throws.
        GameUtils.TryReadDic(response.Parameters, 1, out IList list);
        // If a later element fails the dictionary cast, the list keeps only the rows added before
        // that element.
        ItemList.Clear();
        foreach (Dictionary<byte,object> dic in list)
        {
            var vm = new ItemViewModel();
            GameUtils.TryReadDic(dic, 0, out int id);
            GameUtils.TryReadDic(dic, 3, out string goodsName);
            GameUtils.TryReadDic(dic, 8, out int price);
            GameUtils.TryReadDic(dic, 7, out QualityTypeCode quality);
            vm.Id = id;
            vm.名字 = goodsName;
            vm.价格 = price;
            // Only the colour derived from quality is stored, and the quality itself is not kept
            // on the row.
            vm.颜色 =GameUtils.ToQualityColor(quality);
            // Captures this row's vm, so the exchange request carries that row's Id.
            vm.按钮 = new DelegateCommand(() => { 点击按钮(vm); });
            ItemList.Add(vm);
        }
        Debug.LogFormat("--------------On洪荒_商店商品列表"+ItemList.Count);
    }
    protected void 点击按钮(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_兑换商品,vm.Id);
    }

    protected override void OnStart()
    {
    }


    public class ItemViewModel : BindableObject
    {
        public int Id;
        private string _名字;
        private int _价格;
        private Color _颜色;
        private ICommand _按钮;

        public string 名字
        {
            get => _名字;
            set => SetProperty(ref _名字, value);
        }

        public int 价格
        {
            get => _价格;
            set => SetProperty(ref _价格, value);
        }

        public Color 颜色
        {
            get => _颜色;
            set => SetProperty(ref _颜色, value);
        }
        public ICommand 按钮
        {
            get => _按钮;
            set => SetProperty(ref _按钮, value);
        }
    }

    public string 角色名
    {
        get => _角色名;
        set => SetProperty(ref _角色名, value);
    }

    public override void OnShowStart()
    {
        Debug.LogFormat("元宝商城");
        
        // The list is requested each time the view is shown, and the reply replaces the previous
        // rows.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_商店商品列表);
    }
    
  
}
