/*
 * Passes the episode collection scene a debug flag and the hospital controller; the constructor
 * sets its scene index.
 */
using UnityEngine;

public class EpisodeCollectionSceneModel : SceneModel {
    public bool DebugShowAllEpisodes = false;
    public HospitalMainViewController HospitalController;
    public string EpisodeIDUnlockedByAD = string.Empty;

    public EpisodeCollectionSceneModel(){
        sceneIndex = SceneIndexEnum.EpisodeCollectionScene;
    }
}
