/*
 * Loads one asset through a coroutine, either straight from Resources when the bundle name is the
 * "None" sentinel or asynchronously through AssetBundleManager, and reports completion through
 * IsDone and LoadedObject. Init resets the state and starts the load. DoLoadAssetIntoImage calls
 * Init, polls IsDone each frame, and then puts the result into a UI Image. Read LoadedObject only
 * after IsDone turns true.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using AssetBundles;

public class AssetLoaderAsyncOperation : MonoBehaviour
{
    /// <summary>
    /// Sentinel bundle name that selects Resources.Load instead of an asset bundle.
    /// </summary>
    public const string NULL_AB_NAME = "None";

    private bool _isDone;
    /// <summary>
    /// Only DoLoadAssetIntoImage sets this, after a successful assignment, and Init never clears
    /// it.
    /// </summary>
    private bool _imageIsLoaded = false;

    private UnityEngine.Object _loadedObject;
    private string _loadedObjectName;

    public bool IsDone
    {
        get { return _isDone; }
    }

    public bool ImageIsLoaded
    {
        get { return _imageIsLoaded; }
    }

    public UnityEngine.Object LoadedObject
    {
        get { return _loadedObject; }
    }

    public string LoadedObjectName
    {
        get { return _loadedObjectName; }
    }

    public void Init(string assetName, string assetBundleName = NULL_AB_NAME, bool loadInmediately = true)
    {
        _isDone = false;
        _loadedObject = null;
        this._loadedObjectName = assetName;

        StartCoroutine(LoadAsset(assetName, assetBundleName, loadInmediately));
    }

    IEnumerator LoadAsset(string assetName, string assetBundleName, bool loadInmediately)
    {
        // Ordinal, case-sensitive match against the sentinel.
        if (assetBundleName.Equals(NULL_AB_NAME))
        {
            //Loaded asset from resources
            _loadedObject = Resources.Load(assetName);
        }
        else
        {
            //Loaded single asset asynchronously from asset bundle
            AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(UnityEngine.Object), loadInmediately);
            // If no request comes back, IsDone is still set so callers polling it do not wait
            // forever, and LoadedObject stays null.
            if (request == null)
            {
                GameLog.LogError("Cannot find " + assetName + " in AB package named " + assetBundleName);
                _isDone = true;
                yield break;
            }
            // Waits for the bundle operation to finish before reading the asset.
            yield return StartCoroutine(request);
            _loadedObject = request.GetAsset<UnityEngine.Object>();
        }
        _isDone = true;
    }

    public void LoadAssetIntoImage(Image imageContainer, string assetPath, string bundleName = NULL_AB_NAME)
    {
        StartCoroutine(DoLoadAssetIntoImage(imageContainer, assetPath, bundleName));
    }

    public IEnumerator DoLoadAssetIntoImage(Image imageContainer, string assetPath, string bundleName)
    {
        Init(assetPath, bundleName);
        // The Resources path sets IsDone before Init returns, so in that case this loop never
        // yields.
        while (!IsDone)
        {
            yield return null;
        }

        if (LoadedObject == null) {
            GameLog.LogError("Missing asset : " + assetPath + ", bundleName: " + bundleName);
            yield break;
        }

        var texture = LoadedObject as Texture2D;
        if (texture != null)
        {
            // The sprite covers the whole texture, so a 256x128 texture gives Rect(0,0,256,128),
            // and Vector2.zero puts the pivot at the bottom-left.
            imageContainer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            _imageIsLoaded = true;
        }
        else
        {
            var sprite = LoadedObject as Sprite;
            if (sprite != null) {
                imageContainer.sprite = sprite;
                _imageIsLoaded = true;
            } else {
                // The object is neither a Texture2D nor a Sprite, so the image keeps its old
                // sprite.
                GameLog.LogError("Invalid object type cast for image.");
            }
        }
    }
}
