using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssetBundles;
using UnityEngine;
using UnityEngine.UI;
using static Start.Boot;

namespace Start
{
    /// <summary>
    /// The host's part of the surgery: the opblock and QTE prefabs that the asset bundles hold, built with the
    /// project's own classes and registered before DataManager asks for them.
    /// </summary>
    public static class OperationPrefabs
    {
        // The opblock and QTE prefabs that the shipped rows (the configuration assets in configFolder) name,
        // registered with the asset-bundle stand-in under their bundle and name, and the surgery tutorial's prefab.
        public static void Register(string configFolder)
        {
            foreach (OperationsOpblocksDataEntriesData opblock in Rows<OperationsOpblocksDataEntries>(configFolder).dataArray)
            {
                AssetBundleManager.RegisterObject(opblock.Assetbundlename, opblock.Assetname,
                    Wounds.TryGetValue(opblock.Assetname, out var wound) ? WoundStage(opblock, wound) : ActionStage(opblock, Opblocks[opblock.Assetname]));
            }
            foreach (QteElementsDataEntriesData element in Rows<QteElementsDataEntries>(configFolder).dataArray)
            {
                AssetBundleManager.RegisterObject(element.Assetbundlename, element.Assetname, QteButtonBlock(element.Assetname));
            }
            Resources.RegisterPrefab("Tutorials/Surgery", Prefab("SurgeryTutorial"));
        }

