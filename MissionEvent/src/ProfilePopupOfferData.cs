/// <summary>
/// Tracks one popup offer: its number, id, cycle and start and end times in ticks come from the
/// constructor, while the staff and consumable purchase flags start false.
/// </summary>
public class ProfilePopupOfferData
{
	public ProfilePopupOfferData(int offerN, string offer, long startTimeT, long endTimeT, int currentC)
	{
		offerNumber = offerN;
		offerId = offer;
		startTimeTicks = startTimeT;
		endTimeTicks = endTimeT;
		currentCycle = currentC;
		boughtStaff = false;
		boughtConsumable = false;
	}

	public int offerNumber { get; set; }

	public string offerId { get; set; }

	public bool boughtStaff { get; set; }

	public bool boughtConsumable { get; set;  }

	public long startTimeTicks { get; set; }
	
	public long endTimeTicks { get; set; }

	public int currentCycle { get; set; }
}
