/*
 * Editor asset that holds the background, border and text colors that mission rows and the
 * description panel use for each mission state.
 */
using UnityEngine;
using UnityEngine.UI;

// Groups the differnt color for each kind of mission
[CreateAssetMenu(fileName="New MissionCanvasBgColors Config", menuName="Assets/Configs/Mission Bg Colors")]
public class MissionCanvasBgColorsConfig : ScriptableObject
{   
    [Header("Main Bg Colors")]
    public Color completeBgColor;
    public Color pasiveBgColor;
    public Color activeBgColor;
    public Color objectiveBgColor;
    public Color episodePieceBgColor;
    /// <summary>
    /// Background and border pair applied when a grind mission has failed.
    /// </summary>
    public Color failGrindBgColor;
    [Header("Border Bg Colors")]
    public Color completeBorderColor;
    public Color pasiveBorderColor;
    public Color activeBorderColor;
    public Color objectiveBorderColor;
    public Color episodePieceBorderColor;
    public Color failGrindBorderColor;
    
    [Header("Others")]
    //Mission text
    public Color textNormalColor;
    public Color textWarningColor;
}
