/*
 * Shows a reward screen for a completed mission. Either ShowPrize overload sets the reward visual:
 * one uses a sprite on the icon image, the other spawns a copy of a prefab under that image. Both
 * store the continue callback and start the sunburst spin, then hand off to SetStaticDescription,
 * which fills the localized texts and activates the screen. Init only hides the screen. The
 * continue button runs the stored callback if there is one, otherwise it hides the screen itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using MissionEvent;

public class MissionCompleteScreenLogic : MonoBehaviour
{
    [SerializeField]
    private Image _rewardIconImage = null;
    
    [SerializeField]
    private Text _rewardTitleText = null;

    [SerializeField]
    private Text _rewardAmountText = null;

    [SerializeField]
    private Text _rewardAmountPrefix = null;

    [SerializeField]
    private Text _rewardMissionNameText = null;

    [SerializeField]
    private Text _rewardMissionDescText = null;

	[SerializeField]
	private GameObject _sunburstObj = null;

    private Action _buttonAction = null;

	[SerializeField]
	private float _sunburstSpinLoopTime = 3.0f;

	/// <summary>
	/// Set once the looping tween is started and never cleared, so later prizes reuse the same spin
	/// instead of stacking tweens on the sunburst.
	/// </summary>
	private bool _sunburstIsAnimated = false;

	/// <summary>
	/// Prefab copy made by the GameObject overload of ShowPrize; it is destroyed before a new
	/// visual replaces it.
	/// </summary>
	private GameObject _spawnedRewardObj = null;
  
  	public void Init(MissionMainSceneController controller)
  	{
		gameObject.SetActive(false);
  	}

	#region Prize Screen Texts
	private void StartSunburstAnimation()
	{
		if (!_sunburstIsAnimated)
		{
			LeanTween.rotate(_sunburstObj, new Vector3(0, 0, 180), _sunburstSpinLoopTime).setLoopType(LeanTweenType.linear);
			_sunburstIsAnimated = true;
		}
	}

    /// <summary>
    /// The title is always passed through localization, while an empty or null subtitle or
    /// description becomes an empty text. When showAmount is false both the amount and its prefix
    /// are cleared. When it is true only the amount is written, so the prefix keeps its current
    /// text.
    /// </summary>
    private void SetStaticDescription(string title, string subtitle, string description, int amount, bool showAmount)
	{
        _rewardTitleText.text = I2.Loc.ScriptLocalization.Get(title);

        _rewardMissionNameText.text = string.IsNullOrEmpty(subtitle) ? string.Empty : I2.Loc.ScriptLocalization.Get(subtitle);

        _rewardMissionDescText.text = string.IsNullOrEmpty(description) ? string.Empty : I2.Loc.ScriptLocalization.Get(description);

        if (showAmount)
        { 
            _rewardAmountText.text = Constants.GetCultureLocalizedAmount(amount);
        }
        else
        {
            _rewardAmountText.text = string.Empty;
            _rewardAmountPrefix.text = string.Empty;
        }

        gameObject.SetActive(true);
    }

    public void ShowPrize(string title, string subtitle, string description, Sprite rewardIcon, Action buttonAction, int amount, bool showAmount)
    {
        _buttonAction = buttonAction;

		StartSunburstAnimation();

        if (rewardIcon != null)
        { 
            _rewardIconImage.sprite = rewardIcon;
            _rewardIconImage.enabled = true;
            // A sprite prize replaces any prefab spawned by an earlier prize. Nothing here changes
            // when rewardIcon is null, so the previous visual stays.
            if (_spawnedRewardObj != null)
            {
                Destroy(_spawnedRewardObj);
            }
        }
        
        SetStaticDescription(title, subtitle, description, amount, showAmount);
    }

    public void ShowPrize(string title, string subtitle, string description, GameObject rewardObject, Action buttonAction, int amount, bool showAmount)
    {
        _buttonAction = buttonAction;

		StartSunburstAnimation();

        if (rewardObject != null)
        {
            // The spawned prefab takes the icon's place, so the icon sprite is hidden rather than
            // drawn behind it.
            _rewardIconImage.enabled = false;

            if (_spawnedRewardObj != null)
            {
                Destroy(_spawnedRewardObj);
            }

            GameObject rewardImageObj = GameObject.Instantiate(rewardObject);
            _spawnedRewardObj = rewardImageObj;
            // Passing false keeps the prefab's local layout relative to the icon transform instead
            // of its world position.
            rewardImageObj.transform.SetParent(_rewardIconImage.transform, false);
        }

        SetStaticDescription(title, subtitle, description, amount, showAmount);
    }

    public void LoadImage( string imagePath, string imageBundle)
    {
        // A new loader component is added on every call, and it fills the icon image itself.
        AssetLoaderAsyncOperation trophyLoader = gameObject.AddComponent<AssetLoaderAsyncOperation>();
        
        trophyLoader.LoadAssetIntoImage(_rewardIconImage, imagePath, imageBundle);
    }
    #endregion

	#region Prize Screen Button
    public void OnContinueClick()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonClaim, false);

        // A supplied callback is then responsible for closing the screen, because this method only
        // hides it when no callback is set.
        if (_buttonAction != null)
        {
            _buttonAction();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
	#endregion
}
