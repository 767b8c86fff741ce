/*
 * Pools a fixed set of god voice displays and assigns them to voice data entries. addGodVoices
 * only queues entries, which are shown when showQueuedVoices runs, for example on hospital focus.
 * A display moves from the free list into the active map, keyed by entry id, when shown, and back
 * when closed or reset. Init must run first, because it fills the free list.
 */
using System.Collections.Generic;
using UnityEngine;

public class GodVoiceControlerLogic : MonoBehaviour
{
    public GodVoiceLogic[] godVoices;

    List<GodVoiceLogic> _freeGodVoices = new List<GodVoiceLogic>();
    List<GodVoiceDataEntriesData> _queuedGodVoices = new List<GodVoiceDataEntriesData>();
    Dictionary<string, GodVoiceLogic> _activeGodVoices = new Dictionary<string, GodVoiceLogic>();
    HospitalMainViewController _sceneController;

    public void Init(HospitalMainViewController controller)
    {
        _sceneController = controller;

        for(int i = 0; i < godVoices.Length; i++)
        {
            _freeGodVoices.Add( godVoices[i] );
        }
    }

    public void addGodVoices(GodVoiceDataEntriesData[] godVoices)
    {
        if (godVoices == null) { return; }

        for (int i = 0; i < godVoices.Length; i++)
        {
            _queuedGodVoices.Add(godVoices[i]);
        }
    }

    public void removeGodVoices(GodVoiceDataEntriesData[] godVoices)
    {
        if (godVoices == null) { return; }

        for (int i = 0; i < godVoices.Length; i++)
        {
            removeGodVoice(godVoices[i]);
        }
    }


    /// <summary>
    /// Removes the entry from the queue and closes it if active. It then follows Nextvoiceonclose,
    /// stopping at an empty value or "NONE", so for A→B→NONE both A and B are removed.
    /// </summary>
    public void removeGodVoice(GodVoiceDataEntriesData godVoice)
    {
        _queuedGodVoices.Remove(godVoice);
        if (_activeGodVoices.ContainsKey(godVoice.Entryid))
        {
            string voiceId = godVoice.Entryid;
            closeGodVoice(godVoice, _activeGodVoices[voiceId]);
        }

        if(godVoice.Nextvoiceonclose != string.Empty && godVoice.Nextvoiceonclose != "NONE")
        {
            GodVoiceDataEntriesData nextGodVoice = Singleton<DataManager>.Instance.GodVoiceDataMap[godVoice.Nextvoiceonclose];
            removeGodVoice(nextGodVoice);
        }   
    }

    /// <summary>
    /// Displays go back to the free list without their close method being called.
    /// </summary>
    public void resetGodVoices()
    {
        _queuedGodVoices.Clear();
        _freeGodVoices.AddRange(_activeGodVoices.Values);
        _activeGodVoices.Clear();
    }


    public void onHospitalFocus()
    {
        showQueuedVoices();
    }

    public void showQueuedVoices()
    {
        // Entries skipped for lack of a free display or a duplicate id are dropped anyway by the
        // Clear below.
        for (int i = 0; i < _queuedGodVoices.Count; i++)
        {
            activeGodVoice(_queuedGodVoices[i]);
        }

        _queuedGodVoices.Clear();
    }


    void activeGodVoice(GodVoiceDataEntriesData data)
    {
        if (_freeGodVoices.Count == 0)
        {
            GameLog.Log("not enought free god voices to use");
            return;
        }

        if (_activeGodVoices.ContainsKey(data.Entryid))
        {
            GameLog.Log("god voice already active: " + data.Entryid);
            return;
        }

        // The front of the list is taken. Closed displays are appended at the end.
        GodVoiceLogic curGodVoice = _freeGodVoices[0];
        _freeGodVoices.RemoveAt(0);
        curGodVoice.initGodVoice(this, _sceneController, data);
        // An entry whose Entryid is already active is skipped above, so one
        // entry can be shown only once at a time.
        _activeGodVoices.Add(data.Entryid, curGodVoice);
    }

    public void forceCloseGodVoice(string voiceId)
    {
        GodVoiceDataEntriesData data = null;
        if (Singleton<DataManager>.Instance.GodVoiceDataMap.TryGetValue(voiceId, out data))
        {
            // The next voice is activated before the current one is closed, so it needs a free
            // display. With a pool of one, the next voice is logged as unavailable and dropped.
            if (data.Nextvoiceonclose != string.Empty && data.Nextvoiceonclose != "NONE")
            {
                GodVoiceDataEntriesData nextData = null;
                if (Singleton<DataManager>.Instance.GodVoiceDataMap.TryGetValue(data.Nextvoiceonclose, out nextData))
                {
                    activeGodVoice(nextData);
                }
                else
                {
                    GameLog.LogError("[GodVoiceControlerLogic] Could not find data in GodVoiceDataMapa for data.Nextvoiceonclose = " + data.Nextvoiceonclose);
                }
            }
            closeGodVoice(data, _activeGodVoices[voiceId]);
        }
        else
        {
            GameLog.LogError("[GodVoiceControlerLogic] Could not find data in GodVoiceDataMapa for voiceId = " + voiceId);
        }
    }

    void closeGodVoice( GodVoiceDataEntriesData data, GodVoiceLogic godVoiceLogic)
    {
        // The display is freed, then closed with the entry's Fastclose flag, then its id is
        // removed from the active map.
        _freeGodVoices.Add(godVoiceLogic);
        godVoiceLogic.closeGodVoice(data.Fastclose);
        _activeGodVoices.Remove(data.Entryid);
    }

    public void showGodVoices(bool show)
    {
        foreach(var activeGodVoice in _activeGodVoices)
        {
            // Only active displays are toggled. Free ones keep their current state.
            activeGodVoice.Value.gameObject.SetActive(show);
        }
    }

    public void checkForceChange(ForceCloseCondition condition)
    {
        // Matching ids are collected first and closed in a second loop. Closing removes entries
        // from _activeGodVoices, and changing a dictionary while enumerating it throws. The list
        // is created only when something matches.
        List<string> forceClose = null;
        foreach (var activeGodVoice in _activeGodVoices)
        {
            GodVoiceDataEntriesData data = Singleton<DataManager>.Instance.GodVoiceDataMap[activeGodVoice.Key];
            if (data.FORCECLOSECONDITION == condition)
            {
                if (forceClose == null)
                { forceClose = new List<string>(); }

                forceClose.Add(activeGodVoice.Key);
            }
        }

        if(forceClose != null)
        {
            for (int i = 0; i < forceClose.Count; i++)
            {
                forceCloseGodVoice(forceClose[i]);
            }
        }
    }
}
