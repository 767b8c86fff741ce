/*
 * Data for the rank popup; the constructor ties it to the rank-up popup scene.
 */
using UnityEngine;

public class RankPopUpModel : PopUpModel
{
	public PlayerRankView.PlayerRankAndLevel CurrentPlayerRankAndLevel;
	public int CurrentReputation;
	public bool HasRankUp;
	public bool FromTallyScreen;
	
	public RankPopUpModel()
	{
		popUpIndex = PopUpSceneIndex.RankUpPopUpScene;
	}
}
