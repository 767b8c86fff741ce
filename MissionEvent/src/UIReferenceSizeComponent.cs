/*
 * Sets this RectTransform's sizeDelta from a reference RectTransform plus an offset, once in
 * Start. ExecuteInEditMode makes that also happen in the editor. Width and height are each copied
 * only if their flag is set; an axis without its flag keeps its current value.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(RectTransform))]
public class UIReferenceSizeComponent : MonoBehaviour
{
    [SerializeField] private RectTransform _referenceContainer;
    [SerializeField] private bool _updateWidth;
    [SerializeField] private bool _updateHeight;
    [SerializeField] private Vector2 _sizeOffset;

    private RectTransform _rectTransform;

    #region MonoBehaviour

    void Start()
    {
        UpdateSize();
    }

    #endregion

    private void UpdateSize()
    {
        if (_rectTransform == null)
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        if (_referenceContainer == null)
        {
            GameLog.LogWarning("Unable to retrieve reference size because reference is null");
            return;
        }

        // sizeDelta is a struct copy, so the edited value must be assigned back at the end. For
        // example, a reference width of 300 with an x offset of -20 gives a width of 280.
        var sizeValue = _rectTransform.sizeDelta;

        if (_updateWidth == true)
        {
            sizeValue.x = _referenceContainer.sizeDelta.x;
            sizeValue.x += _sizeOffset.x;
        }
        
        if (_updateHeight == true)
        {
            sizeValue.y = _referenceContainer.sizeDelta.y;
            sizeValue.y += _sizeOffset.y;
        }

        _rectTransform.sizeDelta = sizeValue;
    }
}
