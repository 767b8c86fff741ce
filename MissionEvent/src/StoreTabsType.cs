/// <summary>
/// Store tabs; the value is the index of the tab toggle and of its content view.
/// </summary>
public enum StoreTabsType
{
	Departments,
	Consumables,
	Recruitment,
	Currencies,
	Upgrades
}
