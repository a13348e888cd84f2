/*
 * Detail panel for a single 法宝. While enabled, it listens for 详情_法宝 replies. Each reply copies
 * name, category, level, equipped flag, quality colour, cost and Id into bindable properties,
 * rebuilds the gained-attribute list and shows the panel. Its buttons send upgrade, equip, unequip
 * or reset operations carrying the stored Id; equip, unequip and close hide the panel. OnStart
 * must run first, since it finds the panel and creates the commands.
 */
using System.Collections.Generic;
using System.Linq;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using UnityEngine;
using Random = UnityEngine.Random;

public class 法宝详情视图 : BaseViewModel<法宝详情视图>
{
	UIView _view;
	/// <summary>
	/// Set by each detail reply and sent by every button, so the buttons act on the most recently
	/// shown item.
	/// </summary>
	public MongoDB.Bson.ObjectId Id;


	Color _颜色;
	string _分类;
	string _名字;
	int _等级;
	int _拥有数量;
	int _升级需要数量;
	bool _是否已装备;

	ICommand _升级按钮  ;
	int _消耗;
	ICommand _装备按钮  ;
	ICommand _卸下按钮  ;



	protected override void OnStart()
	{
		// Matched by category 详情页 and name 法宝详情; a miss is only logged.
		_view = UIView.database.FirstOrDefault(p => p.Id.Category == "详情页" && p.Id.Name == "法宝详情");
		if (_view == null) Debug.LogErrorFormat("{0}页面丢失", GetType().Name);
		卸下按钮 = new DelegateCommand(On卸下按钮);
		装备按钮 = new DelegateCommand(On装备按钮);
		升级按钮 = new DelegateCommand(On升级按钮);
		关闭按钮 = new DelegateCommand(On关闭按钮);
		重置按钮 = new DelegateCommand(On重置按钮);
	}

	private void On重置按钮()
	{
		NetworkFactory.SendOperationEvent(OperationEventCode.法宝一键重置, Id);
	}

	private void On卸下按钮()
	{
		// The panel is hidden before the operation is sent; upgrade and reset leave it open.
		_view.Hide();
		NetworkFactory.SendOperationEvent(OperationEventCode.法宝卸下, Id);
	}

	private void On装备按钮()
	{
		_view.Hide();
		NetworkFactory.SendOperationEvent(OperationEventCode.法宝装备, Id);
	}

	private void On升级按钮()
	{
		NetworkFactory.SendOperationEvent(OperationEventCode.法宝升级, Id);
	}


	void OnEnable()
	{
		NetworkFactory.AddSubEventListener(SubEventCode.详情_法宝, On详情);
	}

	void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener(SubEventCode.详情_法宝, On详情);
	}


	void On关闭按钮()
	{
		_view.Hide();
	}

	void On详情(EventData response)
	{
		// Return values are ignored; each field takes what its out variable holds after reading
		// the top-level reply parameters.
		GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.OBJECT_NAME, out string 名字);
		GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.CATEGORY, out string 分类);
		GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.LEVEL, out int 等级);
		GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.ISUSED, out bool 已装备);
		GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.QUALITYTYPE, out QualityTypeCode 品质);
		GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.ID, out MongoDB.Bson.ObjectId 唯一ID);
		GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.NumberToUpgrade, out int 消耗);
		this.消耗 = 消耗;
		UnityEngine.Debug.LogFormat("isUsed="+ 已装备.ToString());
		this.Id = 唯一ID;
		this.名字 = 名字;
		this.分类 = 分类;
		this.等级 = 等级;
		this.是否已装备 = 已装备;
		// Quality is not stored, only converted to a colour.
		this.颜色 = GameUtils.ToQualityColor(品质);
		// Cleared on every reply so that attributes of a previously shown item do not remain.
		this.属性列表.Clear();

		if (GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.提升的属性, out System.Collections.IList 属性列表))
			foreach (Dictionary<byte, object> dic in 属性列表)
			{
				// Key 1 fills Name and key 2 fills GainValue, both read as strings.
				GameUtils.TryReadDic(dic, 1, out string 提升属性);
				GameUtils.TryReadDic(dic, 2, out string 提升量);
				this.属性列表.Add(new 人物界面视图.GainItemViewModel
				{
					Name = 提升属性,
					GainValue = 提升量,
				});
			}
		// Shown only after every property and the list are filled.
		this._view.Show();
	}

	public Color 颜色
	{
		get { return _颜色; }
		set { SetProperty(ref this._颜色, value, nameof(颜色)); }
	}
	public string 分类
	{
		get { return _分类; }
		set { SetProperty(ref this._分类, value, nameof(分类)); }
	}
	public string 名字
	{
		get { return _名字; }
		set { SetProperty(ref this._名字, value, nameof(名字)); }
	}
	public int 等级
	{
		get { return _等级; }
		set { SetProperty(ref this._等级, value, nameof(等级)); }
	}
	public int 拥有数量
	{
		get { return _拥有数量; }
		set { SetProperty(ref this._拥有数量, value, nameof(拥有数量)); }
	}
	public int 升级需要数量
	{
		get { return _升级需要数量; }
		set { SetProperty(ref this._升级需要数量, value, nameof(升级需要数量)); }
	}
	public bool 是否已装备
	{
		get { return _是否已装备; }
		set { SetProperty(ref this._是否已装备, value, nameof(是否已装备)); }
	}
	public ObservableList<人物界面视图.GainItemViewModel> 属性列表 { get; } = new ObservableList<人物界面视图.GainItemViewModel>();

	public ICommand 升级按钮
	{
		get { return _升级按钮; }
		set { SetProperty(ref this._升级按钮, value, nameof(升级按钮)); }
	}
	public int 消耗
	{
		get { return _消耗; }
		set { SetProperty(ref _消耗, value, nameof(消耗)); }
	}
	public ICommand 装备按钮
	{
		get { return _装备按钮; }
		set { SetProperty(ref _装备按钮, value, nameof(装备按钮)); }
	}
	public ICommand 卸下按钮
	{
		get { return _卸下按钮; }
		set { SetProperty(ref this._卸下按钮, value, nameof(卸下按钮)); }
	}
}
