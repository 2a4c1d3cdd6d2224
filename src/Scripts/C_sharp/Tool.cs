/*
 * Base class for held items. Setting actif calls SetActifCallback only on a real change. Static
 * fields hold the three main tools, which GetMainTool returns.
 */
using UnityEngine;

public class Tool : MonoBehaviour
{
	private bool _actif;
	public static Fishrod fishrod;
	public static Crowbar crowbar;
	public static Telescope telescope;

	public bool actif
	{
		get
		{
			return _actif;
		}
		set
		{
			if (_actif != value)
			{
				_actif = value;
				SetActifCallback(value);
			}
		}
	}

	protected virtual void SetActifCallback(bool value)
	{

	}

	public virtual void ScrollWheel(float delta)
	{

	}

	public virtual void Use()
	{

	}

	public virtual void SpecialAction()
	{

	}

	public static Tool GetMainTool(MainTool mainTool)
	{
		switch (mainTool)
		{
			case MainTool.FishRod:
				return fishrod;
			case MainTool.CrowBar:
				return crowbar;
			case MainTool.Telescope:
				return telescope;
		}
		// Any other value falls back to the fishing rod.
		return fishrod;
	}
}
