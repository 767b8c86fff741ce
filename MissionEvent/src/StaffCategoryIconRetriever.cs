/*
 * Maps a StaffCategory to a sprite assigned in the Inspector. NONE and any unlisted value return
 * null, so callers must handle a missing icon.
 */
using UnityEngine;

public class StaffCategoryIconRetriever : MonoBehaviour
{
	[SerializeField] private Sprite _categoryNurseIcon;
	[SerializeField] private Sprite _categoryDoctorIcon;
	[SerializeField] private Sprite _categorySurgeonIcon;
	[SerializeField] private Sprite _categoryParamedicIcon;
	[SerializeField] private Sprite _categoryAuxiliaryIcon;

	public Sprite GetStaffIconForCategory(StaffCategory staffCat)
	{
		switch (staffCat)
		{
			case StaffCategory.NURSE:		return _categoryNurseIcon;
			case StaffCategory.DOCTOR:		return _categoryDoctorIcon;
			case StaffCategory.SURGEON:		return _categorySurgeonIcon;
			case StaffCategory.PARAMEDIC:	return _categoryParamedicIcon;
			case StaffCategory.AUXILIARY:	return _categoryAuxiliaryIcon;
			case StaffCategory.NONE:		return null;
			default:						return null;
		}
	}
}
