/*
 * Carries the video scene's settings: the file to play, the episode ids, the hospital controller
 * and an optional finish callback. The constructor sets the scene index.
 */
using UnityEngine;
using System;

public class VideoSceneModel : SceneModel {
    public Action OnSnippetFinished;
    public HospitalMainViewController HospitalController;
    public bool IsFullEpisodeVideo = true;
    public string VideoToPlay = string.Empty;
    public string episodeID = string.Empty;
    public string episodePartID = string.Empty;
    public string episodeSnippetID = string.Empty;

    public VideoSceneModel(){
        sceneIndex = SceneIndexEnum.VideoScene;
    }
}
