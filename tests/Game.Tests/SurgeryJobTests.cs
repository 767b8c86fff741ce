using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using AssetBundles;
using Start;
using static Start.Boot;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Surgery jobs from the booted game on the shipped data: an operation opened from a mission's call
// to action and from the surgery menu, its steps (the actions' and the wounds'), QTE, pause and
// exit, and the end screens.
public class SurgeryJobTests : BootedGame
{
    readonly Boot _boot;

    public SurgeryJobTests()
    {
        _boot = BootToHospital(MissionScenes.Register, boot => boot.SceneBuilders["OperationScene"] = SurgeryScenes.BuildOperationScene);
    }

    public override void Dispose()
    {
        _boot.Dispose();
        base.Dispose();
    }

    static LocalProfileData Profile => ProfileManager.Instance.LocalProfileData;

    static BriefSceneController Brief => UnityEngine.Object.FindObjectOfType<BriefSceneController>();

    void Run(float seconds) => EngineLoop.Run(Mathf.CeilToInt(seconds / EngineLoop.FrameTime));

    void RunUntil(Func<bool> condition, float seconds, string what)
    {
        Assert.True(EngineLoop.RunUntil(() => condition() || EngineLoop.Errors.Count > 0, Mathf.CeilToInt(seconds / EngineLoop.FrameTime)) && EngineLoop.Errors.Count == 0,
            what + (EngineLoop.Errors.Count > 0 ? ": " + EngineLoop.Errors[0] : ": timed out; last log: " + string.Join(" | ", _boot.Log.Skip(Math.Max(0, _boot.Log.Count - 5)))));
    }

    int _logEnd = int.MaxValue;

    // The script errors logged while the operation scene was up, but for missing art (the host's
    // placeholders stand for it) and the achievement's report (the social service's part).
    string Errors
    {
        get
        {
            int start = _boot.Log.FindLastIndex(l => l.Contains("Loading scene OperationScene"));
            return string.Join("\n", _boot.Log.Take(_logEnd).Skip(start).Where(l => (l.StartsWith("Error") || l.StartsWith("Exception")) && !l.Contains("Missing asset") && !l.Contains("Report achievement")));
        }
    }

    static object Field(object target, string name) => StoreScenes.Get<object>(target, name);

    static void Click(Button button)
    {
        button.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
    }

    // The player's way to a mission's operation: the top bar's MISSIONS button, then the listed
    // surgery mission's call to action. The surgery mission comes in once the first mission is claimed.
    void OpenMissionOperation(string missionId)
    {
        MissionMainCanvasLogic list = MissionScenes.OpenList(_boot);
        if (MissionManager.Instance.MissionStatus["Mission_001"].missionState == MissionStates.CompletedWaitPrize)
        {
            MissionScenes.Start(list, "Mission_001");
        }
        Assert.Equal(MissionStates.InList, MissionManager.Instance.MissionStatus[missionId].missionState);
        MissionScenes.Start(list, missionId);
        RunUntil(() => Brief != null && (bool)Field(Brief, "_isInitialized"), 30, "the brief opens");
    }

    // The tool buttons of the surgery HUD, by tool.
    static Button Tool(OperationToolEntries tool) => ((List<OperationHudButtonLogic>)Field(Brief.HudLogic, "_buttons"))[(int)tool].GetComponent<Button>();

    void PickTool(OperationToolEntries tool)
    {
        Click(Tool(tool));
        Run(0.2f);
    }

    // A finger on the screen: pressed at the first point, dragged through the others, one frame
    // each, then lifted.
    internal static void Touch(params Vector2[] points)
    {
        Input.mousePosition = points[0];
        Input.Press(KeyCode.Mouse0);
        EngineLoop.Step();
        foreach (Vector2 point in points)
        {
            Input.mousePosition = point;
            EngineLoop.Step();
        }
        Input.Release(KeyCode.Mouse0);
        EngineLoop.Step();
    }

    void Hold(Vector2 point, float seconds) => Touch(Enumerable.Repeat(point, Mathf.CeilToInt(seconds / EngineLoop.FrameTime)).ToArray());

    static OperationActionController ActiveActions => UnityEngine.Object.FindObjectsOfType<OperationActionController>().FirstOrDefault(c => c.isActiveAndEnabled);

    static OperationActionBase CurrentAction => ActiveActions == null ? null : (OperationActionBase)Field(ActiveActions, "_currentOpActionsConfig");

    static Vector2 OnScreen(Transform transform, float x, float y) => ActiveActions.mainCamera.WorldToScreenPoint(transform.TransformPoint(new Vector3(x, y, 0f)));

    static Vector2[] Line(Vector2 from, Vector2 to, int steps) => Enumerable.Range(0, steps + 1).Select(i => Vector2.Lerp(from, to, (float)i / steps)).ToArray();

