/*
 * A map variant that adds no locations. After the base show, it also shows each Location button
 * whose "MAP"-prefixed variable is set.
 */
using System;
using UnityEngine;
public class Map1 : Map 
{
	protected override void SetLocations()
	{
	}
	public override void Show(bool show, bool attenuate = true)
	{
		base.Show(show, true);
		
		foreach(var item in GetComponentsInChildren<UISpeedButton>())
		{
			if(item.name.Contains("Location") && Main.instance.VariablesFind(Utils.GetHashPositive("MAP" + item.name.ToUpper())))
			{
				GetControl(item.name).Show(true, true);
			}
		}		
	}
}
