/*
 * Shows a mission's donation cost and sets the parent description's button to either a donate
 * label or a not-enough-currency warning. init must run first: it stores the settings, draws the
 * icon and amount in the normal state and then starts updateDonationCheck, which compares the
 * player's balance from SlotManager with the cost.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MissionDonationLogic : MonoBehaviour {
	public Image currencyIcon;
	public Text currencyAmount;
	public Sprite[] donationIcons;

	private MissionDescriptionLogic _descriptionParent;
	private DonationTypes _donationType;
	private int _donationValue;
	private MissionCanvasBgColorsConfig _missionBgColorsConfig;

	private bool _canDonate;

	public void init(MissionDescriptionLogic descriptionParent, MissionCanvasBgColorsConfig missionBgColorsConfig,
		DonationTypes type, int donationValue)
	{
		this._descriptionParent = descriptionParent;
        this._missionBgColorsConfig = missionBgColorsConfig;

		this._donationType = type;
		this._donationValue = donationValue;

		// The enum's integer value indexes donationIcons, so the array order must match
		// DonationTypes.
		this.currencyIcon.sprite = this.donationIcons[(int)(this._donationType)];
		this.currencyAmount.text = Constants.GetCultureLocalizedAmount(this._donationValue);
		this.currencyAmount.color = this._missionBgColorsConfig.textNormalColor;

		this._descriptionParent.buttonText.text = I2.Loc.ScriptLocalization.Get("General/Message_Donate");

		// Starting true matches the donate label just set, so the check restyles only when funds
		// fall short.
		this._canDonate = true;

		this.StartCoroutine(this.updateDonationCheck());
	}

	private IEnumerator updateDonationCheck()
	{
		// Types other than these two cases leave this false and get the warning state.
		bool canDonate = false;

		switch(this._donationType) {
			case DonationTypes.SoftCurrency: {
				canDonate = Singleton<SlotManager>.Instance.getCurrencyAmount(CurrencyTypes.SoftCurrency) >= this._donationValue;
				break;
			}

			case DonationTypes.HardCurrency: {
				canDonate = Singleton<SlotManager>.Instance.getCurrencyAmount(CurrencyTypes.HardCurrency) >= this._donationValue;
				break;
			}
		}

		// Example: balance 500 against cost 1000 gives false, switching to the warning color and
		// message.
		if(this._canDonate != canDonate) {
			this._canDonate = canDonate;

			if(this._canDonate) {
				this.currencyAmount.color = this._missionBgColorsConfig.textNormalColor;
				this._descriptionParent.buttonText.text = I2.Loc.ScriptLocalization.Get("General/Message_Donate");
			} else {
				this.currencyAmount.color = this._missionBgColorsConfig.textWarningColor;
				this._descriptionParent.buttonText.text = I2.Loc.ScriptLocalization.Get("Store/Message_NotEnoughSCDesc");
			}
		}

		// The check runs once per init and ends here without waiting a frame.
		yield break;
	}
}
