/*
 * Detail panel for a single 技能, built like the 法宝 detail panel but with a 描述 field and 技能
 * operation codes. While enabled, it handles 详情_技能 replies by copying the reply's fields into
 * bindable properties, rebuilding the attribute list and showing the panel. Its buttons send
 * upgrade, equip, unequip or reset requests with the stored Id. OnStart must run before any reply
 * or button, because it finds the panel and creates the commands.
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

public class 技能详情视图 : BaseViewModel<技能详情视图>
{
	UIView _view;
	/// <summary>
	/// Replaced by each detail reply; all operation buttons send this value.
	/// </summary>
	public MongoDB.Bson.ObjectId Id;


	Color _颜色;
	string _描述;
	string _分类;
	string _名字;
	int _等级;
	bool _是否已装备;

	ICommand _升级按钮;
	ICommand _卸下按钮;
	int _消耗;
	ICommand _装备按钮;


	protected override void OnStart()
	{
		// Takes the first view with category 详情页 and name 技能详情; if none is found, the error is
		// logged and _view stays null.
		_view = UIView.database.FirstOrDefault(p => p.Id.Category == "详情页" && p.Id.Name == "技能详情");
		if (_view == null) Debug.LogErrorFormat("{0}页面丢失", GetType().Name);
		卸下按钮 = new DelegateCommand(On卸下按钮);
		装备按钮 = new DelegateCommand(On装备按钮);
		升级按钮 = new DelegateCommand(On升级按钮);
		关闭按钮 = new DelegateCommand(On关闭按钮);
		重置按钮 = new DelegateCommand(On重置按钮);
	}

	private void On重置按钮()
	{
		NetworkFactory.SendOperationEvent(OperationEventCode.技能一键重置, Id);
	}

	private void On装备按钮()
	{
		// Equip and unequip close the panel before sending; upgrade and reset keep it open for
		// further clicks.
		_view.Hide();
		NetworkFactory.SendOperationEvent(OperationEventCode.技能装备, Id);
	}

	private void On卸下按钮()
	{
		_view.Hide();
		NetworkFactory.SendOperationEvent(OperationEventCode.技能卸下, Id);
	}

	private void On升级按钮()
	{
		NetworkFactory.SendOperationEvent(OperationEventCode.技能升级, Id);
	}


	void OnEnable()
	{
		// Removed again in OnDisable, so a disabled panel ignores detail replies.
		NetworkFactory.AddSubEventListener(SubEventCode.详情_技能, On详情);
	}

	void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener(SubEventCode.详情_技能, On详情);
	}


	void On关闭按钮()
	{
		_view.Hide();
	}

	void On详情(EventData response)
	{
		GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.OBJECT_NAME, out string 名字);
		GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.CATEGORY, out string 分类);
		// Reads DESCRIPTION in addition to the fields the 法宝 detail handler reads.
		GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.DESCRIPTION, out string 描述);
		GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.LEVEL, out int 等级);
		GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.ISUSED, out bool 已装备);
		GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.QUALITYTYPE, out QualityTypeCode 品质);
		GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.ID, out MongoDB.Bson.ObjectId 唯一ID);
		GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.NumberToUpgrade, out int 消耗);
		this.消耗 = 消耗;
		this.Id = 唯一ID;
		this.名字 = 名字;
		this.分类 = 分类;
		this.等级 = 等级;
		this.是否已装备 = 已装备;
		this.描述 = 描述;
		this.颜色 = GameUtils.ToQualityColor(品质);
		// Emptied each time so the list shows only the current skill's attributes; an absent 提升的属性
		// entry leaves it empty.
		this.属性列表.Clear();

		if (GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.提升的属性, out System.Collections.IList 属性列表))
		foreach (Dictionary<byte, object> dic in 属性列表)
		{
			GameUtils.TryReadDic(dic, 1, out string 提升属性);
			GameUtils.TryReadDic(dic, 2, out string 提升量);
			this.属性列表.Add(new 人物界面视图.GainItemViewModel
			{
				Name = 提升属性,
				GainValue = 提升量,
			});
		}


		// The panel opens only after all fields are assigned.
		this._view.Show();
	}


	public Color 颜色  {
		get { return _颜色; }
		// Property names are passed as string literals here, so each literal must be kept equal to
		// its property's name when renaming.
		set { this.SetProperty (ref this._颜色, value, "颜色"); }
	}
	public string 描述  {
		get { return _描述; }
		set { this.SetProperty (ref this._描述, value, "描述"); }
	}
	public string 分类  {
		get { return _分类; }
		set { this.SetProperty (ref this._分类, value, "分类"); }
	}
	public string 名字  {
		get { return _名字; }
		set { this.SetProperty (ref this._名字, value, "名字"); }
	}
	public int 等级  {
		get { return _等级; }
		set { this.SetProperty (ref this._等级, value, "等级"); }
	}
	public bool 是否已装备  {
		get { return _是否已装备; }
		set { this.SetProperty (ref this._是否已装备, value, "是否已装备"); }
	}
	public ObservableList<人物界面视图.GainItemViewModel> 属性列表  { get; } = new ObservableList<人物界面视图.GainItemViewModel>();

	public ICommand 升级按钮  {
		get { return _升级按钮; }
		set { this.SetProperty (ref this._升级按钮, value, "升级按钮"); }
	}

	public ICommand 卸下按钮  {
		get { return _卸下按钮; }
		set { this.SetProperty (ref this._卸下按钮, value, "卸下按钮"); }
	}
	public int 消耗  {
		get { return _消耗; }
		set { this.SetProperty (ref this._消耗, value, "消耗"); }
	}
	public ICommand 装备按钮  {
		get { return _装备按钮; }
		set { this.SetProperty (ref this._装备按钮, value, "装备按钮"); }
	}
}
