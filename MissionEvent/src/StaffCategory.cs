/// <summary>
/// Staff job. NONE stands for "any" and is the "All" tab; the values index the collection tabs and the icon arrays.
/// </summary>
public enum StaffCategory
{
	NONE,
	DOCTOR,
	NURSE,
	SURGEON,
	PARAMEDIC,
	AUXILIARY
}
