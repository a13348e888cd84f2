/*
 * Shows the 通天塔 floor ranking. Showing the view sends a ranking request. While the component is
 * enabled, each LIST entry in the reply is deserialized into a TowerFloorRankItem and copied into
 * an ItemList row holding rank, floor and player name.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Protocol;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class 排行视图 : BaseViewModel<排行视图>
{
	void OnEnable()
	{
		NetworkFactory.AddSubEventListener(SubEventCode.排行榜_通天塔排行榜, On排行榜_通天塔排行榜);
	}

	void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener(SubEventCode.排行榜_通天塔排行榜, On排行榜_通天塔排行榜);
	}

	protected override void OnStart()
	{

	}

	void On排行榜_通天塔排行榜(EventData response)
	{
		// Cleared before reading, so a reply without a LIST entry leaves the ranking empty instead
		// of showing stale rows.
		this.ItemList.Clear();

		Debug.LogFormat("排行");

		if (GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.LIST, out IList list) )
		{
			Debug.LogFormat("排行" + list.Count.ToString());
			foreach (Dictionary<byte, object> dic in list)
			{
				TowerFloorRankItem rankItem = new TowerFloorRankItem();
				// Fills the fresh rankItem from the raw dictionary; only Rank, Floor and
				// PlayerName are copied to the row.
				NetworkDataContract<TowerFloorRankItem>.Deserialize(dic, rankItem);
				var item = new ItemViewModel
				{
					名次 = rankItem.Rank,
					层数= rankItem.Floor,
					名字= rankItem.PlayerName
				};
				
				this.ItemList.Add(item);
			}
		}
	}

	public class ItemViewModel: BindableObject
	{
		string _名字;
		public string 名字
		{
			get { return _名字; }
			set { SetProperty(ref _名字, value, nameof(名字)); }
		}
		int _名次;
		public int 名次
		{
			get { return _名次; }
			set { SetProperty(ref _名次, value, nameof(名次)); }
		}
		int _层数;
		public int 层数
		{
			get { return _层数; }
			set { SetProperty(ref _层数, value, nameof(层数)); }
		}
		

	}

	public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();

	public override void OnShowStart()
	{
		Debug.LogFormat("排行榜_通天塔排行榜 onshowstart");
		// The reply is handled by On排行榜_通天塔排行榜 while the component is enabled.
		NetworkFactory.SendOperationEvent(OperationEventCode.排行榜_通天塔排行榜);
	}

}