    // Does the current action the way the player does: picks its tool, then touches its surface:
    // a stroke along the cut, a hold on the fluid, strokes across the wound, a stroke of paint, the
    // piece dragged up onto the tray, the bone dragged along its line.
    void Perform(OperationActionBase action)
    {
        switch (action)
        {
            case OperationBlendCut cut:
                PickTool(OperationToolEntries.SCALPEL);
                Touch(Line(OnScreen(cut.myMeshFilter.transform, 0f, 0.98f), OnScreen(cut.myMeshFilter.transform, 0f, -0.98f), 20));
                break;
            case OperationSuction suction:
                PickTool(OperationToolEntries.SUCTION);
                Hold(OnScreen(suction.myMeshFilter.transform, 0f, 0f), 1.5f);
                break;
            case OperationBlendStitch stitch:
                PickTool(OperationToolEntries.NEEDLE_THREAD);
                foreach (float y in new[] { -0.75f, 0f, 0.75f })
                {
                    Touch(Line(OnScreen(stitch.myMeshFilter.transform, -0.4f, y), OnScreen(stitch.myMeshFilter.transform, 0.4f, y), 8));
                }
                break;
            case OperationPaint paint:
                PickTool(paint.paintTool);
                Touch(Line(OnScreen(paint.myMeshFilter.transform, -0.8f, 0f), OnScreen(paint.myMeshFilter.transform, 0.8f, 0f), 20));
                break;
            case OperationPickObjectsNew pick:
                PickTool(OperationToolEntries.FORCEPS);
                var tray = (NewTrayController)Field(pick, "_trayController");
                Touch(Line(OnScreen(pick.pickObjectsColliders[0].transform, 0f, 0f), ActiveActions.mainCamera.WorldToScreenPoint(tray.trayObject.transform.position), 10));
                break;
            case OperationBlendDeform deform:
                PickTool(OperationToolEntries.FORCEPS);
                Transform bone = deform.myMeshFilter.transform;
                Touch(Line(OnScreen(bone, 0f, -0.6f), OnScreen(bone, 0f, 0.8f), 10));
                break;
        }
    }

    // Does every action of the block on screen, in order, and waits for each to end.
    void PerformBlock(string opblock)
    {
        RunUntil(() => CurrentAction != null && ActiveActions.name.StartsWith(opblock), 15, opblock + " opens");
        var actions = ActiveActions.operationActionsConfig.Select(c => c.opActionConfig).ToArray();
        foreach (OperationActionBase action in actions)
        {
            RunUntil(() => CurrentAction == action, 15, action.GetType().Name + " of " + opblock + " starts");
            Perform(action);
            RunUntil(() => CurrentAction != action, 5, action.GetType().Name + " of " + opblock + " ends");
        }
    }

    static WoundBase ActiveWound => UnityEngine.Object.FindObjectsOfType<WoundBase>().FirstOrDefault(w => w.isActiveAndEnabled);

    static object StateOf(WoundBase wound) => Field(wound, wound is EnterWound ? "_currentWoundStateDef" : "_currentState");

    static Vector3 At(float x, float y) => new Vector3(x, y, 0f);

