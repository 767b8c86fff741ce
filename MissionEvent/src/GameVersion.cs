/*
 * Holds serialized references to a UI Text and a text asset, with no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameVersion : MonoBehaviour {
    public Text VersionText;
    public TextAsset VersionTextFile;
}
