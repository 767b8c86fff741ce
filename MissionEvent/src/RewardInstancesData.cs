/// <summary>
/// Holds one reward's id and three item arrays in Unity-serialized private fields, exposed through
/// plain get/set properties. Nothing here keeps the arrays the same length.
/// </summary>
[System.Serializable]
public class RewardInstancesData
{
	[UnityEngine.SerializeField]
	private string rewardid;
	[UnityEngine.SerializeField]
	private string[] itemidarray = new string[0];
	[UnityEngine.SerializeField]
	private string[] itemtypeenumarray = new string[0];
	[UnityEngine.SerializeField]
	private int[] amountarray = new int[0];

	public string Rewardid
	{
		get { return rewardid; }
		set { rewardid = value; }
	}

	public string[] Itemidarray
	{
		get { return itemidarray; }
		set { itemidarray = value; }
	}

	public string[] Itemtypeenumarray
	{
		get { return itemtypeenumarray; }
		set { itemtypeenumarray = value; }
	}

	public int[] Amountarray
	{
		get { return amountarray; }
		set { amountarray = value; }
	}
}
