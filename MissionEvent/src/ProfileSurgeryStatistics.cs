/// <summary>
/// Counts of completed, failed and grinding-completed surgeries.
/// </summary>
public class ProfileSurgeryStatistics
{
	public int completed					{ get; set; }
	public int failed 						{ get; set; }
	public int completedGrinding 			{ get; set; }
}
