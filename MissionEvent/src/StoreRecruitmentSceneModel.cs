/// <summary>
/// Carries what the recruitment scene reads: the reward, box rank, duplicate pick index, HUD and
/// store links, and a close callback. Construction sets the gacha scene index, and itemGivenIdx
/// starts at -1.
/// </summary>
public class StoreRecruitmentSceneModel : SceneModel {
	public StoreController storeController;
	public StoreSceneModel storeSceneModel;
	public HospitalMainViewController hospitalController;
	public RewardInstancesData rewardInstanceData;
	public GachaBoxesData gachaBoxData;
	public GachaRank gachaBoxRank = GachaRank.NORMAL;
	public int itemGivenIdx = -1;
	public bool isDuplicatedReward;
	public System.Action onCloseAction;
	public bool isGachaPurchase;
	public bool FromScoreScreen;

	public StoreRecruitmentSceneModel() : base() {
		this.sceneIndex = SceneIndexEnum.GachaScene;
	}
}
