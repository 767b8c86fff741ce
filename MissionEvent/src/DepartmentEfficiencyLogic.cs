/*
 * Drives the staff icons for each slot of a department's efficiency display. Each slot has an
 * efficiency image whose parent is shown or hidden with it, a rarity image coloured by rank, and
 * an energy notification image, all indexed by slot number. Init hides every slot, tints the
 * energy notifications according to the department logic type, and keeps slot 0's sprite as the
 * empty-slot default. ShowStaffIcon fills a slot, and HideStaffIcons closes a gap by moving later
 * slots down one place.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DepartmentEfficiencyLogic : MonoBehaviour
{
    [SerializeField] private List<Image> _efficiencySlotIcons = new List<Image>();
    [SerializeField] private List<Image> _staffRarityIcons = new List<Image>();
    [SerializeField] private List<Image> _staffEnergyNotification = new List<Image>();

    /// <summary>
    /// Sprite taken from slot 0 in Init and used to reset slots that no longer hold staff.
    /// </summary>
    private Sprite _defaultStaffTexture;
    /// <summary>
    /// HideStaffIcons does nothing until Init has run, because it needs _defaultStaffTexture.
    /// </summary>
    private bool isInitialized = false;

    public void Init(DepartmentLogicType departmentLogicType)
    {
        int total = _efficiencySlotIcons.Count;
        for (int i = 0; i < total; i++)
        {
            _efficiencySlotIcons[i].gameObject.SetActive(false);
            _efficiencySlotIcons[i].transform.parent.gameObject.SetActive(false);
        }

        Color defaultSlotColor = Color.white;

        // Energy regenerator departments get the full-energy colour; every other type gets the
        // empty-energy colour.
        if (departmentLogicType == DepartmentLogicType.EnergyRegenerator)
        {
            defaultSlotColor = Singleton<StaffInfoConfigManager>.Instance.EnergyFullForRegeneratorDepartment;
        }
        else
        {
            defaultSlotColor = Singleton<StaffInfoConfigManager>.Instance.EnergyEmptyForDepartment;
        }

        for (int i = 0, notificationTotal = _staffEnergyNotification.Count; i < notificationTotal; ++i)
        {
            _staffEnergyNotification[i].gameObject.SetActive(false);
            _staffEnergyNotification[i].color = defaultSlotColor;
        }

        // Slot 0's sprite at Init time becomes the empty-slot look; if it is unset, the default
        // stays null and an error is logged.
        if (total > 0)
        {
            if (_efficiencySlotIcons[0].sprite != null)
            {
                _defaultStaffTexture = _efficiencySlotIcons[0].sprite;
            }
            else
            {
                GameLog.LogError("Efficiency icon on slot 0 is not correctly assigned");
            }
        }

        isInitialized = true;
    }

    public void HideGroup()
    {
        this.gameObject.SetActive(false);
    }

    public void ShowGroup()
    {
        this.gameObject.SetActive(true);
    }

	public void ShowStaffIcon(int slotNumber, string staffEfficiencyIcon, AssetLoaderAsyncOperation assetLoader, StaffRank staffRank) {
		// The icon is loaded into the image through the asset loader, while the rank colour and
		// visibility are applied straight away.
		assetLoader.LoadAssetIntoImage(_efficiencySlotIcons[slotNumber], staffEfficiencyIcon, "None");
        _staffRarityIcons[slotNumber].color = Singleton<StaffInfoConfigManager>.Instance.GetColorForStaffRank(staffRank);
        ToggleStaffSlots(true, slotNumber);
    }

    public void ShowEmptyStaffIcon(int slotNumber)
    {
        ToggleStaffSlots(true, slotNumber);
    }

    /// <summary>
    /// Starting at slotNumber, each index below currentActiveStaffCount copies the sprite, colour
    /// and notification state from the next slot, and the remaining indices up to
    /// maxActiveStaffCount are reset to the default look. For example, with slotNumber 1, two staff
    /// left and a maximum of 3, slot 1 copies slot 2 and slot 2 is reset. Because index i + 1 is
    /// read, the lists must be longer than currentActiveStaffCount. Slot visibility is not changed.
    /// </summary>
    public void HideStaffIcons(int slotNumber, int currentActiveStaffCount, int maxActiveStaffCount)
    {
        if(!isInitialized)
        {
            return;
        }

        for (int i = slotNumber; i < maxActiveStaffCount; i++)
        {
            if(i < currentActiveStaffCount)
            {
                int nextSlot = i + 1;
                _efficiencySlotIcons[i].sprite = _efficiencySlotIcons[nextSlot].sprite;
                _staffRarityIcons[i].color = _staffRarityIcons[nextSlot].color;
                if(_staffEnergyNotification[nextSlot].gameObject.activeSelf)
                {
                    ShowStaffEnergyNotification(i);
                }
                else
                {
                    HideStaffEnergyNotification(i);
                }
            }
            else
            {
                _efficiencySlotIcons[i].sprite = _defaultStaffTexture;
                _staffRarityIcons[i].color = Singleton<StaffInfoConfigManager>.Instance.GetColorForStaffRank(StaffRank.NONE);
                HideStaffEnergyNotification(i);
            }
        }
    }

	public void ToggleAllSlotIcons(bool enable)
	{
		foreach(Image efficiencyIcon in _efficiencySlotIcons)
        {
			efficiencyIcon.gameObject.SetActive(enable);
			efficiencyIcon.transform.parent.gameObject.SetActive(enable);
		}
	}

    private void ToggleStaffSlots(bool enable, int slotToToggle)
    {
        _efficiencySlotIcons[slotToToggle].gameObject.SetActive(enable);
        _efficiencySlotIcons[slotToToggle].transform.parent.gameObject.SetActive(enable);
    }

    public void ShowStaffEnergyNotification(int slotToToggle)
    {
        ToggleStaffEnergyNofication(true, slotToToggle);
    }

    public void HideStaffEnergyNotification(int slotToToggle)
    {
        ToggleStaffEnergyNofication(false, slotToToggle);
    }

    private void ToggleStaffEnergyNofication(bool enable, int slotToToggle)
    {
        // Unassigned entries in the notification list are skipped, and SetActive is only called
        // when the state actually changes.
        if (_staffEnergyNotification[slotToToggle] == null) return;
        GameObject energyNotificationIcon = _staffEnergyNotification[slotToToggle].gameObject;

        if (energyNotificationIcon != null && energyNotificationIcon.activeSelf != enable)
        {
            energyNotificationIcon.SetActive(enable);
        }
    }
}
