/*
 * Creates one resource item under the grid for each index whose required amount is positive,
 * casting the index to ResearchResourceType for that item.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResearchResourceController : MonoBehaviour {
    #region Unity Setup

    [SerializeField]
    private GameObject _resourceGrid = null;

    [SerializeField]
    private GameObject _resourceItemPrefab = null;
    #endregion

    private ResearchResourceItemController[] _itemControllers = null;

    public void Init(ResearchDetailsMainCanvasLogic canvasLogic, int[] resourceAmount) {
        // The array covers every index, so entries for zero or negative amounts stay null.
        _itemControllers = new ResearchResourceItemController[resourceAmount.Length];
        for(int i = 0; i < resourceAmount.Length; i++) {
            if(resourceAmount[i] <= 0) {
                continue;
            }
            GameObject resourceItem = Instantiate(_resourceItemPrefab, _resourceGrid.transform);
            _itemControllers[i] = resourceItem.GetComponent<ResearchResourceItemController>();
            if(null != _itemControllers[i]) {
                _itemControllers[i].Init(canvasLogic, (ResearchResourceType) i, resourceAmount[i]);
            }
        }
    }
}
