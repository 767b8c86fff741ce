/*
 * Fills one prerequisite row of the UI with a title, a progress slider, a completion check mark, a
 * "current/total" label and an icon. Initialize does all the setup. The icon comes from the given
 * sprite if there is one, and otherwise is loaded asynchronously from a path and bundle.
 * IsInitialized reports false while that load is still pending.
 */
using UnityEngine;
using UnityEngine.UI;

public class DepartmentPrerequisiteDataLogic : MonoBehaviour
{
    [SerializeField] private Text PrerequisiteTitle;
    [SerializeField] private Slider PrerequisiteProgress;
    [SerializeField] private GameObject PrerequisiteIsCompletedCheck;
    [SerializeField] private Text PrerequisiteRequiredAmount;
    [SerializeField] private Image PrerequisiteIcon;
    [SerializeField] private AssetLoaderAsyncOperation AsyncLoader;

    private const string c_requiredValueSeparator = "/";

    public void Initialize(int prerequisiteCurrentValue, int prerequisiteTotalValue, string prerequisiteName, Sprite prerequisiteImageTexture = null, string prerequisiteImagePath = "", string prerequisiteImageBundle = "")
    {
        PrerequisiteTitle.text = prerequisiteName;
        bool isDone = false;

        // Reaching or passing the total counts as done, and the label then shows the total as the
        // current value. For example, 7 of 5 shows a full slider and "5/5".
        if (prerequisiteCurrentValue >= prerequisiteTotalValue)
        {
            isDone = true;
        }

        if (isDone)
        {
            PrerequisiteProgress.value = 1;
            PrerequisiteIsCompletedCheck.SetActive(true);
        }
        else
        {
            // This branch runs only when current is below total. For example, 3 of 4 sets the
            // slider to 0.75.
            PrerequisiteProgress.value = (float)prerequisiteCurrentValue / (float)prerequisiteTotalValue;
            PrerequisiteIsCompletedCheck.SetActive(false);
        }

        int reqValueToShow = isDone ? prerequisiteTotalValue : prerequisiteCurrentValue;

        PrerequisiteRequiredAmount.text = Constants.GetCultureLocalizedAmount(reqValueToShow) + c_requiredValueSeparator + Constants.GetCultureLocalizedAmount(prerequisiteTotalValue);

        if (prerequisiteImageTexture != null)
        {
            PrerequisiteIcon.sprite = prerequisiteImageTexture;
        }
        else if (!string.IsNullOrEmpty(prerequisiteImagePath))
        {
            // A loader is added on demand when none was assigned in the Inspector, so a later
            // IsInitialized call can see it.
            if (AsyncLoader == null)
            {
                AsyncLoader = this.gameObject.AddComponent<AssetLoaderAsyncOperation>();
            }
            AsyncLoader.LoadAssetIntoImage(PrerequisiteIcon, prerequisiteImagePath, prerequisiteImageBundle);
        }
    }

    public bool IsInitialized()
    {
        // With no loader, because a sprite was given or there was no path, the row counts as ready
        // at once.
        if (AsyncLoader != null && !AsyncLoader.ImageIsLoaded)
        {
            return false;
        }
        return true;
    }
}
