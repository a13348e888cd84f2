/*
 * Registers a binding source under a name after removing any source already held under that name;
 * exceptions are logged, not rethrown.
 */
using Peppermint.DataBinding;
using System;
using UnityEngine;

public static class BindingHelper
{
    public static void AddSource(string name, object source)
	{
		try
		{
			var ret = BindingManager.Instance.GetSource(name);
			if (ret != null)
			{
				BindingManager.Instance.RemoveSource(ret);
			}
			BindingManager.Instance.AddSource(source, name);
		}
		catch (Exception e) { Debug.LogErrorFormat("ADD SOURCE ERROR: {0}", e.Message); };
	}
}
