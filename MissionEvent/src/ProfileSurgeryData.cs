/// <summary>
/// Record of one surgery run: mission, type, outcome flags, timing, errors and performance ratios
/// as properties, plus score breakdown and final reputation as fields.
/// </summary>
public class ProfileSurgeryData
{
	public string missionId					{ get; set; }
	public OperationTypes type				{ get; set; }
	public int difficulty					{ get; set; }
	public bool failed 						{ get; set; }
	public bool fromGrinding 				{ get; set; }	
	public float time     					{ get; set; }
	public float timeLeft					{ get; set; }
	public int finishLifePoints 			{ get; set; }
	public int errors 	  					{ get; set; }
	public float speed 	  					{ get; set; }
	public float accuracy 					{ get; set; }
	public float efficiency  				{ get; set; }
	public int initialScore;
	public int lifePointsFinalScore;
	public int timeFinalScore;
	public int mistakesFinalScore;
	public int finalScore;
	public int reputationFinal;
}