        // A configuration asset's rows, read from its JSON file.
        static T Rows<T>(string configFolder) where T : ScriptableObject
        {
            var rows = ScriptableObject.CreateInstance<T>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(configFolder, typeof(T).Name + ".json")), rows);
            return rows;
        }

        static T Add<T>(GameObject parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

        public enum Kind { Cut, Suction, Stitch, Paint, Pick, Deform }

        // The actions each action opblock holds, in order.
        public static readonly Dictionary<string, Kind[]> Opblocks = new Dictionary<string, Kind[]>
        {
            ["OB_Stitch_Open"] = new[] { Kind.Cut, Kind.Suction },
            ["OB_Stitch_Close"] = new[] { Kind.Stitch, Kind.Paint },
            ["OB_Glass_01"] = new[] { Kind.Pick },
            ["OB_Bone_01"] = new[] { Kind.Pick, Kind.Deform },
            ["OB_Brain_01"] = new[] { Kind.Suction, Kind.Paint },
        };

        public static OperationToolEntries ToolOf(Kind kind)
        {
            switch (kind)
            {
                case Kind.Cut: return OperationToolEntries.SCALPEL;
                case Kind.Suction: return OperationToolEntries.SUCTION;
                case Kind.Stitch: return OperationToolEntries.NEEDLE_THREAD;
                case Kind.Paint: return OperationToolEntries.APPLICATOR;
                default: return OperationToolEntries.FORCEPS;
            }
        }

        // A flat square of n x n cells, 2 units wide, facing the camera, with its UVs over the square.
        // moved shifts the vertices of the middle column (x = 0) back by 0.3, as an opened cut.
        static Mesh Square(bool moved = false, int n = 8)
        {
            var vertices = new List<Vector3>();
            var uv = new List<Vector2>();
            var triangles = new List<int>();
            for (int y = 0; y <= n; y++)
            {
                for (int x = 0; x <= n; x++)
                {
                    vertices.Add(new Vector3(-1f + 2f * x / n, -1f + 2f * y / n, moved && x == n / 2 ? 0.3f : 0f));
                    uv.Add(new Vector2((float)x / n, (float)y / n));
                }
            }
            for (int y = 0; y < n; y++)
            {
                for (int x = 0; x < n; x++)
                {
                    int i = y * (n + 1) + x;
                    triangles.AddRange(new[] { i, i + n + 1, i + 1, i + 1, i + n + 1, i + n + 2 });
                }
            }
            var mesh = new Mesh { vertices = vertices.ToArray(), uv = uv.ToArray(), triangles = triangles.ToArray() };
            mesh.RecalculateNormals();
            return mesh;
        }

        static Texture2D Texture(int size, Color color)
        {
            var texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
            texture.SetPixels(Enumerable.Repeat(color, size * size).ToArray());
            texture.Apply();
            return texture;
        }

        // A touchable surface: the square mesh with its collider and a skin texture of its own.
        static MeshFilter Surface(GameObject parent, string name, bool moved = false)
        {
            var surface = Child(parent, name);
            var filter = surface.AddComponent<MeshFilter>();
            filter.sharedMesh = Square(moved);
            surface.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { mainTexture = Texture(32, Color.white) };
            surface.AddComponent<MeshCollider>();
            return filter;
        }

        // A shape the blend actions move the surface's vertices from or to: the mesh only.
        static MeshFilter Shape(GameObject parent, string name, bool moved)
        {
            var shape = Child(parent, name);
            shape.SetActive(false);
            var filter = shape.AddComponent<MeshFilter>();
            filter.sharedMesh = Square(moved);
            return filter;
        }

        static GameObject Point(GameObject parent, string name, Vector3 local, float areaSize = 0f)
        {
            var point = Child(parent, name);
            point.transform.localPosition = local;
            if (areaSize > 0f)
            {
                point.AddComponent<OperationAreaHelper>().areaSize = areaSize;
            }
            return point;
        }

        // An action stage: the OperationStage and its wound, an OperationActionController with its own
        // orthographic camera 10 units in front of the field, and one surface per action side by side.
        // The block's start message opens its first action and its end message closes the last.
        static GameObject ActionStage(OperationsOpblocksDataEntriesData opblock, Kind[] kinds)
        {
            string name = opblock.Assetname;
            var stage = Prefab(name);
            var wound = Prefab(name + "_Wound");
            var controller = wound.AddComponent<OperationActionController>();
            var camera = Add<Camera>(wound, "Camera");
            camera.orthographic = true;
            camera.orthographicSize = 1f;
            camera.transform.position = new Vector3(0f, 0f, -10f);
            controller.mainCamera = camera;
            controller.startAnimation = string.Empty;
            var actions = new List<OperationActionController.OpActionsConfig>();
            for (int i = 0; i < kinds.Length; i++)
            {
                var place = Child(wound, kinds[i] + "Area" + i);
                place.transform.localPosition = new Vector3((i - (kinds.Length - 1) / 2f) * 0.9f, -0.2f, 0f);
                place.transform.localScale = Vector3.one * 0.4f;
                OperationActionBase action = Action(kinds[i], place, controller);
                actions.Add(new OperationActionController.OpActionsConfig
                {
                    opActionConfig = action,
                    endAnimation = string.Empty,
                    startMessage = i == 0 ? opblock.Startmessageid : "NONE",
                    endMessage = i == kinds.Length - 1 ? opblock.Endmessageid : "NONE",
                });
            }
            controller.operationActionsConfig = actions.ToArray();
            FillScene(wound);
            var operationStage = stage.AddComponent<OperationStage>();
            operationStage.woundPrefab = wound;
            FillScene(stage);
            return stage;
        }

        static OperationActionBase Action(Kind kind, GameObject place, OperationActionController controller)
        {
            switch (kind)
            {
                case Kind.Cut:
                {
                    var cut = place.AddComponent<OperationBlendCut>();
                    cut.myMeshFilter = Surface(place, "Skin");
                    cut.startMeshFilter = Shape(place, "Closed", false);
                    cut.targetMeshFilter = Shape(place, "Opened", true);
                    cut.cutTexture = Texture(32, Color.red);
                    cut.brush = Texture(6, Color.white);
                    cut.brushSize = 0.3f;
                    cut.cutDefinitions = new[]
                    {
                        new OperationBlendCut.CutDefinition
                        {
                            cutArea = new[] { Point(place, "CutArea", Vector3.zero, 2f).GetComponent<OperationAreaHelper>() },
                            helperObjects = new[] { Point(place, "CutStart", new Vector3(0f, 0.9f, 0f)), Point(place, "CutEnd", new Vector3(0f, -0.9f, 0f)) },
                            cutCompletionToFinish = 0.8f,
                        },
                    };
                    return cut;
                }
                case Kind.Suction:
                {
                    var filter = Surface(place, "Fluid");
                    var suction = filter.gameObject.AddComponent<OperationSuction>();
                    suction.myMeshFilter = filter;
                    suction.suctionRelativeSpeed = 1f;
                    suction.endFluidPos = filter.transform.position + new Vector3(0f, 0f, 0.5f);
                    suction.extraColliders = new MeshCollider[0];
                    return suction;
                }
                case Kind.Stitch:
                {
                    var stitch = place.AddComponent<OperationBlendStitch>();
                    stitch.myMeshFilter = Surface(place, "Skin", true);
                    stitch.startMeshFilter = Shape(place, "Opened", true);
                    stitch.targetMeshFilter = Shape(place, "Closed", false);
                    stitch.stitchWoundTexture = Texture(4, Color.black);
                    stitch.brushSize = 0.6f;
                    stitch.brushSolidSize = 0.3f;
                    stitch.helperObjects = new[]
                    {
                        Point(stitch.myMeshFilter.gameObject, "StitchTop", new Vector3(0f, 0.75f, 0f), 0.5f).GetComponent<OperationAreaHelper>(),
                        Point(stitch.myMeshFilter.gameObject, "StitchBottom", new Vector3(0f, -0.75f, 0f), 0.5f).GetComponent<OperationAreaHelper>(),
                    };
                    return stitch;
                }
                case Kind.Paint:
                {
                    var paint = place.AddComponent<OperationPaint>();
                    paint.myMeshFilter = Surface(place, "Skin");
                    paint.paintTool = ToolOf(kind);
                    paint.paintTexture2d = Texture(32, Color.green);
                    paint.brush = Texture(8, Color.white);
                    paint.paintDefinitions = new[]
                    {
                        new OperationPaint.PaintDefinition { paintArea = Point(place, "PaintArea", Vector3.zero, 1.5f).GetComponent<OperationAreaHelper>(), pixelsCompletedToFinish = 150 },
                    };
                    return paint;
                }
                case Kind.Pick:
                {
                    var pick = place.AddComponent<OperationPickObjectsNew>();
                    pick.myMeshFilter = Surface(place, "Body");
                    var piece = Surface(place, "Piece");
                    piece.transform.localPosition = new Vector3(0f, 0f, -0.5f);
                    piece.transform.localScale = Vector3.one * 0.3f;
                    pick.pickObjectsColliders = new[] { piece.GetComponent<MeshCollider>() };
                    pick.useDeformation = false;
                    if (controller.trayController == null)
                    {
                        controller.trayController = Tray(controller.gameObject);
                    }
                    return pick;
                }
                default:
                {
                    var deform = place.AddComponent<OperationBlendDeform>();
                    deform.myMeshFilter = Surface(place, "Bone");
                    deform.startMeshFilter = Shape(place, "Broken", false);
                    deform.deformDefinitions = new[]
                    {
                        new OperationBlendDeform.DeformDefinition
                        {
                            targetMeshFilter = Shape(place, "Set", true),
                            startPoint = Point(place, "DeformStart", new Vector3(0f, -0.6f, 0f)),
                            targetPoint = Point(place, "DeformEnd", new Vector3(0f, 0.6f, 0f)),
                        },
                    };
                    return deform;
                }
            }
        }

        // The tray the picked pieces go to: its own camera like the wound's, and the tray's surface at
        // the top of the screen on its own layer.
        const int TrayLayer = 8;

        static NewTrayController Tray(GameObject wound)
        {
            var trayRoot = Child(wound, "Tray");
            var tray = trayRoot.AddComponent<NewTrayController>();
            tray.trayCamera = Add<Camera>(trayRoot, "TrayCamera");
            tray.trayCamera.orthographic = true;
            tray.trayCamera.orthographicSize = 1f;
            tray.trayCamera.transform.position = new Vector3(0f, 0f, -10f);
            tray.trayAnimator = trayRoot.AddComponent<Animator>();
            tray.trayObject = Surface(trayRoot, "TrayObject").gameObject;
            tray.trayObject.layer = TrayLayer;
            tray.trayObject.transform.position = new Vector3(0f, 0.75f, 0f);
            tray.trayObject.transform.localScale = new Vector3(0.6f, 0.2f, 1f);
            tray.trayHideTime = 0.5f;
            return tray;
        }

        // The wounds of the wound-based opblocks, by asset name: each builds its wound on the wound
        // prefab's object, the glass wound and the opening cut on a skin with a cut line.
        public static readonly Dictionary<string, Func<GameObject, WoundBase>> Wounds = new Dictionary<string, Func<GameObject, WoundBase>>
        {
            ["OB_Polyp_01"] = PolypWound,
            ["OB_Glass_02"] = wound => GlassWound(CutWound<GlassRemoval>(wound, EnterWound.EnterWoundState.RemoveGlass, EnterWound.EnterWoundState.Stitch, EnterWound.EnterWoundState.Antiseptic)),
            ["OB_Bone_02"] = BoneWound,
            ["OB_Wound_Open"] = wound => CutWound<EnterWound>(wound, EnterWound.EnterWoundState.Cut, EnterWound.EnterWoundState.Antiseptic),
            ["OB_Tumor_01"] = TumorWound,
        };

        // Where the wounds' parts lie, in the wound's space: the polyps, the tumor and its bed, the bone
        // pieces and the plate. The cut runs from (0, 0.5) down to (0, -0.5).
        public static readonly Vector3[] PolypCentres = { new Vector3(-0.4f, 0.1f, -0.05f), new Vector3(0.4f, 0.1f, -0.05f) };
        public const float PolypHalf = 0.2f, TumorHalf = 0.2f, TumorBedHalf = 0.25f;
        public static readonly Vector3[] BonePlaces = { new Vector3(-0.25f, 0f, -0.4f), new Vector3(0.25f, 0f, -0.4f) };
        public static readonly Vector3 PlatePlace = new Vector3(0f, 0f, -0.45f);

        // A wound stage: the OperationStage with a camera move of each kind that the operations name
        // (in: the camera zooms from size 2 to 1; out: back), and the wound prefab: the wound with its
        // one camera slot, 10 units in front of the body, looking at it. The wound lies in its XY plane
        // with no rotation of its parts, as the stage and wound copies are set to new Quaternion().
        static GameObject WoundStage(OperationsOpblocksDataEntriesData opblock, Func<GameObject, WoundBase> build)
        {
            var stage = Prefab(opblock.Assetname);
            var woundObject = Prefab(opblock.Assetname + "_Wound");
            WoundBase wound = build(woundObject);
            wound.cameras = new[]
            {
                new CameraDefinitions { camPosition = Point(woundObject, "CameraPosition", new Vector3(0f, 0f, -10f)).transform, camTarget = Point(woundObject, "CameraTarget", Vector3.zero).transform },
            };
            var operationStage = stage.AddComponent<OperationStage>();
            operationStage.woundPrefab = woundObject;
            operationStage.defaultCamSize = 1f;
            operationStage.cameraMovements = new[] { SurgeryController.MoveType.ZoomInStart, SurgeryController.MoveType.ZoomInEnter, SurgeryController.MoveType.ZoomOutExit, SurgeryController.MoveType.ZoomOutEnd }
                .Select(type => new CameraMovementDefinitions
                {
                    type = type,
                    moveTime = 0.5f,
                    startCamSize = type <= SurgeryController.MoveType.ZoomInEnter ? 2f : 1f,
                    endCamSize = type <= SurgeryController.MoveType.ZoomInEnter ? 1f : 2f,
                }).ToArray();
            FillScene(stage);
            return stage;
        }

        // A mesh of flat patches facing the camera, one submesh each: each a grid of n x n cells over
        // its square, with its own UVs over the square; hole leaves cells out, colour gives each vertex
        // its colour.
        sealed class Patches
        {
            readonly List<Vector3> vertices = new List<Vector3>();
            readonly List<Vector2> uv = new List<Vector2>();
            readonly List<Color> colors = new List<Color>();
            readonly List<int[]> submeshes = new List<int[]>();

            public Patches Add(Vector3 centre, float half, int n, Func<int, int, bool> hole = null, Func<int, int, Color> colour = null)
            {
                int first = vertices.Count;
                for (int y = 0; y <= n; y++)
                {
                    for (int x = 0; x <= n; x++)
                    {
                        vertices.Add(centre + new Vector3(-half + 2f * half * x / n, -half + 2f * half * y / n, 0f));
                        uv.Add(new Vector2((float)x / n, (float)y / n));
                        colors.Add(colour == null ? Color.white : colour(x, y));
                    }
                }
                var triangles = new List<int>();
                for (int y = 0; y < n; y++)
                {
                    for (int x = 0; x < n; x++)
                    {
                        if (hole == null || !hole(x, y))
                        {
                            int i = first + y * (n + 1) + x;
                            triangles.AddRange(new[] { i, i + n + 1, i + 1, i + 1, i + n + 1, i + n + 2 });
                        }
                    }
                }
                submeshes.Add(triangles.ToArray());
                return this;
            }

            public Mesh Mesh()
            {
                var mesh = new Mesh { vertices = vertices.ToArray(), uv = uv.ToArray(), colors = colors.ToArray(), subMeshCount = submeshes.Count };
                for (int i = 0; i < submeshes.Count; i++)
                {
                    mesh.SetTriangles(submeshes[i], i);
                }
                mesh.RecalculateNormals();
                return mesh;
            }
        }

        // A touchable mesh of the wound: the mesh, a material per submesh showing its texture, and its
        // collider.
        static MeshFilter WoundMesh(GameObject parent, string name, Vector3 local, float scale, Mesh mesh, params Texture2D[] textures)
        {
            var part = Child(parent, name);
            part.transform.localPosition = local;
            part.transform.localScale = Vector3.one * scale;
            var filter = part.AddComponent<MeshFilter>();
            filter.sharedMesh = mesh;
            part.AddComponent<MeshRenderer>().materials = textures.Select(texture => new Material(Shader.Find("Standard")) { mainTexture = texture }).ToArray();
            part.AddComponent<MeshCollider>();
            return filter;
        }

        static WoundBase.PaintTextures PaintTextures() => new WoundBase.PaintTextures
        {
            start = Texture(32, Color.red),
            burn = Texture(32, Color.black),
            heal = Texture(32, Color.green),
            clean = Texture(32, Color.white),
        };

        // The wounds' tray, which they place at the top of the screen: its animator, its dish (the
        // renderer the pieces are put on), its highlight, and a place on it for each of two pieces.
        static TrayController WoundTray(string name)
        {
            var tray = Prefab(name).AddComponent<TrayController>();
            tray.gameObject.AddComponent<Animator>();
            Child(tray.gameObject, "Dish").AddComponent<MeshRenderer>();
            tray.TrayHighlight = Child(tray.gameObject, "Highlight");
            tray.TrayHighlight.SetActive(false);
            var places = Child(tray.gameObject, "Places").AddComponent<TrayConfiguration>();
            places.TrayPositions = new[] { Point(places.gameObject, "Place0", new Vector3(-0.3f, -0.2f, 0f)).transform, Point(places.gameObject, "Place1", new Vector3(0.3f, -0.2f, 0f)).transform };
            Boot.Set(tray, "_trayConfigurations", new[] { places });
            return tray;
        }

        // Polyps: two on the body, each its own submesh showing the polyp's start texture.
        static WoundBase PolypWound(GameObject wound)
        {
            var polyp = wound.AddComponent<PolypRemoval>();
            var mesh = new Patches().Add(Vector3.zero, 1f, 8).Add(PolypCentres[0], PolypHalf, 4).Add(PolypCentres[1], PolypHalf, 4).Mesh();
            polyp.polypTextures = new[] { PaintTextures() };
            polyp._myMeshFilter = WoundMesh(wound, "Body", Vector3.zero, 1f, mesh, Texture(32, Color.white), polyp.polypTextures[0].start, polyp.polypTextures[0].start);
            polyp._meshRenderer = polyp._myMeshFilter.GetComponent<MeshRenderer>();
            polyp.burnBrushTexture = Texture(8, Color.white);
            polyp.healBrushTexture = Texture(8, Color.white);
            polyp.wrongToolMessage = SpecialMessages.Message1;
            polyp.mistakeMessage = SpecialMessages.Message2;
            polyp.burnInactivityMessage = polyp.healInactivityMessage = SpecialMessages.Message3;
            return polyp;
        }

        // A skin of 8 x 8 cells over the square with a cut down its middle column, from the yellow start
        // (y 0.5) to the red end (y -0.5). Between them the column's vertices are doubled, one for the
        // cells on each side: the left wall (blue) and the right wall (green); a strip of wound bed joins
        // the walls, so the cut opens between them.
        static Mesh CutSkin()
        {
            const int n = 8, top = 6, bottom = 2;
            var vertices = new List<Vector3>();
            var uv = new List<Vector2>();
            var colors = new List<Color>();
            var left = new int[n + 1, n + 1];
            var right = new int[n + 1, n + 1];
            for (int y = 0; y <= n; y++)
            {
                for (int x = 0; x <= n; x++)
                {
                    bool wall = x == n / 2 && y > bottom && y < top;
                    left[x, y] = vertices.Count;
                    vertices.Add(new Vector3(-1f + 2f * x / n, -1f + 2f * y / n, 0f));
                    uv.Add(new Vector2((float)x / n, (float)y / n));
                    colors.Add(x != n / 2 ? Color.white : y == top ? new Color(1f, 1f, 0f) : y == bottom ? Color.red : wall ? Color.blue : Color.white);
                    right[x, y] = left[x, y];
                    if (wall)
                    {
                        right[x, y] = vertices.Count;
                        vertices.Add(vertices[left[x, y]]);
                        uv.Add(uv[left[x, y]]);
                        colors.Add(Color.green);
                    }
                }
            }
            var triangles = new List<int>();
            for (int y = 0; y < n; y++)
            {
                for (int x = 0; x < n; x++)
                {
                    int[,] side = x < n / 2 ? left : right;
                    triangles.AddRange(new[] { side[x, y], side[x, y + 1], side[x + 1, y], side[x + 1, y], side[x, y + 1], side[x + 1, y + 1] });
                }
            }
            for (int y = bottom; y < top; y++)
            {
                triangles.AddRange(new[] { left[n / 2, y], left[n / 2, y + 1], right[n / 2, y], right[n / 2, y], left[n / 2, y + 1], right[n / 2, y + 1] });
            }
            var mesh = new Mesh { vertices = vertices.ToArray(), uv = uv.ToArray(), colors = colors.ToArray(), triangles = triangles.ToArray() };
            mesh.RecalculateNormals();
            return mesh;
        }

        // A cut wound (EnterWound or its glass kind) on the cut skin, going through the given states;
        // each state tells the shipped wrong tool, mistake and inactivity messages. The cut opens a
        // little (cut factor 20); a strand may start up to 0.3 from it, and it is closed once no open
        // span of it is over 0.35.
        static T CutWound<T>(GameObject wound, params EnterWound.EnterWoundState[] states) where T : EnterWound
        {
            var cut = wound.AddComponent<T>();
            cut._myMeshFilter = WoundMesh(wound, "Skin", Vector3.zero, 1f, CutSkin(), Texture(64, Color.white));
            cut._meshRenderer = cut._myMeshFilter.GetComponent<MeshRenderer>();
            cut.woundStatesDef = states.Select(state => new EnterWound.StatePartDef
            {
                state = state,
                wrongToolMessage = SpecialMessages.Message1,
                mistakeMessage = SpecialMessages.Message2,
                inactivityMessage = SpecialMessages.Message3,
            }).ToArray();
            cut.cutFactor = 20f;
            cut.maxStitchDist = 0.3f;
            cut.stitchCloseDistance = 0.35f;
            cut.cutWoundTexture = Texture(64, Color.red);
            cut.cutBrushTexture = Texture(8, Color.white);
            cut.bodyAntisepticTexture = Texture(64, Color.yellow);
            cut.antisepticBrushTexture = Texture(8, Color.white);
            cut.stitchWoundTexture = Texture(4, Color.black);
            cut.cutWoundOpenTexture = Texture(64, Color.red);
            cut.cutHealedTexture = Texture(64, Color.white);
            return cut;
        }

        // A glass piece: a square whose red vertex (bottom middle) and green vertex (top middle) give the
        // way it comes out.
        static GameObject GlassPiece(GameObject wound, string name, Vector3 local, float scale)
        {
            var mesh = new Patches().Add(Vector3.zero, 1f, 2, colour: (x, y) => x == 1 && y == 0 ? Color.red : x == 1 && y == 2 ? Color.green : Color.white).Mesh();
            return WoundMesh(wound, name, local, scale, mesh, Texture(8, Color.white)).gameObject;
        }

        // The glass in the cut, and the two parts it breaks into.
        static WoundBase GlassWound(GlassRemoval glass)
        {
            glass.bigGlass = GlassPiece(glass.gameObject, "Glass", new Vector3(0f, 0f, -0.05f), 0.3f);
            glass.glassParts = new[] { GlassPiece(glass.gameObject, "Part0", new Vector3(-0.15f, 0f, -0.05f), 0.1f), GlassPiece(glass.gameObject, "Part1", new Vector3(0.15f, 0f, -0.05f), 0.1f) };
            glass.glassBreakMessage = SpecialMessages.Message2;
            glass.trayPrefab = WoundTray("GlassTray");
            return glass;
        }

        // A broken bone: two pieces lying over the leg, the plate and its two screws.
        static WoundBase BoneWound(GameObject wound)
        {
            var bone = wound.AddComponent<BoneFracture>();
            bone._myMeshFilter = WoundMesh(wound, "Leg", Vector3.zero, 1f, Square(), Texture(32, Color.white));
            bone.bonesMaterial = new Material(Shader.Find("Standard"));
            bone.marrowMaterial = new Material(Shader.Find("Standard"));
            bone.boneParts = BonePlaces.Select((place, i) =>
            {
                var piece = WoundMesh(wound, "Bone" + i, place, 0.1f, Square(false, 2));
                piece.GetComponent<MeshRenderer>().sharedMaterial = bone.bonesMaterial;
                return piece.gameObject;
            }).ToArray();
            bone.metalPlate = WoundMesh(wound, "Plate", PlatePlace, 0.2f, Square(false, 2), Texture(8, Color.black)).gameObject;
            bone.screws = new[] { Point(bone.metalPlate, "Screw0", new Vector3(-0.5f, 0f, 0f)), Point(bone.metalPlate, "Screw1", new Vector3(0.5f, 0f, 0f)) };
            bone.bonesBloodTexture = Texture(8, Color.red);
            bone.marrowBloodTexture = Texture(8, Color.red);
            bone.bonesCleanTexture = Texture(8, Color.white);
            bone.marrowCleanTexture = Texture(8, Color.white);
            bone.wrongToolMessage = SpecialMessages.Message1;
            bone.mistakeMessage = SpecialMessages.Message2;
            bone.removeInactivityMessage = bone.fixInactivityMessage = bone.plateInactivityMessage = SpecialMessages.Message3;
            bone.trayPrefab = WoundTray("BoneTray");
            return bone;
        }

        // A tumor over its bed: the body (green round the bed) with a hole where the bed, its own
        // submesh, shows the bed's start texture; the tumor above it.
        static WoundBase TumorWound(GameObject wound)
        {
            var tumor = wound.AddComponent<TumorRemoval>();
            var mesh = new Patches()
                .Add(Vector3.zero, 1f, 8, hole: (x, y) => (x == 3 || x == 4) && (y == 3 || y == 4), colour: (x, y) => x >= 3 && x <= 5 && y >= 3 && y <= 5 ? Color.green : Color.white)
                .Add(Vector3.zero, TumorBedHalf, 4).Mesh();
            tumor.underTumorTexture = PaintTextures();
            tumor._myMeshFilter = WoundMesh(wound, "Body", Vector3.zero, 1f, mesh, Texture(32, Color.white), tumor.underTumorTexture.start);
            tumor._meshRenderer = tumor._myMeshFilter.GetComponent<MeshRenderer>();
            tumor.baseCollider = tumor._myMeshFilter.GetComponent<MeshCollider>();
            tumor.tumorMeshFilter = WoundMesh(wound, "Tumor", new Vector3(0f, 0f, -0.05f), TumorHalf, Square(false, 2), Texture(8, Color.red));
            tumor.tumorCollider = tumor.tumorMeshFilter.GetComponent<MeshCollider>();
            tumor.burnBrushTexture = Texture(8, Color.white);
            tumor.healBrushTexture = Texture(8, Color.white);
            tumor.cutWrongToolMessage = tumor.pickWrongToolMessage = tumor.burnWrongToolMessage = tumor.healWrongToolMessage = SpecialMessages.Message1;
            tumor.cutMistakeMessage = tumor.pickMistakeMessage = tumor.burnMistakeMessage = tumor.healMistakeMessage = SpecialMessages.Message2;
            tumor.cutInactivityMessage = tumor.pickInactivityMessage = tumor.burnInactivityMessage = tumor.healInactivityMessage = SpecialMessages.Message3;
            tumor.trayPrefab = WoundTray("TumorTray");
            return tumor;
        }

        // A QTE block of two parts on one button: each part shrinks the circle, then opens its tap window.
        static GameObject QteButtonBlock(string name)
        {
            var prefab = Prefab(name);
            var block = prefab.AddComponent<QteBlock>();
            var buttonObject = Child(prefab, "Button");
            var button = buttonObject.AddComponent<QteButton>();
            button.myAnimator = buttonObject.AddComponent<Animator>();
            button.circle = Add<RectTransform>(buttonObject, "Circle");
            button.innerCircle = Add<RectTransform>(buttonObject, "InnerCircle");
            button.glow = Add<RectTransform>(buttonObject, "Glow");
            button.circleImage = button.circle.gameObject.AddComponent<Image>();
            button.innerCircleImage = button.innerCircle.gameObject.AddComponent<Image>();
            block.startWaitTime = 1f;
            block.endWaitTime = 1f;
            block.endMessage = "SM_Qte_End";

            block.qteParts = Enumerable.Range(0, 2).Select(i => new QteBlock.QtePart
            {
                qte = button,
                timePerDifficulty = new[] { 4f, 4f, 4f },
                endAnimationTime = 0.5f,

                endCorrectMessage = "SM_Qte_Hit",
                endFailedMessage = "SM_Qte_Miss",
            }).ToArray();
            FillScene(prefab);
            // No animations play on the block's start and end, nor on a part's end.
            block.startAnimators = new Animator[0];
            block.startAnimationNames = new string[0];
            block.endAnimators = new Animator[0];
            block.endAnimationNames = new string[0];
            foreach (QteBlock.QtePart part in block.qteParts)
            {
                part.endQteAnimator = new Animator[0];
                part.endQteAnimationName = new string[0];
            }
            return prefab;
        }
    }
}
