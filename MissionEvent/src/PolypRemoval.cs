/*
 * Drives a polyp-removal wound step in which each extra submesh of the wound mesh is one polyp,
 * treated first with the laser and then with the applicator. internalStart matches each polyp
 * material to a texture set, copies its start texture for painting, and computes each polyp's
 * local centre. pressInMesh maps the touched triangle to a polyp, paints brush strokes onto its
 * texture and, once checkCompletition passes, moves it Start to Burn to Heal, reporting progress,
 * efficiency and VFX. After the last polyp heals, woundReady is called. Helper markers follow
 * untreated polyps on screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class PolypRemoval : WoundBase
{
    // Integer values indicating how many division to do on our matrix for texture comparison, effectivly reducing the
    // cost of this comparison in our calculation.
    public int matrixShortDivision = 2;
    public int matrixLargeDivision = 4;

    // This value indicates how much "area" of the mesh must be covered so our intermediate states
    // counts as completed and can move towards the next state
    public float healFractionNeeded = 0.8f;

    // Which renderer hold the materials for the painting part
    public Renderer _meshRenderer = null;
    public Texture2D burnBrushTexture = null;
    public Texture2D healBrushTexture = null;

    /// <summary>
    /// Set by the first laser completion so the applicator glow and burnPolypMessage appear once;
    /// later completions show the glow only after every polyp is burned.
    /// </summary>
    private bool afertPusStageTutorialDone = false;

    /// <summary>
    /// Texture sets matched by name against each polyp material's main texture; the start texture
    /// selects an untreated polyp and the clean texture selects an already-finished one.
    /// </summary>
    public WoundBase.PaintTextures[] polypTextures = null;
    private List<WoundBase.PaintTextureConfig> polypsConfig = new List<WoundBase.PaintTextureConfig>();

    /// <summary>
    /// Cast to int and passed to showSpecialMessage after the first polyp is burned.
    /// </summary>
    public SpecialMessages burnPolypMessage = 0;
    public SpecialMessages laserCorrectToolMessage = 0;
    public SpecialMessages antisepticCorrectToolMessage = 0;
    public SpecialMessages wrongToolMessage = 0;
    public SpecialMessages mistakeMessage = 0;
    public SpecialMessages burnInactivityMessage = 0;
    public SpecialMessages healInactivityMessage = 0;

    // Total configured polyps, created on start;
    private int _totalPolyps;

    // How many polyps are left to treat
    private int _activePolyps;

    // How many polyps are burned
    private int _polypsBurn;

    /// <summary>
    /// Local-space centre of each polyp, indexed like polypsConfig (submesh index minus one),
    /// turned into world space when helpers are placed.
    /// </summary>
    private Vector3[] _polypMeshPositions;

    /// <summary>
    /// Seconds of touch time per polyp, added one frame's Time.deltaTime per press and used for the
    /// laser and antiseptic efficiency results.
    /// </summary>
    private float[] _efficiencyPolypTimer;
    /// <summary>
    /// Brush pixels and widths are cached once in internalStart so each press does not read the
    /// brush textures again.
    /// </summary>
    private Color[] _burnBrushPixels;
    private Color[] _healBrushPixels;
    private int _burnBrushWidth;
    private int _healBrushWidth;

    [Header("VFX Configuration")]
    public List<PolypRemovalVfxEventConfig> VfxsForStates = new List<PolypRemovalVfxEventConfig>();

    //Start texture, and instantiate materials
    public override void internalStart()
    {
        base.internalStart();

        // Submesh 0 is skipped in both loops; polyps are submeshes 1 to len-1, which is why
        // pressInMesh subtracts one from the submesh index.
        int len = _myMesh.subMeshCount;
        int[] tris = _myMesh.triangles;
        int triLen = tris.Length / 3;
        for (int i = 1; i < len; i++)
        {
            getSubmeshTriangleInfo(i, tris, triLen);
        }

        _totalPolyps = 0;
        _polypsBurn = 0;

        for (int i = 1; i < len; i++)
        {
            Material mat = _meshRenderer.materials[i];
            Texture2D tex = mat.mainTexture as Texture2D;
            bool foundTextures = false;

            for (int j = 0; j < polypTextures.Length; ++j)
            {
                if (tex.name == polypTextures[j].start.name)
                {
                    // The start texture is copied before painting so brush strokes change only
                    // this material's copy and not the shared asset.
                    Texture2D newTexture = Instantiate(tex);
                    mat.mainTexture = newTexture;

                    polypsConfig.Add(new WoundBase.PaintTextureConfig(mat, WoundBase.PaintTextureState.Start, polypTextures[j],
                        newTexture, matrixShortDivision, matrixLargeDivision, healFractionNeeded));
                    foundTextures = true;
                    _totalPolyps++;
                    break;
                }

                // Clean-textured polyps get a config in the Clean state, which pressInMesh
                // ignores, and are not counted in _totalPolyps.
                if (tex.name == polypTextures[j].clean.name)
                {
                    polypsConfig.Add(new WoundBase.PaintTextureConfig(mat, WoundBase.PaintTextureState.Clean, polypTextures[j],
                        tex, matrixShortDivision, matrixLargeDivision, healFractionNeeded));
                    foundTextures = true;
                    break;
                }
            }

            if (!foundTextures)
            {
                GameLog.LogWarning("paint textures not found for material " + mat.name);
            }
        }

        findPolypPositions();

        _activePolyps = _totalPolyps;

        _efficiencyPolypTimer = new float[_myMesh.subMeshCount - 1];

        // Only the first _totalPolyps entries are zeroed; new float arrays already start at zero.
        for (int i = 0; i < _totalPolyps; ++i)
        {
            _efficiencyPolypTimer[i] = 0.0f;
        }

        _operationstage.ShowSelectToolGlow(OperationToolEntries.LASER);

        // Set the surgery step control for current rate, 2 steps per polyp (each state)
        int actions = _totalPolyps * 2;
        _operationstage.addSurgeryAction(actions);
        _operationstage.setProgressSteps(actions);

        _burnBrushPixels = burnBrushTexture.GetPixels();
        _healBrushPixels = healBrushTexture.GetPixels();
        _burnBrushWidth = burnBrushTexture.width;
        _healBrushWidth = healBrushTexture.width;
    }

    // Find polyp positions for helpers positioning
    private void findPolypPositions()
    {
        // One centre per polyp submesh, averaged over the first vertex of every border edge that
        // findBorders collects; border edges at (0,0,0), (2,0,0), (2,2,0) and (0,2,0) give
        // (1,1,0).
        _polypMeshPositions = new Vector3[_myMesh.subMeshCount - 1];

        Vector3[] vecs = _myMesh.vertices;
        List<MeshEdge> edges = new List<MeshEdge>();

        for (int i = 0; i < _myMesh.subMeshCount - 1; ++i)
        {
            edges.Clear();
            // Submesh i + 1 is read so that polyp index i lines up with the polypsConfig index
            // used in pressInMesh.
            int[] tris = _myMesh.GetTriangles(i + 1);

            findBorders(tris, edges);

            int verticeCount = edges.Count;
            for (int j = 0; j < verticeCount; ++j)
            {
                _polypMeshPositions[i] += vecs[edges[j].vertex1];
            }

            _polypMeshPositions[i] /= verticeCount;
        }
    }

    public override void pressInMesh(Vector3 relativePoint, RaycastHit hit)
    {
        base.pressInMesh(relativePoint, hit);

        // Quick exit if not in the selection area, then no processing will be needed or performed
        if (!_operationstage.isInMistakeArea(_lastFingerPos))
        {
            return;
        }

        // Set only when a polyp finishes a state, so the healed VFX plays once at the end of this
        // press.
        bool operationCompleted = false;

        // Verify if hit triangle is in dictionary, the only submesh with one triangle only is the insertion,
        // the rest will be the polyps triangles
        if (triangleSubmesh.ContainsKey(hit.triangleIndex))
        {
            // Touch feedback
            _woundHelperLogic.touchCorrectAction();

            // A triangle in submesh 3 maps to polypsConfig[2].
            int polypIndex = triangleSubmesh[hit.triangleIndex] - 1;
            PaintTextureConfig polyp = polypsConfig[polypIndex];
            switch (polyp.ptState)
            {
                //CAUTERIZE State
                case WoundBase.PaintTextureState.Start:
                    {
                        if (_operationstage.getCurrentSelectedTool() == OperationToolEntries.LASER)
                        {
                            isWorkingInWound();

                            // Just count the time if its the correct tool
                            _inactivityMessage = burnInactivityMessage;
                            // Time is added before the completion check, so the press that
                            // completes the stage is counted.
                            _efficiencyPolypTimer[polypIndex] += Time.deltaTime;

                            // Calculate the triangle position in the texture
                            // Calculate the UVs in the texture and paint the hole
                            Vector2 uvCoord = hit.textureCoord;
                            if (checkCompletition(polyp, uvCoord))
                            {
                                operationCompleted = true;
                                // Called before ptState changes, so the VFX is looked up for the
                                // state just finished (Start here, Burn in the next case).
                                SetVfxForCurrentState(polyp.ptState);
                                polyp.resetMatrix();
                                polyp.ptState = WoundBase.PaintTextureState.Burn;

                                // Succeed the action
                                _operationstage.succeedProgressStep();
                                _operationstage.operationChangeState();
                                _operationstage.ShowGoodFeedback();

                                _polypsBurn++;
                                if (_polypsBurn >= _totalPolyps)
                                {
                                    _operationstage.ResetToolGlows();
                                }

                                // Repaints from the centre of the texture with the full start and
                                // burn images, replacing the partial brush strokes with the
                                // finished burn look; the paint alphas are then reset so the next
                                // stage starts unpainted.
                                paintTextureColors(polyp.textureBase, new Vector2(0.5f, 0.5f),
                                    polyp.polypTextures.StartPixels, polyp.polypTextures.BurnPixels,
                                    polyp.polypTextures.ImagesWidth, polyp.polypTextures.ImagesWidth, false, false);
                                polyp.polypTextures.resetPaintAlphas();

								if(!afertPusStageTutorialDone){
									afertPusStageTutorialDone = true;
									_operationstage.ShowSelectToolGlow(OperationToolEntries.APPLICATOR);
									_operationstage.showSpecialMessage((int)burnPolypMessage);
								}
								else if( _polypsBurn >= _totalPolyps ){
									_operationstage.ShowSelectToolGlow (OperationToolEntries.APPLICATOR);
								}

                                // Efficiency uses this polyp's accumulated time, which is then
                                // cleared so the applicator stage is timed on its own.
                                calculateLaserEfficiency(woundSize, _efficiencyPolypTimer[polypIndex]);
                                _efficiencyPolypTimer[polypIndex] = 0.0f;
                                cancelWorkingInWound();
                            }
                            else
                            {
                                // Paint a mask texture with the hole
                                paintTextureWithBrushColors(polyp.textureBase, uvCoord,
                                    polyp.polypTextures.StartPixels, _burnBrushPixels, polyp.polypTextures.BurnPixels,
                                    _burnBrushWidth, polyp.polypTextures.ImagesWidth, polyp.polypTextures.PaintAlphas);
                            }
                        }
                        else
                        {
                            // Any selected tool other than the laser counts as a mistake at the
                            // finger position, except OperationToolEntries.MAX.
                            if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX)
                            {
                                _operationstage.operationMistake(_lastFingerPos);
                            }
                        }
                        break;
                    }
                //CLEAN STATE, AKA Antisepsis
                case WoundBase.PaintTextureState.Burn:
                    {
                        // Timer is recorded by tool
                        _efficiencyPolypTimer[polypIndex] += Time.deltaTime;
                        if (_operationstage.getCurrentSelectedTool() == OperationToolEntries.APPLICATOR)
                        {
                            isWorkingInWound();

                            _inactivityMessage = healInactivityMessage;
                            Vector2 uvCoord = hit.textureCoord;
                            if (checkCompletition(polyp, uvCoord))
                            {
                                operationCompleted = true;
                                SetVfxForCurrentState(polyp.ptState);
                                polyp.resetMatrix();
                                polyp.ptState = WoundBase.PaintTextureState.Heal;

                                // Succeed the action
                                _operationstage.succeedProgressStep();
                                _operationstage.operationChangeState();
                                _operationstage.ShowGoodFeedback();

                                paintTextureColors(polyp.textureBase, new Vector2(0.5f, 0.5f),
                                    polyp.polypTextures.StartPixels, polyp.polypTextures.HealPixels,
                                    polyp.polypTextures.ImagesWidth, polyp.polypTextures.ImagesWidth, false, false);
                                polyp.polypTextures.resetPaintAlphas();

                                // Only polyps that reach Heal are counted down; when the count
                                // reaches zero the antiseptic usage is recorded and woundReady
                                // ends the wound.
                                _activePolyps--;
                                GameLog.Log("one polyp ready, " + _activePolyps + " to go");
                                if (_activePolyps <= 0)
                                {
                                    ProfileManager.Instance.LocalProfileData.SetToolUsage(3); //antiseptic
                                    woundReady();
                                }

                                calculateAntisepticWoundEfficiency(woundSize, _efficiencyPolypTimer[polypIndex]);
                                cancelWorkingInWound();
                            }
                            else
                            {
                                paintTextureWithBrushColors(polyp.textureBase, uvCoord,
                                    polyp.polypTextures.StartPixels, _healBrushPixels, polyp.polypTextures.HealPixels,
                                    _healBrushWidth, polyp.polypTextures.ImagesWidth, polyp.polypTextures.PaintAlphas);
                            }

                            // Runs on every applicator press so a polyp that just reached Heal
                            // drops out of the helper list.
                            updatePolypHelperPositions();
                        }
                        else
                        {
                            if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX)
                            {
                                _operationstage.operationMistake(_lastFingerPos);
                            }
                        }
                        break;
                    }

                // Heal and Clean polyps, and any other state, ignore touches: no painting, timing
                // or mistake.
                case WoundBase.PaintTextureState.Heal:
                case WoundBase.PaintTextureState.Clean:
                default:
                    //Polyp is already dead, nothing happens
                    break;
            }
        }

        // The current tool's VFX plays at the hit point on every press inside the mistake area,
        // even when the touched triangle is not a polyp.
        Singleton<VFXManager>.Instance.PlayWorldVFX(_operationstage.GetVFXForCurrentTool(), hit.point, null, false, true, false);
        if (operationCompleted)
        {
            Singleton<VFXManager>.Instance.PlayWorldVFX(_healedVfxToShowOnCurrentState, hit.point, null, false, true, true);
        }
    }

    /// <summary>
    /// Clears both VFX choices, then scans every entry for the given state; a later matching entry
    /// overwrites an earlier one, and an entry marked for both healed and mistake sets only the
    /// healed VFX.
    /// </summary>
    void SetVfxForCurrentState(PaintTextureState currentState)
    {
        _healedVfxToShowOnCurrentState = VFXId.Unassigned;
        _mistakeVfxToShowOnCurrentState = VFXId.Unassigned;
        for (int i = 0; i < VfxsForStates.Count; i++)
        {
            if (VfxsForStates[i].polypStateToShowVFX == currentState)
            {
                if (VfxsForStates[i].shownOnStateHealed)
                {
                    _healedVfxToShowOnCurrentState = VfxsForStates[i].vfxToShow;
                }
                else if (VfxsForStates[i].shownOnStateMistake)
                {
                    _mistakeVfxToShowOnCurrentState = VfxsForStates[i].vfxToShow;
                }
            }
        }
    }

    public override void OnCameraFinishedMovement()
    {
        // Helper positions are recalculated before the polyp helper is activated, since the camera
        // move changes every screen position.
        updatePolypHelperPositions();
        _woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Polyp);
    }

    private void updatePolypHelperPositions()
    {
        // The HUD size is used to turn 0..1 viewport coordinates into HUD units.
        RectTransform hudRef = _operationstage.getHudLogic().GetComponent<RectTransform>();
        List<Vector2> pos = new List<Vector2>();

        for (int i = 0; i < polypsConfig.Count; ++i)
        {
            PaintTextureConfig pc = polypsConfig[i];

            // Only the ones that are dead will not need to be updated
            if (pc.ptState == WoundBase.PaintTextureState.Heal || pc.ptState == WoundBase.PaintTextureState.Clean)
            {
                continue;
            }

            // Centres are stored in mesh-local space, so the renderer transform is applied each
            // time to follow the mesh.
            Vector3 worldPos = _meshRenderer.transform.TransformPoint(_polypMeshPositions[i]);

            // Move it from 0 to 1 value, so we can calculate the UI position
            Vector2 uiPos = _mainCamera.WorldToViewportPoint(worldPos);

            // Set in UI scale
            uiPos = new Vector2(uiPos.x * hudRef.sizeDelta.x, uiPos.y * hudRef.sizeDelta.y);

            // Add an offset for the bounding square focus (since its pivor is in the center)
            uiPos -= (hudRef.sizeDelta * 0.5f);

            pos.Add(uiPos);
        }

        _woundHelperLogic.setPolypsPositions(pos);
    }

    public override SpecialMessages getMistakeMessage()
    {
        return mistakeMessage;
    }

    public override SpecialMessages getWrongToolMessage()
    {
        return wrongToolMessage;
    }

    /// <summary>
    /// Laser and applicator get their own message; any other tool falls back to the laser message.
    /// </summary>
    public override SpecialMessages getCorrectToolMessage(OperationToolEntries buttonType)
    {
        switch (buttonType)
        {
            case OperationToolEntries.LASER:
                return laserCorrectToolMessage;

            case OperationToolEntries.APPLICATOR:
                return antisepticCorrectToolMessage;
        }

        return laserCorrectToolMessage;
    }

    /// <summary>
    /// Extends the shared VFX event config with the polyp state it belongs to, which
    /// SetVfxForCurrentState matches against the state just completed.
    /// </summary>
    [System.Serializable]
    public class PolypRemovalVfxEventConfig : VfxEventConfig
    {
        public PaintTextureState polypStateToShowVFX;
    }
}
