using UnityEngine;

public class GachaBaseCardLogic : MonoBehaviour
{
	#region Protected Variables
	protected bool _hasFlippedCard;

	[SerializeField]
	protected Animator _currencyAnimator;

	///<summary>
	/// This asset bundle setting gives the card flexibility to retrieve assets from a specific asset bundle
	///</summary>
	[Tooltip("For the case when the assets must be retrieved from an asset bundle")]
	[SerializeField]
	protected string _assetBundleName = "None";

	///<summary>
	/// This path setting gives the card flexibility to retrieve assets from a specific path into the Resources folder
	///</summary>
	[Tooltip("For the case when the assets must be retrieved from a specific path in the resources folder")]
	[SerializeField]
	protected string _pathToAsset = string.Empty;
	#endregion

	#region Public Methods
	/// <summary>
	/// Does nothing when no animator is assigned, so cards without currency animation accept the
	/// call.
	/// </summary>
	public virtual void ToggleAnimation(bool enable)
	{
		if(_currencyAnimator != null)
		{
			_currencyAnimator.enabled = enable;
		}
	}

	/// <summary>
	/// Flips at most once. Without an animator, the sound does not play, the flag stays unset, and
	/// a later call can still flip.
	/// </summary>
	public virtual void SetCardFlip()
	{
		if(_hasFlippedCard)
		{
			return;
		}

		if(_currencyAnimator != null)
		{
			// Sound plays before the trigger so the reveal audio starts with the flip animation.
			Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.GachaCardReveal, false, AudioEventsType.None, false, false);
			_currencyAnimator.SetTrigger("cardSelected");

			// Set only after the trigger fires, so repeated selections cannot replay the sound or
			// the animation.
			_hasFlippedCard = true;
		}
	}
	#endregion
}
