/*
 * Unity asset holding an array of TreeLevelScaleDataEntriesData rows plus hidden serialized sheet
 * and worksheet names, where each row exposes numbers and strings through pass-through properties.
 * OnEnable swaps a null dataArray for an empty one, so callers can loop over it without first
 * checking for null.
 */
using UnityEngine;

[System.Serializable]
public class TreeLevelScaleDataEntries : ScriptableObject {
    public TreeLevelScaleDataEntriesData[] dataArray;

    [HideInInspector][SerializeField]
    public string SheetName = string.Empty;
    [HideInInspector][SerializeField]
    public string WorksheetName = string.Empty;

    void OnEnable() {
        if(dataArray == null)
        {
            dataArray = new TreeLevelScaleDataEntriesData[0];
        }
    }
}

/// <summary>
/// Each property reads and writes its backing field directly, with no checks. Unity serializes the
/// private [SerializeField] fields rather than the properties, so renaming a field drops the values
/// already stored in assets.
/// </summary>
[System.Serializable]
public class TreeLevelScaleDataEntriesData{
    public int Treelevel
    {
        get
        {
          return treelevel;
        }

        set
        {
          treelevel = value;
        }
    }
[SerializeField]
  int treelevel;
    public float Staffenergy
    {
        get
        {
          return staffenergy;
        }

        set
        {
          staffenergy = value;
        }
    }
[SerializeField]
  float staffenergy;
    /// <summary>
    /// Array fields start as zero-length arrays, so a new row never returns null, but the setter
    /// accepts null and stores it as given.
    /// </summary>
    public float[] Staffskilllevel
    {
        get
        {
          return staffskilllevel;
        }

        set
        {
          staffskilllevel = value;
        }
    }
[SerializeField]
  float[] staffskilllevel = new float[0];
    public float Currencycost
    {
        get
        {
          return currencycost;
        }

        set
        {
          currencycost = value;
        }
    }
[SerializeField]
  float currencycost;
    public float[] Resourceamountrequired
    {
        get
        {
          return resourceamountrequired;
        }

        set
        {
          resourceamountrequired = value;
        }
    }
[SerializeField]
  float[] resourceamountrequired = new float[0];
    public float Reputationreward
    {
        get
        {
          return reputationreward;
        }

        set
        {
          reputationreward = value;
        }
    }
[SerializeField]
  float reputationreward;
    /// <summary>
    /// Nothing here keeps Gameboosttype, Gameboostpercent and Gameboosttime the same length, so
    /// code that reads them by a shared index must check each array's Length.
    /// </summary>
    public string[] Gameboosttype
    {
        get
        {
          return gameboosttype;
        }

        set
        {
          gameboosttype = value;
        }
    }
[SerializeField]
  string[] gameboosttype = new string[0];
    public float[] Gameboostpercent
    {
        get
        {
          return gameboostpercent;
        }

        set
        {
          gameboostpercent = value;
        }
    }
[SerializeField]
  float[] gameboostpercent = new float[0];
    public float[] Gameboosttime
    {
        get
        {
          return gameboosttime;
        }

        set
        {
          gameboosttime = value;
        }
    }
[SerializeField]
  float[] gameboosttime = new float[0];
}
