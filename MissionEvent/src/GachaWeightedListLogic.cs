/*
 * Picks one index from a gacha instance's weight list, where each index's chance is proportional
 * to its weight. It does this in a single pass, and a list of one or no entries always yields 0.
 */
using UnityEngine;

public class GachaWeightedListLogic
{
    public int GetGachaIndexByWeight(GachaInstancesData gachaInstance)
    {
        int resultIndex = 0;
        if (gachaInstance.Weightlist.Length > 1 )
        {
            resultIndex = GetIndexByWeightCalculation(gachaInstance.Weightlist);
        }

        return resultIndex;
    }

    private int GetIndexByWeightCalculation(int[] weigthList)
    {
        var result = -1;
        var weightSum = 0;
        for (int i = 0; i < weigthList.Length; i++)
        {
            int weight = weigthList[i];
            // Random.Range's upper bound is exclusive, so index i takes over with chance
            // weight/(weightSum+weight). For weights 1,3, index 1 wins when the draw from 0..3 is
            // at least 1, which is 3/4.
            int rnd = Random.Range(0, weightSum + weight);
            if (rnd >= weightSum)
            {
                result = i;
            }

            weightSum += weight;
        }
        
        if (result == -1)
        {
            GameLog.LogError("Something went wrong in weighted list index adquisition!!");
        }

        return result;
    }
}
