/*
 * Shows one required research resource: its icon, the needed amount, and an Unavailable animation
 * when the player holds too little. Init subscribes to SlotManager's player data change event and
 * OnDestroy unsubscribes, with the owned amount recomputed on each change. A click while short
 * opens a pop-up listing every resource offer, and closing it re-checks the canvas requirements.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResearchResourceItemController : MonoBehaviour {
    #region Unity Data
    [SerializeField]
    private Text _itemQuantity = null;

    [SerializeField]
    private Image _itemIcon = null;

    [SerializeField]
    private Sprite[] _resourceIcons = new Sprite[0];

    #endregion

    private ResearchDetailsMainCanvasLogic _canvasLogic = null;
    private Animator _resourceStateAnimator = null;

    private ResearchResourceType _resourceType = ResearchResourceType.None;
    private int _quantityNeeded = 0;
    private int _currentQuantity = 0;
    private bool _hasEnoughQuantity = false;

    private int _animationUnavailableHash = 0;

    public const string ResourcesOfferPopUpTitle = "Research/Resources_Offer_Title";

    private void Awake() {
        _resourceStateAnimator = GetComponentInChildren<Animator>();
        if(null != _resourceStateAnimator) {
            _animationUnavailableHash = Animator.StringToHash("Unavailable");
        }
    }

    public void Init(ResearchDetailsMainCanvasLogic canvasLogic, ResearchResourceType type, int quantityNeeded) {
        _resourceType = type;

        // The enum value indexes _resourceIcons, so the array must follow the order of
        // ResearchResourceType and be long enough for each type used.
        _itemIcon.sprite = _resourceIcons[(int) _resourceType];

        _quantityNeeded = quantityNeeded;
        _canvasLogic = canvasLogic;

        _itemQuantity.text = Constants.GetCultureLocalizedAmount(_quantityNeeded);
        // Called directly with null arguments to set the initial state, since RefreshQuantity
        // ignores both parameters.
        RefreshQuantity(null, null);

        //Hook to update state
        Singleton<SlotManager>.Instance.onPlayerDataChanged -= RefreshQuantity;
        // Removing before adding keeps a single subscription if Init runs more than once on the
        // same item.
        Singleton<SlotManager>.Instance.onPlayerDataChanged += RefreshQuantity;
    }

    private void RefreshQuantity(string reason, SelriNex.Unity.Base.SDK.PlayerDataUpdatedData data) {
        _currentQuantity = Singleton<SlotManager>.Instance.getItemAmount(SlotManager.researchItemId(_resourceType));
        // Example: needing 5 while owning 3 gives false, so the item plays Unavailable.
        _hasEnoughQuantity = _currentQuantity >= _quantityNeeded;
        ResearchNodeStatus nodeStatus = Singleton<ResearchNodeManager>.Instance.ResearchNodeStatus.TryGetValueWithDefaultReturn(_canvasLogic.SceneModel.nodeId, null);
        // While the node's research is running or waiting, the item always counts as having
        // enough.
        if(nodeStatus.IsResearchRunningOrWaiting) {
            _hasEnoughQuantity = true;
        }
        if(null != _resourceStateAnimator) {
            _resourceStateAnimator.SetBool(_animationUnavailableHash, !_hasEnoughQuantity);
        }
    }

    private void OnDestroy() {
        // The singleton is checked before unsubscribing.
        if(Singleton<SlotManager>.Instance != null) {
            Singleton<SlotManager>.Instance.onPlayerDataChanged -= RefreshQuantity;
        }
    }

    public void OnButtonClick() {
        // Clicks do nothing while the resource is sufficient.
        if(!_hasEnoughQuantity) {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
            ShowResourceOfferPopUp();
        }
    }

    private void ShowResourceOfferPopUp() {
        ResourcesOfferPopUpModel popUpModel = new ResourcesOfferPopUpModel();

        popUpModel.titleTextKey = ResourcesOfferPopUpTitle;
        // Declining and force-closing share one handler.
        popUpModel.onDeclineAction = OnResourcesOfferPopUpClose;
        popUpModel.onForceCloseAction = OnResourcesOfferPopUpClose;

        // Fetch all offers from the resources offer data map and add them to the pop-up model.
        // This is done to fill the whole world of resources so the players can know at a glance what's out there and spark their interest.
        foreach(ResourcesOffersDataEntriesData offerData in Singleton<DataManager>.Instance.ResourceOffersDataMap.Values) {
            popUpModel.OfferId.Add(offerData.Offerid);
        }

        Singleton<PopUpManager>.Instance.ShowPopUp(popUpModel);
    }

    private void OnResourcesOfferPopUpClose() {
        if(null != _canvasLogic) {
            // Re-checks the canvas requirements so any changed amounts show before the pop-up
            // closes.
            _canvasLogic.UpdateResearchNodeRequirementStatus();
        }
        Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
    }
}
