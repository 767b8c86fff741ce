/*
 * Fills a table row's topic items from a list, giving each item the entry at its index, or null
 * when the list is missing or shorter than the row.
 */
using Tacticsoft;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ResearchTopicListCellItem : TableViewCell {
    [SerializeField]
    private ResearchTopicListItem[] researchTopicListItems = null;

    public void Initialize(List<ResearchTopicDataEntriesData> entriesData) {
        for(int i = 0, length = researchTopicListItems.Length; i < length; ++i) {
            if(entriesData != null && (entriesData.Count > i)) {
                researchTopicListItems[i].Initialize(entriesData[i]);
            } else {
                researchTopicListItems[i].Initialize(null);
            }
        }
    }
}
