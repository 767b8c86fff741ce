/*
 * Places a set of piece transforms on tray slots in random order. It uses the first configured
 * layout whose slot count equals the number of pieces.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class TrayController : MonoBehaviour
{
    public GameObject TrayHighlight;

    [SerializeField]
    private TrayConfiguration[] _trayConfigurations;

    public void RandomizeTransformsInTray(List<Transform> piecesTransforms)
    {
        var trayConfiguration = GetProperConfiguration(piecesTransforms.Count);
        if (trayConfiguration == null)
        {
            GameLog.LogError("There is no tray configuration for transform amount: " + piecesTransforms.Count);
            return;
        }

        var trayPositions = trayConfiguration.TrayPositions;

        // An in-place Fisher-Yates shuffle: the int Random.Range excludes its upper bound, so slot
        // i swaps with a slot from i to the end. This reorders the configuration's own array.
        for (int i = 0; i < trayPositions.Length; ++i)
        {
            var temp = trayPositions[i];
            var randomIndex = UnityEngine.Random.Range(i, trayPositions.Length);
            trayPositions[i] = trayPositions[randomIndex];
            trayPositions[randomIndex] = temp;
        }

        // Slot and piece counts are equal, so every slot receives exactly one piece.
        for (int i = 0; i < piecesTransforms.Count; ++i)
        {
            var pieceTransform = piecesTransforms[i];
            pieceTransform.transform.position = trayPositions[i].position;
        }
    }

    private TrayConfiguration GetProperConfiguration(int maxAmount)
    {
        // Returns null when no configuration has exactly maxAmount positions.
        return _trayConfigurations.FirstOrDefault(trayConfig => trayConfig.TrayPositions.Length == maxAmount);
    }
}
