/*
 * Routed event data that carries the selected TabItem, set at construction and replaceable through
 * SetTabItem.
 */
using System.Windows;
using System.Windows.Controls;

public sealed class TabSelectedEventArgs : RoutedEventArgs
{
	private TabItem _tabItem;

	public TabSelectedEventArgs(TabItem tabItem)
	{
		SetTabItem(tabItem);
	}

	public TabItem GetTabItem()
	{
		return _tabItem;
	}

	public void SetTabItem(TabItem tabItem)
	{
		_tabItem = tabItem;
	}
}
