/*
 * Holds a consumable's collected and spent counts, its last-use and effect-end times as Windows
 * file-time ticks, and an effect amount. Amount() derives the balance from the two counts, and
 * ToString shows both times as UTC dates.
 */
using System;

public class ConsumableDescriptor
{
	public int                  collected;
	public int                  spent;
	public long                 lastUsedFileTime;
	public long                 effectEndFileTime;

	/// <summary>
	/// Write-only: an int set here is stored in effectAmountFloat, so reads must use that property.
	/// </summary>
	public int					effectAmount
								{
		                        	set
									{
										this.effectAmountFloat = value;
									}
	                            }

	public float				effectAmountFloat { get; set; }

	public ConsumableDescriptor()
	{
		this.collected              = 0;
		this.spent                  = 0;
		this.lastUsedFileTime       = 0;
		this.effectEndFileTime      = 0;
		this.effectAmount           = 0;
		this.effectAmountFloat      = 0.0f;
	}

	/// <summary>
	/// effectAmountFloat is left at its default of 0 here.
	/// </summary>
	public ConsumableDescriptor(int collected, int spent, long lastUsedFileTime, long effectEndFileTime)
	{
		this.collected              = collected;
		this.spent                  = spent;
		this.lastUsedFileTime       = lastUsedFileTime;
		this.effectEndFileTime      = effectEndFileTime;
	}

	public override string ToString()
	{
		string result               = "Amount: " + Amount() + ", lastUsedTime: " + 
			                        DateTime.FromFileTimeUtc(lastUsedFileTime) + ", effectEnds: " +
			                        DateTime.FromFileTimeUtc(effectEndFileTime);
		return result;
	}

	public int Amount()
	{
		// For example, collected 5 and spent 2 give 3. The result goes negative if spent exceeds
		// collected.
		return this.collected - this.spent;
	}
}
