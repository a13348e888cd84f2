/*
 * Lists the player's 法宝 items, split by equipped state. Showing the view sends a list request.
 * While the component is enabled, the 洪荒_法宝列表 reply rebuilds both observable lists and the
 * equipped count. Each item carries a command that requests details for that item by its Id.
 */
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class 法宝视图 : BaseViewModel<法宝视图>
{
	int _已激活数量;

	void OnEnable()
	{
		// Registration is paired with removal in OnDisable, so replies reach this handler only
		// while the component is enabled.
		NetworkFactory.AddSubEventListener(SubEventCode.洪荒_法宝列表, On洪荒_法宝列表);
	}

	void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_法宝列表, On洪荒_法宝列表);
	}

	protected override void OnStart()
	{

	}

	void On洪荒_法宝列表(ExitGames.Client.Photon.EventData response)
	{
		// Both lists are emptied first, so each reply replaces the previous contents; if the HAVE
		// entry is absent, both stay empty and the count becomes 0.
		this.已激活列表.Clear();
		this.未激活列表.Clear();

		if (GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.HAVE, out IList list))
		foreach (Dictionary<byte, object> dic in list)
		{
			// Return values are ignored, so an entry missing a field is still added with whatever
			// its out variable holds.
			GameUtils.TryReadDic(dic, (byte)ParameterCode.ID , out MongoDB.Bson.ObjectId oid);
			GameUtils.TryReadDic(dic, (byte)ParameterCode.CATEGORY, out string 分类);
			GameUtils.TryReadDic(dic, (byte)ParameterCode.OBJECT_NAME, out string 名字);
			GameUtils.TryReadDic(dic, (byte)ParameterCode.LEVEL, out int 等级);
			GameUtils.TryReadDic(dic, (byte)ParameterCode.ISUSED, out bool 已装备);
			GameUtils.TryReadDic(dic, (byte)ParameterCode.QUALITYTYPE, out QualityTypeCode 品质);
			var vm = new 法宝视图.ItemViewModel
			{
				Id = oid,
				分类 = 分类,
				名字 = 名字,
				等级=等级,
				品质=品质,
			};
			vm.颜色 = GameUtils.ToQualityColor(vm.品质);
			// The lambda captures this vm, so each item's button sends its own Id.
			vm.按钮 = new DelegateCommand(() => 点击按钮(vm));

			if (已装备)
			{
				this.已激活列表.Add(vm);
			}
			else
			{
				this.未激活列表.Add(vm);
			}
		}
		// Counts the equipped items: if 3 of 5 entries are flagged ISUSED, this becomes 3.
		this.已激活数量 = this.已激活列表.Count;
	}

	void 点击按钮(ItemViewModel vm)
	{
		NetworkFactory.SendOperationEvent(OperationEventCode.法宝详情, vm.Id);
	}


	public int 已激活数量
	{
		get { return _已激活数量; }
		set { SetProperty(ref _已激活数量, value, nameof(已激活数量)); }
	}

	public ObservableList<ItemViewModel> 已激活列表 { get; } = new ObservableList<ItemViewModel>();

	public ObservableList<ItemViewModel> 未激活列表 { get; } = new ObservableList<ItemViewModel>();

	public class ItemViewModel : BindableObject
	{
		public MongoDB.Bson.ObjectId Id;
		string _分类;
		public string 分类
		{
			get { return _分类; }
			set { SetProperty(ref _分类, value, nameof(分类)); }
		}

		Color _颜色;
		public Color 颜色
		{
			get { return _颜色; }
			set { SetProperty(ref _颜色, value, nameof(颜色)); }
		}

		string _名字;
		public string 名字
		{
			get { return _名字; }
			set { SetProperty(ref _名字, value, nameof(名字)); }
		}

		int _等级;
		public int 等级
		{
			get { return _等级; }
			set { SetProperty(ref _等级, value, nameof(等级)); }
		}
		int _拥有数量;
		public int 拥有数量
		{
			get { return _拥有数量; }
			set { SetProperty(ref _拥有数量, value, nameof(拥有数量)); }
		}

		int _升级需要数量;
		public int 升级需要数量
		{
			get { return _升级需要数量; }
			set { SetProperty(ref _升级需要数量, value, nameof(升级需要数量)); }
		}
		QualityTypeCode _品质;
		public QualityTypeCode 品质
		{
			get { return _品质; }
			set { SetProperty(ref _品质, value, nameof(品质)); }
		}
		ICommand _按钮;
		public ICommand 按钮
		{
			get { return _按钮; }
			set { SetProperty(ref _按钮, value, nameof(按钮)); }
		}
	}

	public override void OnShowStart()
	{
		Debug.LogFormat("洪荒_法宝列表A");
		// The reply is handled by On洪荒_法宝列表 only while the listener added in OnEnable is
		// registered.
		NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_法宝列表);
	}
}