    // The screen points along the polyline through the given points of the wound's space, as the
    // operation camera sees them, one every 12 pixels.
    static Vector2[] Along(params Vector3[] corners)
    {
        Vector2[] screen = corners.Select(corner => (Vector2)Brief.operationCamera.WorldToScreenPoint(corner)).ToArray();
        var points = new List<Vector2> { screen[0] };
        for (int i = 1; i < screen.Length; i++)
        {
            int steps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(screen[i - 1], screen[i]) / 12f));
            points.AddRange(Enumerable.Range(1, steps).Select(s => Vector2.Lerp(screen[i - 1], screen[i], (float)s / steps)));
        }
        return points.ToArray();
    }

    // A stroke down one half of a painted patch and up the other, over each of its cells.
    static Vector2[] Cover(Vector3 centre, float half) => Along(centre + new Vector3(-half / 2, half * 0.9f), centre + new Vector3(-half / 2, -half * 0.9f),
        centre + new Vector3(half / 2, -half * 0.9f), centre + new Vector3(half / 2, half * 0.9f));

    // A piece taken up from where it lies to the tray at the top of the screen; a glass piece is
    // first pulled out along its length.
    void ToTray(Transform piece, float pull = 0f)
    {
        Vector3 at = piece.position, pulled = at + Vector3.up * pull;
        Touch(Along(at, pulled, new Vector3(pulled.x, 0.85f, at.z)));
    }

    // Does the wound on screen the way the player does, step by step, with each step's tool: the
    // polyps burnt, then healed; the cut's states in order (the cut drawn from its start past its
    // end, the glass pulled out to the tray, three strands across the cut, two strokes of antiseptic
    // along it); the bone pieces taken to the tray, set back from it where they lay and the plate
    // put on them; the tumor cut round, pulled free to the tray, and its bed burnt and healed.
    void PerformWound(WoundBase wound)
    {
        switch (wound)
        {
            case PolypRemoval _:
                foreach (OperationToolEntries tool in new[] { OperationToolEntries.LASER, OperationToolEntries.APPLICATOR })
                {
                    PickTool(tool);
                    foreach (Vector3 polyp in OperationPrefabs.PolypCentres)
                    {
                        Touch(Cover(polyp, OperationPrefabs.PolypHalf));
                    }
                }
                break;
            case EnterWound cut:
                foreach (EnterWound.StatePartDef state in cut.woundStatesDef)
                {
                    RunUntil(() => StateOf(cut) == state, 5, state.state + " starts");
                    switch (state.state)
                    {
                        case EnterWound.EnterWoundState.Cut:
                            PickTool(OperationToolEntries.SCALPEL);
                            Touch(Along(At(0f, 0.5f), At(0f, -0.55f)));
                            break;
                        case EnterWound.EnterWoundState.RemoveGlass:
                            var glass = (GlassRemoval)cut;
                            PickTool(OperationToolEntries.FORCEPS);
                            foreach (GameObject piece in glass.bigGlass.activeSelf ? new[] { glass.bigGlass } : glass.glassParts)
                            {
                                ToTray(piece.transform, 2.2f * piece.transform.lossyScale.y);
                            }
                            break;
                        case EnterWound.EnterWoundState.Stitch:
                            PickTool(OperationToolEntries.NEEDLE_THREAD);
                            foreach (float y in new[] { 0.2f, 0f, -0.2f })
                            {
                                Touch(Along(At(-0.25f, y), At(0.25f, y)));
                            }
                            break;
                        case EnterWound.EnterWoundState.Antiseptic:
                            PickTool(OperationToolEntries.APPLICATOR);
                            Touch(Along(At(0.08f, 0.55f), At(0.08f, -0.55f)));
                            Touch(Along(At(-0.08f, 0.55f), At(-0.08f, -0.55f)));
                            break;
                    }
                }
                break;
            case BoneFracture bone:
                PickTool(OperationToolEntries.FORCEPS);
                // The pieces lie scattered: one lying over another may come up in its stead.
                for (int i = 0; i < 4 && (BoneFracture.FactureState)StateOf(bone) == BoneFracture.FactureState.RemoveBones; i++)
                {
                    ToTray(bone.boneParts.First(piece => piece.GetComponent<Collider>().enabled).transform);
                }
                RunUntil(() => (BoneFracture.FactureState)StateOf(bone) == BoneFracture.FactureState.FixingBones, 5, "the pieces come back on the tray");
                for (int i = 0; i < bone.boneParts.Length; i++)
                {
                    Touch(Along(bone.boneParts[i].transform.position, OperationPrefabs.BonePlaces[i]));
                }
                RunUntil(() => (BoneFracture.FactureState)StateOf(bone) == BoneFracture.FactureState.AddingMetalPlate, 5, "the plate comes on the tray");
                Touch(Along(bone.metalPlate.transform.position, OperationPrefabs.PlatePlace));
                break;
            case TumorRemoval tumor:
                float edge = OperationPrefabs.TumorHalf;
                PickTool(OperationToolEntries.SCALPEL);
                Touch(Along(At(-edge, edge), At(edge, edge), At(edge, -edge), At(-edge, -edge), At(-edge, edge)));
                RunUntil(() => (TumorRemoval.TumorState)StateOf(tumor) == TumorRemoval.TumorState.Remove, 5, "the tumor is cut free");
                PickTool(OperationToolEntries.FORCEPS);
                Touch(Along(At(-edge / 2, 0f), At(edge / 2, 0f), At(edge / 2, 0.85f)));
                RunUntil(() => (TumorRemoval.TumorState)StateOf(tumor) == TumorRemoval.TumorState.PaintTexture, 5, "the tumor is on the tray");
                foreach (OperationToolEntries tool in new[] { OperationToolEntries.LASER, OperationToolEntries.APPLICATOR })
                {
                    PickTool(tool);
                    Touch(Cover(Vector3.zero, OperationPrefabs.TumorBedHalf));
                }
                break;
        }
    }

    // Waits for the block's wound to be on screen, the camera settled on it.
    WoundBase OpenWound(string opblock)
    {
        RunUntil(() => ActiveWound != null && ActiveWound.name.StartsWith(opblock) && !Brief.operationController.CurrentOperationStage.isCameraMoving, 15, opblock + " opens");
        return ActiveWound;
    }

    // Does the block's wound and waits for its last step.
    void PerformWoundBlock(string opblock)
    {
        PerformWound(OpenWound(opblock));
        RunUntil(() => Brief.operationController.CurrentOperationStage.isEndStep(), 5, opblock + " ends");
    }

    static float Multiplier(GeneralDataEntriesId id) => DataManager.Instance.GeneralDataMap[id].Floatvalue;

    static QteButtonStates State(QteButton button) => (QteButtonStates)Field(button, "_state");

    static QteButton ActiveQteButton => UnityEngine.Object.FindObjectsOfType<QteButton>().FirstOrDefault(b => b.isActiveAndEnabled);

    // The QTE: its first part is tapped in the window (a hit), the second is left to run out (a miss).
    void PlayQteHitThenMiss()
    {
        RunUntil(() => Brief.operationController.IsPlayingQte && ActiveQteButton != null && State(ActiveQteButton) == QteButtonStates.ClickTime, 15, "the QTE's first tap window opens");
        int life = Brief.QteHud.GetRemainingLifePoints();
        ActiveQteButton.onClickButton();
        Assert.Equal(life, Brief.QteHud.GetRemainingLifePoints());
        RunUntil(() => State(ActiveQteButton) == QteButtonStates.ReduceCircle, 5, "the QTE's second part starts");
        RunUntil(() => State(ActiveQteButton) == QteButtonStates.End, 5, "the QTE's second part runs out");
        Assert.Equal(life - 1, Brief.QteHud.GetRemainingLifePoints());
        RunUntil(() => !Brief.operationController.IsPlayingQte, 10, "the QTE ends");
    }

    void FinishOnScoreScreen(bool failed = false)
    {
        EndOperationScreenLogic screen = failed ? Brief.FailOperationScreenLogic : Brief.EndOperationScreenLogic;
        RunUntil(() => screen.EndOperationScreenGO.activeSelf, 10, "the end-of-part screen shows");
        screen.OnContinueButton();
        RunUntil(() => Brief.ScoreScreenLogic.ScoreScreenObj.activeInHierarchy, 5, "the score screen shows");
    }

    void GoToHospital()
    {
        _logEnd = _boot.Log.Count;
        SurgeryScenes.LeaveScoreScreen(Brief.ScoreScreenLogic);
        RunUntil(() => _boot.HospitalViewOnScreen && Brief == null, 30, "the hospital view comes back");
        Assert.Single(_boot.Log.Skip(_logEnd), l => l.Contains("Loading scene HospitalMainView"));
    }

    // Job: a surgery mission's call to action opens the brief; its operation's two blocks are done
    // through the HUD's tools and the touch of the actions (cut, suction, stitch, paint), with a
    // wrong tool and the QTE's hit and miss on the way; the end-of-part and score screens follow and
    // the game goes back to the hospital with the reputation, the surgery statistics and the mission
    // progress written.
    [Fact]
    public void MissionOperation_RunsFromTheBrief()
    {
        OpenMissionOperation("Mission_Surgery_01");
        Assert.Equal(80, Brief.SurgeryLifePoints);
        int reputation = ProfileManager.Instance.GetReputation();
        Click(Brief.operationScreens[1].operationButton);
        RunUntil(() => CurrentAction != null && !Brief.briefScreen.activeSelf, 10, "the first block opens");

        PickTool(OperationToolEntries.FORCEPS);
        Assert.Equal(79, Brief.HudLogic.GetRemainingLifePoints());
        Perform(CurrentAction);
        PlayQteHitThenMiss();
        Assert.Equal(78, Brief.HudLogic.GetRemainingLifePoints());
        RunUntil(() => CurrentAction is OperationSuction, 5, "the suction starts after the QTE");
        Perform(CurrentAction);
        PerformBlock("OB_Stitch_Close");
        FinishOnScoreScreen();
        GoToHospital();

        ProfileSurgeryData surgery = Profile.LastSurgeries.Last();
        Assert.False(surgery.failed);
        Assert.Equal(78, surgery.finishLifePoints);
        Assert.Equal(2, surgery.errors);
        Assert.Equal((int)(78 * Multiplier(GeneralDataEntriesId.LifePointsMultiplier) + Mathf.FloorToInt(surgery.timeLeft) * Multiplier(GeneralDataEntriesId.TimePointsMultiplier)
            - 2 * Multiplier(GeneralDataEntriesId.MistakePointsMultiplier)) * 2, surgery.finalScore);
        Assert.Equal(Mathf.FloorToInt(surgery.finalScore * Multiplier(GeneralDataEntriesId.PointsToReputationMultiplier)), surgery.reputationFinal);
        Assert.Equal(reputation + surgery.reputationFinal, ProfileManager.Instance.GetReputation());
        Assert.Equal(1, Profile.SurgeriesStatistics[OperationTypes.Stitch].completed);
        Assert.Equal(MissionStates.CompletedWaitPrize, MissionManager.Instance.MissionStatus["Mission_Surgery_01"].missionState);
        Assert.True(Errors == "", Errors);
    }


    static SurgeryButtonLogic MenuButton(OperationTypes type) => UnityEngine.Object.FindObjectsOfType<SurgeryButtonLogic>().First(b => b.buttonType == type);

    // The player's way to a free surgery: the top bar's OPERATIONS button, then a kind in the surgery menu.
    void OpenFreeSurgery(OperationTypes type)
    {
        StaffResearchScenes.TopBar(_boot, HospitalTopBarButtons.OPERATIONS);
        Click(MenuButton(type).button);
        RunUntil(() => Brief != null && (bool)Field(Brief, "_isInitialized"), 30, "the brief opens");
    }

    // Job: the surgery menu. The top bar's OPERATIONS button opens it; each kind unlocked at the
    // start opens its free surgery's brief, and back on the brief goes home. The brain surgery,
    // locked until the main story's next step, shows its lock and its tap opens nothing; the back key closes
    // the menu, and then asks to leave the game.
    [Fact]
    public void SurgeryMenu_OpensEachUnlockedKind_AndRefusesALockedOne()
    {
        for (OperationTypes type = OperationTypes.Stitch; type < OperationTypes.Brain; type++)
        {
            OpenFreeSurgery(type);
            Assert.Equal(type, ((OperationMainViewModel)Brief.SceneModel).operationType);
            Brief.OnBackTransition();
            RunUntil(() => _boot.HospitalViewOnScreen && Brief == null, 30, "the hospital view comes back");
        }
        StaffResearchScenes.TopBar(_boot, HospitalTopBarButtons.OPERATIONS);
        Assert.True(MenuButton(OperationTypes.Brain).lockedIcon.activeSelf);
        Click(MenuButton(OperationTypes.Brain).button);
        Run(1f);
        Assert.Null(Brief);
        Assert.True(_boot.HospitalView.SurgeryMenuLogic.IsActive);

        // The back key closes the menu, with no exit prompt over the hospital; pressed again, it asks to leave the game.
        StoreScenes.PressBack();
        Run(1f);
        Assert.False(_boot.HospitalView.SurgeryMenuLogic.IsActive);
        Assert.False(PopUpManager.Instance.IsAnyActivePopUp());
        StoreScenes.PressBack();
        RunUntil(() => PopUpManager.Instance.CurrentPopUpController is SmallPopUpController, 5, "the exit prompt");
    }

    // Job: free play. The surgery menu's bone button opens a grinding surgery of that kind; its
    // blocks (the piece taken to the tray, the bone set along its line; then the fracture: the bone
    // pieces taken to the tray, set back and plated) run to the score screen; the surgery counts as
    // a grinding one, with the fracture's tray moves timed within the shipped efficiency, and the
    // grind level goes up for the next free surgery.
    [Fact]
    public void FreeSurgery_FromTheMenu_RaisesTheGrindLevel()
    {
        Assert.Equal(0, Profile.GrindSurgeryDifficultyLevel);
        OpenFreeSurgery(OperationTypes.BoneFix);
        Assert.Equal(100, Brief.SurgeryLifePoints);
        Assert.Equal(1, Profile.GrindSurgeryDifficultyLevel);
        Click(Brief.operationScreens[1].operationButton);
        PerformBlock("OB_Bone_01");
        PerformWoundBlock("OB_Bone_02");
        FinishOnScoreScreen();
        GoToHospital();

        ProfileSurgeryData surgery = Profile.LastSurgeries.Last();
        Assert.Equal("GR_BoneFix_01", surgery.missionId);
        Assert.True(surgery.fromGrinding);
        Assert.False(surgery.failed);
        Assert.Equal(100, surgery.finishLifePoints);
        Assert.Equal(1f, surgery.efficiency);
        Assert.Equal(1, Profile.SurgeriesStatistics[OperationTypes.BoneFix].completedGrinding);
        Assert.True(Errors == "", Errors);
    }

    // Job: wound-based blocks of free surgeries from the menu: the polyps burnt and healed; then the
    // tumor operation: the skin cut open and cleaned, the tumor cut round, taken to the tray and its
    // bed burnt and healed. Each runs to the score screen with no life lost and every step timed
    // within the shipped efficiency, and counts as a completed grinding surgery of its kind.
    [Fact]
    public void PolypAndTumorWounds_RunFromTheMenu()
    {
        foreach (var (type, blocks) in new[] { (OperationTypes.Polyp, new[] { "OB_Polyp_01" }), (OperationTypes.Tumor, new[] { "OB_Wound_Open", "OB_Tumor_01" }) })
        {
            OpenFreeSurgery(type);
            Click(Brief.operationScreens[1].operationButton);
            foreach (string block in blocks)
            {
                PerformWoundBlock(block);
            }
            FinishOnScoreScreen();
            GoToHospital();

            ProfileSurgeryData surgery = Profile.LastSurgeries.Last();
            Assert.False(surgery.failed);
            Assert.Equal(100, surgery.finishLifePoints);
            Assert.Equal(0, surgery.errors);
            Assert.Equal(1f, surgery.efficiency);
            Assert.Equal(1, Profile.SurgeriesStatistics[type].completedGrinding);
            Assert.True(Errors == "", Errors);
        }
    }

    // Rule: glass pulled the wrong way breaks (a life and an error, once the mistake cooldown from
    // the step's start has run out), and each part must then be pulled out to the tray; the wound is
    // then stitched and cleaned. Accuracy counts the error against the wound's three steps.
    [Fact]
    public void GlassPulledTheWrongWay_BreaksIntoParts()
    {
        OpenFreeSurgery(OperationTypes.ObjectRemoval);
        Click(Brief.operationScreens[1].operationButton);
        PerformBlock("OB_Glass_01");
        var glass = (GlassRemoval)OpenWound("OB_Glass_02");
        Run(3f);
        PickTool(OperationToolEntries.FORCEPS);
        Vector3 at = glass.bigGlass.transform.position;
        Touch(Along(at, at + Vector3.down * 0.1f));
        Assert.False(glass.bigGlass.activeSelf);
        Assert.True(glass.glassParts.All(part => part.activeSelf));
        Assert.Equal(99, Brief.HudLogic.GetRemainingLifePoints());
        PerformWound(glass);
        FinishOnScoreScreen();

        ProfileSurgeryData surgery = Profile.LastSurgeries.Last();
        Assert.False(surgery.failed);
        Assert.Equal(99, surgery.finishLifePoints);
        Assert.Equal(1, surgery.errors);
        Assert.Equal(1f - 1f / 3, surgery.accuracy, 4);
        GoToHospital();
        Assert.Equal(1, Profile.SurgeriesStatistics[OperationTypes.ObjectRemoval].completedGrinding);
        Assert.True(Errors == "", Errors);
    }

    // Job: life running out. Every wrong tool costs a life and hides the guide; at none left the
    // fail screen shows and the operation ends failed: no points for life or time, no reputation, a
    // failure counted.
    [Fact]
    public void LifeRunningOut_FailsTheOperation()
    {
        OpenFreeSurgery(OperationTypes.ObjectRemoval);
        int reputation = ProfileManager.Instance.GetReputation();
        Click(Brief.operationScreens[1].operationButton);
        RunUntil(() => CurrentAction != null && !Brief.briefScreen.activeSelf, 10, "the block opens");
        // The first wrong tool hides the guide to the piece to pick.
        GameObject guide = Brief.HudLogic.woundHelperLogic.drag[0].gameObject;
        Assert.True(guide.activeInHierarchy);
        PickTool(OperationToolEntries.LASER);
        Assert.False(guide.activeInHierarchy);
        for (int i = 1; i < 100; i++)
        {
            PickTool(i % 2 == 0 ? OperationToolEntries.LASER : OperationToolEntries.SCALPEL);
        }
        Assert.Equal(0, Brief.HudLogic.GetRemainingLifePoints());
        RunUntil(() => Brief.FailOperationScreenLogic.EndOperationScreenGO.activeSelf, 10, "the fail screen shows");
        // The back key on the fail screen goes on to the score screen at once, as its continue does.
        StoreScenes.PressBack();
        RunUntil(() => Brief.ScoreScreenLogic.ScoreScreenObj.activeInHierarchy, 1, "the score screen shows");
        Assert.False(((GameObject)Field(Brief.PauseScreenLogic, "pauseObj")).activeSelf);

        ProfileSurgeryData surgery = Profile.LastSurgeries.Last();
        Assert.True(surgery.failed);
        Assert.Equal(100, surgery.errors);
        Assert.True(surgery.timeLeft > 0);
        Assert.Equal(0, surgery.lifePointsFinalScore + surgery.timeFinalScore);
        Assert.Equal((int)(100 * Multiplier(GeneralDataEntriesId.MistakePointsMultiplier)), surgery.mistakesFinalScore);
        Assert.Equal(0, surgery.finalScore);
        Assert.Equal(0, surgery.reputationFinal);
        Assert.False((bool)Field(Brief, "_ragequit"));
        GoToHospital();
        Assert.Equal(reputation, ProfileManager.Instance.GetReputation());
        Assert.Equal(1, Profile.SurgeriesStatistics[OperationTypes.ObjectRemoval].failed);
        Assert.True(Errors == "", Errors);
    }

    // Job: pause, resume and quit. The HUD's pause stops the clock until the pause screen's resume;
    // the back button pauses and a second back resumes; the pause screen's exit, once confirmed,
    // ends the operation as a failed rage quit.
    [Fact]
    public void PauseResumeAndQuit()
    {
        OpenFreeSurgery(OperationTypes.Stitch);
        Click(Brief.operationScreens[1].operationButton);
        RunUntil(() => CurrentAction != null && !Brief.briefScreen.activeSelf, 10, "the block opens");
        var pauseMenu = (GameObject)Field(Brief.PauseScreenLogic, "pauseObj");

        Brief.HudLogic.showPauseScreen();
        float left = Brief.HudLogic.getRemainingTime();
        Run(1f);
        Assert.True(pauseMenu.activeSelf);
        Assert.Equal(left, Brief.HudLogic.getRemainingTime());
        Brief.PauseScreenLogic.OnResumeButton();
        Run(1f);
        Assert.False(pauseMenu.activeSelf);
        Assert.True(Brief.HudLogic.getRemainingTime() < left - 0.9f);

        Brief.OnBackTransition();
        Assert.True(Brief.HudLogic.IsPaused);
        Brief.OnBackTransition();
        Assert.False(Brief.HudLogic.IsPaused);

        Brief.HudLogic.showPauseScreen();
        Brief.PauseScreenLogic.OnExitButton();
        RunUntil(() => PopUpManager.Instance.CurrentPopUpController != null, 5, "the exit confirmation shows");
        PopUpManager.Instance.CurrentPopUpController.OnAcceptButton();
        RunUntil(() => Brief.ScoreScreenLogic.ScoreScreenObj.activeInHierarchy, 5, "the score screen shows");

        ProfileSurgeryData surgery = Profile.LastSurgeries.Last();
        Assert.True(surgery.failed);
        Assert.True((bool)Field(Brief, "_ragequit"));
        Assert.Equal(100, surgery.finishLifePoints);
        Assert.Equal(0, surgery.reputationFinal);
        GoToHospital();
        Assert.Equal(1, Profile.SurgeriesStatistics[OperationTypes.Stitch].failed);
        Assert.True(Errors == "", Errors);
    }

    // An operation opened the way the task missions' call to action opens one: its operation rows
    // and its difficulty in the model.
    void OpenOperation(string operationId, int difficulty)
    {
        var model = new OperationMainViewModel
        {
            operationEntryId = "Rule_" + operationId,
            operationType = OperationTypes.Stitch,
            difficulty = difficulty,
            requiredOperationsID = new[] { operationId },
            requiredOperationsDescriptions = new[] { "SurgeryBriefing/Mission_Surgery_01_Desc" },
            unlockedRewardsImgPath = new[] { "None" },
            unlockedRewardsImgBundles = new[] { "None" },
            unlockedRewardsDescLocKey = new[] { "None" },
            unlockedContentType = new[] { "None" },
        };
        SceneTransitionManager.Instance.StartCoroutine(SceneTransitionManager.Instance.LoadSceneAsync(SceneIndexEnum.OperationScene, model));
        RunUntil(() => Brief != null && (bool)Field(Brief, "_isInitialized") && Brief.getDifficulty() == difficulty, 30, "the brief opens");
        Click(Brief.operationScreens[1].operationButton);
        RunUntil(() => CurrentAction != null && !Brief.briefScreen.activeSelf, 10, "the block opens");
    }

    // Rule: the QTE's timing follows the operation's difficulty: levels 3-4 take the medium and
    // 5-6 the hard rows of the shipped QTE config (1-2 the easy ones, as in the mission job). A
    // miss on the last life stops the QTE and fails the operation.
    [Fact]
    public void QteTimingFollowsTheDifficulty_AndAMissOnTheLastLifeFails()
    {
        foreach (var (difficulty, level) in new[] { (4, "Medium"), (6, "Hard") })
        {
            OpenOperation("OP_Stitch_01", difficulty);
            Assert.Equal(DataManager.Instance.DifficultyDataMap[difficulty].Startlifepoints, Brief.HudLogic.GetRemainingLifePoints());
            if (difficulty == 6)
            {
                for (int i = Brief.HudLogic.GetRemainingLifePoints(); i > 1; i--)
                {
                    PickTool(i % 2 == 0 ? OperationToolEntries.LASER : OperationToolEntries.FORCEPS);
                }
            }
            Perform(CurrentAction);
            RunUntil(() => Brief.operationController.IsPlayingQte && ActiveQteButton != null && State(ActiveQteButton) == QteButtonStates.ReduceCircle, 15, "the QTE starts");
            Assert.Equal(DataManager.Instance.QteConfigMap["QteCircleReductionTime" + level], (float)Field(ActiveQteButton, "_reduceCircleTime"));
            Assert.Equal(DataManager.Instance.QteConfigMap["QteCircleClickTime" + level], (float)Field(ActiveQteButton, "_clickTime"));
        }

        QteBlock block = UnityEngine.Object.FindObjectsOfType<QteBlock>().First(b => b.isActiveAndEnabled);
        RunUntil(() => State(ActiveQteButton) == QteButtonStates.End, 5, "the QTE part runs out");
        Assert.Equal(QteStates.Stopped, block.State);
        Assert.Equal(0, Brief.HudLogic.GetRemainingLifePoints());
        FinishOnScoreScreen(failed: true);
        ProfileSurgeryData surgery = Profile.LastSurgeries.Last();
        Assert.True(surgery.failed);
        Assert.Equal(30, surgery.errors);
    }
}

