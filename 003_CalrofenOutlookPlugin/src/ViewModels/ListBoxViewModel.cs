/*
 * Wraps one LinkedTeam as a selectable list entry, and IsSelected raises a change notice only when
 * its value actually changes.
 */
using System.Runtime.CompilerServices;
using Caliburn.Micro;
using Calrofen.OutlookPlugin.ClientApi;

namespace Calrofen.OutlookPlugin.ViewModels;

public class ListBoxViewModel : PropertyChangedBase
{
	bool isSelected;

	public ListBoxViewModel(LinkedTeam linkedTeam)
	{
		Team = linkedTeam;
	}

	public bool IsSelected
	{
		get => isSelected;
		set
		{
			if (value != isSelected)
			{
				isSelected = value;
				NotifyOfPropertyChange(() => IsSelected);
			}
		}
	}

	/// <summary>
	/// A team named "Sales" with email "E" is shown as "Sales (E)".
	/// </summary>
	public string TeamName => Team.Name + " (" + Team.Email + ")";
	public int TeamId => Team.Id;
	public LinkedTeam Team { get; }
}
