/*
 * Holds one currency transaction record (id, amounts spent and collected, transaction id, version
 * and creation time) and renders it as a single text line.
 */
using System;
public class TransactionData
{
	public int id;
	public int currency_spent;
	public int currency_collected;
	public string transactionId;
	public int dmVersion;
	public string created_at;
	
	public TransactionData ()
	{

	}

	public TransactionData(int idx, int spent, int collected, string transactionId, int dmVersion)
	{
		id = idx;
		this.transactionId = transactionId;
		currency_spent = spent;
		currency_collected = collected;
		// Stamped from TimeManager when built this way; the empty constructor leaves created_at
		// null.
		created_at = Singleton<TimeManager>.Instance.CurrentTime.ToString();
		this.dmVersion = dmVersion;
	}

	public override string ToString()
	{
		return "Id: " + id.ToString() +", Spent: " + currency_spent.ToString() + 
			", Collected: " + currency_collected.ToString() + ", TransactionId: " + transactionId + ", DM Version: " + dmVersion + 
				", Created at: " + created_at;
	}
}
