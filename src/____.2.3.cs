/*
 * A bindable view model whose only state is the 角色名 string, raised through SetProperty; its
 * enable, disable, signal, start and show hooks are empty.
 */
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Peppermint.DataBinding;
using UnityEngine;

public class 模板视图 : BaseViewModel<模板视图>
{
	string _角色名;




	void OnEnable()
	{

	}

	void OnDisable()
	{

	}

	void OnSignal(Signal signal)
	{

	}

	protected override void OnStart()
	{

	}

	public string 角色名
	{
		get { return _角色名; }
		set { SetProperty(ref _角色名, value, nameof(角色名)); }
	}

	public override void OnShowStart()
	{

	}
}