// The operation scene's objects as the scene holds them, built with the project's own classes; the opblock
// and QTE prefabs are the start's (OperationPrefabs).
static class SurgeryScenes
{
    public const string Bundle = "operations";

    // The score screen's button: the first tap only ends the counters while they run; one that leaves
    // starts the transition, so a second tap comes only after a first that stayed.
    public static void LeaveScoreScreen(ScoreScreenLogic score)
    {
        score.OnGoToHospital();
        if (SceneTransitionManager.Instance.IsAvailableForTransition())
        {
            score.OnGoToHospital();
        }
    }

    static GameObject Child(GameObject parent, string name, bool rect = false)
    {
        var child = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static T Add<T>(GameObject parent, string name) where T : Component
    {
        var child = Child(parent, name, typeof(T).IsSubclassOf(typeof(Graphic)) || typeof(T) == typeof(RectTransform));
        return child.GetComponent<T>() ?? child.AddComponent<T>();
    }

    static GameObject[] Objects(GameObject parent, string name, int count) => Enumerable.Range(0, count).Select(i => Child(parent, name + i)).ToArray();

    static RectTransform Canvas(GameObject parent, string name)
    {
        var rect = Child(parent, name, true).GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(Screen.width, Screen.height);
        return rect;
    }

    // The operation scene: the brief with its three operation slots, the surgery HUD with the six
    // tool buttons, the QTE HUD, the message panel, and the end-of-part, fail, pause, score and
    // unlock screens.
    public static void BuildOperationScene()
    {
        var root = new GameObject("OperationScene");
        root.SetActive(false);
        var brief = root.AddComponent<BriefSceneController>();
        brief.operationCamera = Add<Camera>(root, "OperationCamera");
        // The wounds' camera moves set its size: it is an orthographic camera.
        brief.operationCamera.orthographic = true;
        brief.linesCamera = Add<Camera>(root, "LinesCamera");
        var line = Child(root, "LineHelper");
        line.AddComponent<LineRenderer>();
        line.SetActive(false);
        brief.lineHelper = line;
        brief.briefScreen = Child(root, "BriefScreen");
        brief.operationButtonsAnimator = Add<Animator>(brief.briefScreen, "OperationButtons");
        var briefLogic = Add<BriefScreenLogic>(brief.briefScreen, "BriefScreenLogic");
        Boot.Set(briefLogic, "_buttonSelectionInClip", new AnimationClip { length = 0.5f });
        Boot.Set(briefLogic, "_fadeBackground", Add<Image>(brief.briefScreen, "FadeBackground"));
        Boot.Set(briefLogic, "_consumableHypothermyToggle", Add<Toggle>(Child(brief.briefScreen, "Consumables"), "HypothermyToggle"));
        Boot.Set(brief, "_briefScreenLogic", briefLogic);
        brief.operationScreens = new BriefSceneController.OperationScreens[3];
        for (int i = 0; i < 3; i++)
        {
            var slot = Child(brief.briefScreen, "Operation" + (i + 1));
            var button = slot.AddComponent<Button>();
            int number = i;
            button.onClick.AddListener(() =>
            {
                if (number == 0) briefLogic.OnPressOperation1();
                else if (number == 1) briefLogic.OnPressOperation2();
                else briefLogic.OnPressOperation3();
            });
            brief.operationScreens[i] = new BriefSceneController.OperationScreens
            {
                operationButton = button,
                buttonsSelectionObject = Child(slot, "Selected"),
                buttonTitle = Add<Text>(slot, "Title"),
                buttonImage = Add<Image>(slot, "Image"),
                buttonsFinish = Child(slot, "Finished"),
                buttonsHighlight = Child(slot, "Highlight"),
            };
        }
        Boot.Set(brief, "_backButton", Child(brief.briefScreen, "BackButton"));
        Boot.Set(brief, "_hudLogic", BuildHud(root));
        Boot.Set(brief, "_qteHud", BuildQteHud(root));
        var messages = Add<SurgeryMessageSystemLogic>(root, "Messages");
        Boot.Set(messages, "_entryAnimation", new AnimationClip { length = 0.5f });
        Boot.Set(messages, "_exitAnimation", new AnimationClip { length = 0.5f });
        Boot.Set(brief, "_surgeryMessageLogic", messages);
        Boot.Set(brief, "_endOperationScreenLogic", Add<EndOperationScreenLogic>(root, "EndOperationScreen"));
        Boot.Set(brief, "_failOperationScreenLogic", Add<EndOperationScreenLogic>(root, "FailOperationScreen"));
        Boot.Set(brief, "_countdownTime", 2f);
        var score = Add<ScoreScreenLogic>(root, "ScoreScreen");
        // The consumable badges share one group, which the score screen shows or hides.
        GameObject badges = Child(score.gameObject, "ConsumableBadges");
        Boot.Set(score, "_consumableInsuranceObj", Child(badges, "Insurance"));
        Boot.Set(score, "_consumableCampaignObj", Child(badges, "Campaign"));
        Boot.Set(score, "_playerRankView", Add<PlayerRankView>(score.gameObject, "PlayerRank"));
        Boot.Set(brief, "_scoreScreenLogic", score);
        var topBar = Add<PlayerTopBarLogic>(root, "PlayerTopBar");
        topBar.gameObject.AddComponent<RectTransform>();
        Boot.Set(topBar, "_playerRank", Add<PlayerRankView>(topBar.gameObject, "PlayerRank"));
        Boot.Set(brief, "_playerHudLogic", topBar);
        FillScene(root);
        root.SetActive(true);
    }

    static OperationHudLogic BuildHud(GameObject root)
    {
        var hudObject = Child(root, "Hud", true);
        hudObject.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        var hud = hudObject.AddComponent<OperationHudLogic>();
        var tools = Child(hudObject, "Tools");
        var buttons = new List<OperationHudButtonLogic>();
        for (OperationToolEntries tool = OperationToolEntries.NEEDLE_THREAD; tool < OperationToolEntries.MAX; tool++)
        {
            var button = Child(tools, tool.ToString());
            button.AddComponent<Animator>();
            var logic = button.AddComponent<OperationHudButtonLogic>();
            logic.buttonType = tool;
            button.AddComponent<Button>().onClick.AddListener(logic.OnButtonClick);
            buttons.Add(logic);
        }
        Boot.Set(hud, "_buttons", buttons);
        Boot.Set(hud, "_buttonsToolNames", Objects(tools, "ToolName", buttons.Count).ToList());
        Boot.Set(hud, "_buttonsGlow", Objects(tools, "ToolGlow", buttons.Count).ToList());
        Boot.Set(hud, "_toolsGroupObj", tools);
        Boot.Set(hud, "myCanvas", hudObject.GetComponent<RectTransform>());
        var life = Add<LifeLabelLogic>(hudObject, "Life");
        Boot.Set(hud, "_lifeLabelLogic", life);
        Boot.Set(hud, "_feedbackLogic", Feedback(hudObject));
        var progress = Child(hudObject, "Progress");
        Boot.Set(hud, "progressSteps", Objects(progress, "Step", 6));
        Boot.Set(hud, "progressLines", Objects(progress, "Line", 6));
        Boot.Set(hud, "progressStepsSucceed", Objects(progress, "Succeed", 6));
        var helpers = Add<WoundHelpersLogic>(hudObject, "WoundHelpers");
        helpers.stitches = Enumerable.Range(0, 6).Select(i => Add<RectTransform>(helpers.gameObject, "Stitch" + i)).ToArray();
        helpers.polyps = Enumerable.Range(0, 6).Select(i => Add<RectTransform>(helpers.gameObject, "Polyp" + i)).ToArray();
        helpers.drag = Enumerable.Range(0, 6).Select(i => Add<RectTransform>(helpers.gameObject, "Drag" + i)).ToArray();
        helpers.dragDirection = Enumerable.Range(0, 6).Select(i => Add<RectTransform>(helpers.gameObject, "DragDirection" + i)).ToArray();
        helpers.deformDirection = Enumerable.Range(0, 6).Select(i => Add<RectTransform>(helpers.gameObject, "DeformDirection" + i)).ToArray();
        helpers.screwEffects = Enumerable.Range(0, 6).Select(i => Add<RectTransform>(helpers.gameObject, "Screw" + i)).ToArray();
        helpers.dot = Enumerable.Range(0, 6).Select(i => Add<RectTransform>(helpers.gameObject, "Dot" + i)).ToArray();
        // A tutorial per helper; the drag's has one for taking pieces out and one for putting them back.
        Boot.Set(helpers, "_tutorialObjects", new[] { WoundHelpersLogic.HelperType.Cut, WoundHelpersLogic.HelperType.Antiseptic, WoundHelpersLogic.HelperType.Stitch,
            WoundHelpersLogic.HelperType.Polyp, WoundHelpersLogic.HelperType.Tumor, WoundHelpersLogic.HelperType.Drag }.Select(type => new WoundTutorialObject
            {
                helperType = type,
                helperTransforms = Enumerable.Range(0, type == WoundHelpersLogic.HelperType.Drag ? 2 : 1).Select(i => Add<RectTransform>(helpers.gameObject, type + "Tutorial" + i)).ToArray(),
            }).ToList());
        hud.woundHelperLogic = helpers;
        return hud;
    }

    static FeedbackLogic Feedback(GameObject hud)
    {
        var feedback = Add<FeedbackLogic>(hud, "Feedback");
        Boot.Set(feedback, "goodAnimClip", new AnimationClip { length = 0.5f });
        Boot.Set(feedback, "badAnimClip", new AnimationClip { length = 0.5f });
        return feedback;
    }

    static OperationQteHudLogic BuildQteHud(GameObject root)
    {
        var qteHud = Add<OperationQteHudLogic>(root, "QteHud");
        Boot.Set(qteHud, "_lifeLabelLogic", Add<LifeLabelLogic>(qteHud.gameObject, "Life"));
        Boot.Set(qteHud, "_feedbackLogic", Feedback(qteHud.gameObject));
        return qteHud;
    }
}
