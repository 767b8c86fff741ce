/*
 * Editor asset that maps each call-to-action type to a sprite, using the enum's integer value as
 * the array index.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName="New MissionCallToAction Sprite Config", menuName="Assets/Configs/Mission CallToAction Sprite Config")]
public class MissionCallToActionSpriteConfig : ScriptableObject
{
    [SerializeField, Tooltip("Image order as CallToActionType enum")]
    private Sprite[]                _callToActionImageGroup;

    public Sprite GetSprite(CallToActionType type)
    {
        int index = (int)type;
        // Returns null instead of throwing when the array is unset or too short. For example, type
        // value 3 with only three sprites gives null.
        return (_callToActionImageGroup == null || _callToActionImageGroup.Length <= index) ? null : _callToActionImageGroup[index];
    }
}
