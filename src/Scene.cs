/*
 * Runs one game location. Initialize finds the controllers, zoom objects, map and the children of
 * the "Things" object, loads their action tables and dialogs through Delineation, places the
 * heroes at the arrival transition and starts the opening scenario. Every frame, Update re-sorts
 * draw order and depth, updates active scene objects and reopens the dialog menu when a dialog
 * runs without a scenario. Input reaches ExecuteScenario, which picks a scenario text through a
 * fixed chain of fallbacks and hands it to PlayScenario; statusScene stays RUN_SCENARIO until
 * OnEndScenario unlocks it. The class also draws an outline mesh around an object's polygon
 * collider and exports and imports object, animation and hero-position state as flat number lists.
 * Most lookups identify objects by Utils.GetHashPositive of their names, and enumerating "this"
 * walks the direct children of "Things".
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Assets.Project.Scripts.Base.Scene.Dialog;

public class Scene : MonoBehaviour, SceneInterface
{
    private MeshRenderer renderer;
    private MeshFilter filter;
    /// <summary>
    /// Target spacing, in collider units, between resampled outline points in GenerateShape; a
    /// perimeter of 1.0 gives 20 points.
    /// </summary>
    private const float shapeSegment = 0.05f;
    /// <summary>
    /// Full width of the outline band. Each point becomes two vertices, half this width to either
    /// side.
    /// </summary>
    private const float shapeWidth = 0.04f;
    /// <summary>
    /// Number of neighbour-averaging passes that smooth the resampled outline.
    /// </summary>
    private const int relaxCount = 2;
    public MapPart currentMap;
    public bool FloatingCamera;
    public AudioClip SoundEffects;
    public AudioClip Music;
    public AudioClip[] ScenarioClips;
    /// <summary>
    /// Lock state of the scene. PlayScenario sets RUN_SCENARIO and OnEndScenario sets UNLOCK;
    /// After30seconds and the dialog reopening in Update wait on it.
    /// </summary>
    StatusScene statusScene = StatusScene.UNLOCK;
    private string DefaultScenario;
    private List<string> ScenarioStart;
    private List<string> Attributes;
    private SceneMap mapLocation;
    private SceneZoom[] zoomObjects;
    private ControllerObject[] playerObjects;
    public ControllerObject activeController;
    /// <summary>
    /// Hero name meant to be active. It is kept apart from activeController, so it survives when
    /// that hero is missing, and it decides InventoryID (1 for "anka", otherwise 0).
    /// </summary>
    private string activeControllerName;
    /// <summary>
    /// Inspector text of comma-separated name=order pairs, parsed by readZOrder.
    /// </summary>
    public string ZOrderStr;
    /// <summary>
    /// Maps a name hash to a draw order, filled from ZOrderStr and setZPos; getZPos reports it as
    /// 4000 minus the stored value.
    /// </summary>
    private Dictionary<int, int> sortObj;

    private List<SortSet> sortSets;

    /// <summary>
    /// Scene objects that had a zone collider and were enabled at Initialize. GetZoneColliders
    /// filters them again by their current state.
    /// </summary>
    private List<SceneObject> zoneColliderObjects;
    [SerializeField]
    public List<BoxCollider2D> CameraZones;
    private Dialogs dialogs;
    /// <summary>
    /// Dialog chosen by the last RunDialog. OnUserClicksDialog and the reopening in Update both use
    /// it.
    /// </summary>
    private int dialogId;
    /// <summary>
    /// True while the dialog menu is open, so Update does not open it a second time.
    /// </summary>
    private bool displayDialog;
    /// <summary>
    /// Inventory selector passed to Main.instance.InventoryFind: 1 when the stored hero name is
    /// "anka", otherwise 0.
    /// </summary>
    private int InventoryID;

    /// <summary>
    /// Multiplier on the outline's shift along the normal in GenerateShape.
    /// </summary>
    private const float offset = 1f;
    /// <summary>
    /// Last known bottom position of a hero. GetPosController returns it when no hero is active,
    /// and it is zero until one has been.
    /// </summary>
    private Vector3 oldPosition = Vector3.zero;

    private SceneObject oVich;
    private SceneObject oPetka;
    private Base.Scene.Delineation.Delineation delineation;

    /// <summary>
    /// Drops the current outline mesh and forgets the filter. GenerateShape calls it first, so the
    /// old outline vanishes even when no new one is built.
    /// </summary>
    public void ReleaseShape()
    {
        if (null != this.filter)
        {
            this.filter.mesh = null;
        }
        this.filter = null;
    }

    /// <summary>
    /// One closed outline: the resampled, smoothed points of a collider path and the object they
    /// belong to.
    /// </summary>
    class Shape
    {
        public Vector2[] path;
        public SceneObject sceneObject;
    }

    /// <summary>
    /// Builds a textured band mesh that traces each path of the object's PolygonCollider2D and
    /// draws just above the object. Nothing is built when the object is null, has colliderHighlight
    /// off or has no polygon collider. Each path is oriented, resampled at shapeSegment spacing and
    /// smoothed, then expanded into a quad strip whose vertices are given in world coordinates
    /// through the object's transform.
    /// </summary>
    public void GenerateShape(SceneObject sceneObject, Texture2D texture)
    {
        ReleaseShape();

        if (null == sceneObject)
        {
            return;
        }
        if (!sceneObject.colliderHighlight)
        {
            return;
        }
        var pc = sceneObject.gameObject.GetComponent<PolygonCollider2D>();
        if (null == pc)
        {
            return;
        }

        Shape[] shapes = new Shape[pc.pathCount];
        int shapesCount = 0;
        for (int j = 0; j < pc.pathCount; ++j)
        {
            Shape shape = new Shape();
            // The slot is stored before the empty-path check; an empty path's Shape is overwritten
            // by the next one, and the array is cut to the filled slots after the loop.
            shapes[shapesCount] = shape;

            shape.sceneObject = sceneObject;

            var p = pc.GetPath(j);
            if (p.Length < 1)
            {
                continue;
            }

            // ensure path is correctly oriented (counter-clockwise)
            int inwardVotes = 0;
            int totalVotes = 0;
            var center = new Vector2(0, 0);
            for (int i = 0; i < p.Length; ++i)
            {
                center += p[i];
            }
            // The centroid is the average of the vertices and serves as the inside reference for
            // the orientation vote.
            center /= p.Length;
            // Each edge a→b votes by the side the centroid lies on. (a.y-b.y, b.x-a.x) is the edge
            // direction turned a quarter turn counter-clockwise, so a negative dot product puts
            // the centroid on the right, which is the case for a clockwise edge.
            for (int i = 0; i < p.Length; ++i)
            {
                Vector2 a = p[i];
                Vector2 b = p[(i + 1) % p.Length];
                Vector2 cond = center - a;
                Vector2 normal = new Vector2(a.y - b.y, b.x - a.x);
                var dot = Vector2.Dot(cond, normal);
                if (dot < 0)
                {
                    ++inwardVotes;
                }
                ++totalVotes;
            }
            // Reverses the path when more than half the edges vote clockwise (twice the votes
            // beats the total). With 4 edges, 3 votes give 6 > 4 and reverse, while 2 votes give 4
            // and keep the path. A fresh copy from GetPath is read, because reversing p in place
            // would overwrite points not yet copied.
            if (inwardVotes << 1 > totalVotes)
            {
                Vector2[] pa = pc.GetPath(j);
                for (int i = 0; i < p.Length; ++i)
                {
                    p[i] = pa[p.Length - 1 - i];
                }
            }

            float length = 0;
            for (int i = 0; i < p.Length; ++i)
            {
                length += (p[(i + 1) % p.Length] - p[i]).magnitude;
            }
            // Number of resampled points from the perimeter, at least 3. A perimeter of 1.0 gives
            // 1.0 / 0.05 = 20 points; one of 0.1 gives 2, which is raised to 3.
            int shapeVertCount = (int)(length / shapeSegment);
            shapeVertCount = Utils.Max(3, shapeVertCount);
            shape.path = new Vector2[shapeVertCount];

            float summLength = 0;
            int k = 0;
            // Point i sits at arc length (i+1)/N of the perimeter, so the last point lands back on
            // the first vertex. step starts as that distance minus summLength, the length of the
            // segments already passed. k keeps the current segment, so the search resumes there
            // rather than at 0. With a 1.0 perimeter and 20 points, point 0 lies 0.05 along the
            // first edge.
            for (int i = 0; i < shapeVertCount; ++i)
            {
                float step = (float)(i + 1) / shapeVertCount;
                step *= length;
                step -= summLength;
                for (int z = k; z < p.Length; ++z)
                {
                    float stepLength = (p[(z + 1) % p.Length] - p[z]).magnitude;
                    // The z + 1 == p.Length test stops at the closing edge even if rounding leaves
                    // step slightly past it, and Saturate clamps the fraction to 1. A zero-length
                    // edge copies its start point to avoid dividing by zero.
                    if (step <= stepLength || z + 1 == p.Length)
                    {
                        if (stepLength < UnityEngine.Mathf.Epsilon)
                        {
                            shape.path[i] = p[z];
                        }
                        else
                        {
                            shape.path[i] = Utils.Lerp(p[z], p[(z + 1) % p.Length], Utils.Saturate(step / stepLength));
                        }
                        k = z;
                        break;
                    }
                    else
                    {
                        step -= stepLength;
                        summLength += stepLength;
                    }
                }
            }
            // relax points
            for (int i = 0; i < relaxCount; ++i)
            {
                for (int z = 0; z < shape.path.Length; ++z)
                {
                    // Each point becomes the mean of itself and its two ring neighbours. The
                    // update is in place, so the previous neighbour has already moved in this
                    // pass, and z = 0 reads the last point before that point is updated.
                    shape.path[z] = (shape.path[z] + shape.path[(z - 1 + shape.path.Length) % shape.path.Length] + shape.path[(z + 1) % shape.path.Length]) / 3.0f;
                }
            }

            ++shapesCount;
        }
        Array.Resize(ref shapes, shapesCount);


        // Two vertices and six indices per outline point: a path of 20 points needs 40 vertices
        // and 120 indices.
        int verticesCount = 0;
        int indicesCount = 0;
        foreach (var shape in shapes)
        {
            verticesCount += shape.path.Length * 2;
            indicesCount += shape.path.Length * 6;
        }
        var vertices = new Vector3[verticesCount];
        var uvs = new Vector2[verticesCount];
        var indices = new int[indicesCount];

        int verticesCounter = 0;
        int indicesCounter = 0;
        foreach (var shape in shapes)
        {
            // Index of this shape's first vertex, so the indices of later shapes point past the
            // vertices of earlier ones.
            int nextBase = verticesCounter;
            for (int i = 0; i < shape.path.Length; ++i)
            {
                int li = i * 2;
                int ri = i * 2 + 1;
                int nextLi = ((i + 1) % shape.path.Length) * 2;
                int nextRi = ((i + 1) % shape.path.Length) * 2 + 1;
                // The two triangles (li, nextLi, ri) and (ri, nextLi, nextRi) fill the quad
                // between this point's vertex pair and the next pair. The modulo wraps the last
                // point to the first, so the band closes.
                indices[indicesCounter++] = nextBase + li;
                indices[indicesCounter++] = nextBase + nextLi;
                indices[indicesCounter++] = nextBase + ri;
                indices[indicesCounter++] = nextBase + ri;
                indices[indicesCounter++] = nextBase + nextLi;
                indices[indicesCounter++] = nextBase + nextRi;

                var last = shape.path[(i - 1 + shape.path.Length) % shape.path.Length];
                var cur = shape.path[i];
                var next = shape.path[(i + 1) % shape.path.Length];
                // Averages the right-hand normals (y, -x) of the incoming and outgoing edges to
                // get a mitre direction at the point. After the counter-clockwise orientation
                // above, these point away from the centroid.
                var normalLeft = (cur - last).normalized;
                normalLeft = new Vector2(normalLeft.y, -normalLeft.x);
                var normalRight = (next - cur).normalized;
                normalRight = new Vector2(normalRight.y, -normalRight.x);
                var normal = (normalLeft + normalRight).normalized;
                var outer = shape.path[i];
                // The point moves along the normal by d·shapeWidth·offset, where d is the normal's
                // cosine with the outgoing edge. d is zero on a straight run and non-zero at a
                // corner.
                var d = Vector2.Dot(normal, (next - cur).normalized);
                outer += normal * d * shapeWidth * offset;

                // U runs across the band, 0 on the inner vertex and 1 on the outer one. V is 0
                // throughout, so the texture varies only across the width.
                uvs[verticesCounter] = new Vector2(0, 0);
                uvs[verticesCounter + 1] = new Vector2(1, 0);

                vertices[verticesCounter] = outer - normal * shapeWidth * 0.5f;
                vertices[verticesCounter + 1] = outer + normal * shapeWidth * 0.5f;
                // The vertex pair is built in the object's local collider space and moved to world
                // space with TransformPoint; z stays 0 from the Vector2 conversion.
                var leftPoint = new Vector3(vertices[verticesCounter].x, vertices[verticesCounter].y, 0f);
                var rightPoint = new Vector3(vertices[verticesCounter + 1].x, vertices[verticesCounter + 1].y, 0f);
                leftPoint = sceneObject.transform.TransformPoint(leftPoint);
                rightPoint = sceneObject.transform.TransformPoint(rightPoint);
                vertices[verticesCounter].x = leftPoint.x;
                vertices[verticesCounter].y = leftPoint.y;
                vertices[verticesCounter + 1].x = rightPoint.x;
                vertices[verticesCounter + 1].y = rightPoint.y;

                verticesCounter += 2;
            }
        }

        filter = GetComponent<MeshFilter>();
        if (null == filter)
        {
            filter = gameObject.AddComponent<MeshFilter>();
        }
        renderer = GetComponent<MeshRenderer>();
        if (null == renderer)
        {
            renderer = gameObject.AddComponent<MeshRenderer>();
        }
        // Both branches below replace these values. With a sprite renderer, the outline goes one
        // order above it on the same layer.
        renderer.sortingLayerName = "ui";
        renderer.sortingOrder = 999;

        var rendererSprite = sceneObject.GetComponent<Renderer>();
        if (null != rendererSprite)
        {
            renderer.sortingOrder = rendererSprite.sortingOrder + 1;
            renderer.sortingLayerName = rendererSprite.sortingLayerName;
        }
        else
        {
            {
                // Without a renderer, the order comes from depth: z = -1.23 gives floor(123 + 0.5)
                // = 123, times 2 = 246, on the "things" layer.
                renderer.sortingOrder = Mathf.FloorToInt(-sceneObject.transform.position.z * 100.0f + 0.5f) * 2;
                renderer.sortingLayerName = "things";
            }
        }

        // A new material is made on each call; the previous one is released.
        Destroy(renderer.material);
        renderer.material = new Material(Shader.Find("Sprites/Default"));
        renderer.material.mainTexture = texture;
        // Vertices are assigned before triangles, so the indices refer to vertices the mesh
        // already has.
        filter.mesh.vertices = vertices;
        filter.mesh.uv = uvs;
        filter.mesh.triangles = indices;
    }

    public SceneMap MapLocation
    {
        get { return mapLocation; }
    }

    public SceneZoom[] ZoomObjects
    {
        get { return zoomObjects; }
    }

    /// <summary>
    /// Shakes Things and the map. Each pass shifts both 0.1 to the right for 0.05 s, then puts them
    /// back at the origin for 0.05 s. The pass count is waitTime / 100 rounded up, so 300 gives 3
    /// passes, about 0.3 s. Both return to the origin, not to their former positions, so the effect
    /// expects them to rest there.
    /// </summary>
    IEnumerator Quake(int waitTime)
    {
        GameObject things = GameObject.Find("Things");
        for (int i = 0; i < waitTime * 0.01f; i++)
        {
            things.transform.position = new Vector3(things.transform.position.x + 0.1f, things.transform.position.y);
            mapLocation.transform.position = new Vector3(mapLocation.transform.position.x + 0.1f, mapLocation.transform.position.y);

            yield return new WaitForSeconds(0.05f);

            mapLocation.transform.position = Vector2.zero;
            things.transform.position = Vector2.zero;


            yield return new WaitForSeconds(0.05f);
        }
    }

    public List<SceneObject> ZoneColliderObjects
    {
        get { return zoneColliderObjects; }
    }

    public Dialogs Dialogs() { return dialogs; }

    public int GetInventoryID() { return InventoryID; }

    /// <summary>
    /// Returns the box's horizontal span as (left, right) from its offset and size: offset.x 2 and
    /// size.x 10 give (-3, 7). An id past the end of the list returns (1, 1).
    /// </summary>
    public Vector2 GetCameraZone(int id)
    {
        if (CameraZones.Count <= id)
        {
            return Vector2.one;
        }
        return new Vector2(CameraZones[id].offset.x - CameraZones[id].size.x / 2f, CameraZones[id].offset.x + CameraZones[id].size.x / 2f);
    }

    public bool SetCurrentMap(MapPart map)
    {
        currentMap = map;
        return true;
    }

    public MapPart GetCurrentMap()
    {
        return currentMap;
    }

    public bool IsFloatingCamera()
    {
        return FloatingCamera;
    }

    public float GetWidthBackground()
    {
        return mapLocation.GetWidth();
    }

    /// <summary>
    /// Refreshes the cached position only while one of the three heroes is the active controller
    /// and IsActive; otherwise it repeats the last cached value.
    /// </summary>
    public Vector2 GetPosController()
    {
        if (activeController != null)
        {
            if (activeController.name == "petka" || activeController.name == "anka" || activeController.name == "vasly")
            {
                if (activeController.IsActive())
                {
                    return (oldPosition = activeController.GetBottomPos());
                }
            }
        }
        return oldPosition;
    }

    public AudioClip GetSoundEffect()
    {
        return SoundEffects;
    }

    public AudioClip GetMusic()
    {
        return Music;
    }
    public string GetLocationName()
    {
        return gameObject.name;
    }

    /// <summary>
    /// Strips the first eight characters, the length of "Location", without checking that they
    /// match: "Location12" gives "12". A name shorter than the prefix throws.
    /// </summary>
    public string GetLocationShortName()
    {
        return gameObject.name.Substring("Location".Length);
    }
    public void SetQuake(int waitTime)
    {
        StartCoroutine(Quake(waitTime));
    }

    /// <summary>
    /// The cursor index set here is written by Export and restored by Import. A HintIcon, if
    /// present, is switched on.
    /// </summary>
    public void ChangeCursor(int idObject, int idCursor)
    {
        SceneObject sceneObject = FindSceneObject(idObject);
        sceneObject.cursorIndex = idCursor;
        HintIcon hintIcon = sceneObject.GetComponent<HintIcon>();
        if (hintIcon != null)
        {
            hintIcon.EnableGo();
        }
    }

    /// <summary>
    /// Records the skin on the controller and in Main's states before swapping the animator
    /// controller. Returns false when the controller or its Animator is missing. The "as" cast
    /// yields null when the resource is not a RuntimeAnimatorController.
    /// </summary>
    public bool LoadSkin(int controllerId, string nameSkin)
    {
        ControllerObject controller = FindController(controllerId);
        if (controller == null)
        {
            return false;
        }
        Animator animator = controller.gameObject.GetComponentInChildren<Animator>();
        if (animator == null)
        {
            return false;
        }
        controller.skinName = nameSkin;
        Main.instance.StatesSetSkin(controllerId, nameSkin);
        animator.runtimeAnimatorController = Resources.Load(nameSkin) as RuntimeAnimatorController;
        controller.SetNormalAnimation();
        controller.changePos();
        return true;
    }

    public bool isSkin(int controllerId, string nameSkin)
    {
        ControllerObject controller = FindController(controllerId);
        if (controller == null)
        {
            return false;
        }
        return controller.skinName == nameSkin;
    }

    /// <summary>
    /// Rebuilds the collider of the scene object whose name hash is controllerId; that object need
    /// not be a controller.
    /// </summary>
    public bool RegenerateCollider(int controllerId)
    {
        SceneObject controller = FindSceneObjectTrue(controllerId);
        controller.GenerateCollider();
        return true;
    }

    /// <summary>
    /// Turn, SpeakBegin and SpeakEnd call the looked-up controller directly, so the id must name an
    /// existing controller.
    /// </summary>
    public void Turn(int objectId, int direction)
    {
        FindController(objectId).Direction(direction);
    }

    public void SpeakBegin(int objectId)
    {
        FindController(objectId).Speak();
    }

    public void SpeakEnd(int objectId)
    {
        FindController(objectId).SpeakStop();
    }

    public StatusScene GetStatus()
    {
        return statusScene;
    }

    public void SetStatus(StatusScene status)
    {
        statusScene = status;
    }

    /// <summary>
    /// Unknown ids are ignored, and jumpToEnd is passed through to the controller.
    /// </summary>
    public void Stop(int objectId, bool jumpToEnd = false)
    {
        ControllerObject controller = FindController(objectId);
        if (null != controller)
        {
            controller.Stop(jumpToEnd);
        }
    }

    /// <summary>
    /// Walks the controller to the target's locator if it has one, else to the target's own
    /// position, and returns MoveTo's result. Returns 0 when either object is not found.
    /// </summary>
    public float SetMove(int objectId, int toObjectId)
    {
        ControllerObject controller = FindController(objectId);
        if (null == controller)
        {
            return 0;
        }

        SceneObject toController = FindSceneObject(toObjectId);
        if (null == toController)
        {
            return 0;
        }
        Vector3 to = null != toController.locator ? toController.locator.transform.position : toController.transform.position;
        return controller.MoveTo(to);
    }

    public float SetMove(int objectId, float x, float y)
    {
        ControllerObject controller = FindController(objectId);
        if (null == controller)
        {
            return 0;
        }
        return controller.MoveTo(new Vector2(x, y));
    }

    public void SetPos(int objectId, float x, float y)
    {
        SceneObject controller = FindSceneObject(objectId);
        if (null != controller)
        {
            controller.SetPos(new Vector2(x, y));
        }
    }

    /// <summary>
    /// Places the object on the target's locator position at once, with no walk.
    /// </summary>
    public void Jump(int objectId, int toObjectId)
    {
        SceneObject controller = FindSceneObject(objectId);
         SceneObject toController = FindSceneObject(toObjectId);
        
        if (null == controller || null == toController)
        {
            return;
        }

        controller.SetPos(toController.getLocatorPos());


    }

    public void BaseAction(int objectId, int idAnimation)
    {
        ControllerObject controller = FindController(objectId);
        if (null != controller)
        {
            controller.PlayAnimation(idAnimation);
        }
    }

    /// <summary>
    /// Runs when a scenario ends: shows the cursor again and unlocks the scene, undoing what
    /// PlayScenario set.
    /// </summary>
    public void OnEndScenario()
    {
        Main.ui.SetShowCursor(true);
        statusScene = StatusScene.UNLOCK;
    }

    /// <summary>
    /// Starts the dialog and opens its option list; dialogId is kept so the clicked line can be
    /// resolved. An empty option list opens nothing and leaves displayDialog false, so Update
    /// checks again each frame.
    /// </summary>
    public void RunDialog(int idDialog)
    {
        dialogId = idDialog;
        if (dialogs.PlayDialog(dialogId))
        {
            List<string> itemDialogs = dialogs.GetItemsDialog(dialogId);
            if (itemDialogs.Count == 0)
            {
                return;
            }
            Main.ui.OpenDialog(itemDialogs);
            displayDialog = true;
        }
    }

    /// <summary>
    /// Plays the scenario for the chosen line and clears displayDialog. Once that scenario ends,
    /// Update reopens the options if the dialog is still playing.
    /// </summary>
    public void OnUserClicksDialog(int line)
    {
        string scenario = dialogs.PlayItemDialog(dialogId, line);
        displayDialog = false;
        PlayScenario(scenario);
    }

    /// <summary>
    /// Clears activeController first, so a miss leaves no hero active. Among active controllers
    /// with this name, the last one in playerObjects wins. InventoryID is set from the stored
    /// activeControllerName, not from name.
    /// </summary>
    public bool SetActiveController(string name)
    {
        activeController = null;
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }

        foreach (var ctrl in playerObjects)
        {
            if (name == ctrl.name && ctrl.gameObject.activeSelf)
            {
                activeController = ctrl;
            }
        }

        if (activeControllerName == "anka")
        {
            InventoryID = 1;
        }
        else
        {
            InventoryID = 0;
        }
        return (null != activeController);
    }

    public string GetActiveController()
    {
        return null != activeController ? activeController.name : null;
    }

    /// <summary>
    /// True when an active controller has this name; GetController(string) ignores the active
    /// state.
    /// </summary>
    public bool FindController(string name)
    {
        foreach (var ctrl in playerObjects)
        {
            if (name == ctrl.name && ctrl.gameObject.activeSelf)
            {
                return true;
            }
        }
        return false;
    }

    public ControllerObject GetController(string name)
    {
        foreach (var ctrl in playerObjects)
        {
            if (name == ctrl.name)
            {
                return ctrl;
            }
        }
        return null;
    }

    /// <summary>
    /// Matches by the positive hash of the controller's name, like the other id lookups.
    /// </summary>
    public ControllerObject GetController(int objectId)
    {
        foreach (var ctrl in playerObjects)
        {
            if (objectId == Utils.GetHashPositive(ctrl.name))
            {
                return ctrl;
            }
        }
        return null;
    }

    /// <summary>
    /// Activates the stored hero. If that hero is missing and is neither "petka" nor "vasly", it
    /// falls back to petka and then to vasly, so a missing "anka" leads to petka. A missing petka
    /// or vasly stays unset.
    /// </summary>
    public void SetupActiveController()
    {
        SetActiveController(activeControllerName);

        bool fallbackHeroMissing = activeController == null && activeControllerName == "vasly" ||
        activeController == null && activeControllerName == "petka";

        if (fallbackHeroMissing == false)
        {
            if (activeController != null && activeController.name == activeControllerName && null == activeController && playerObjects != null)
            {
                foreach (ControllerObject controller in playerObjects)
                {
                    if (SetActiveController(controller.name))
                    {
                        break;
                    }
                }
            }
            if (null == activeController)
            {
                SetActiveController("petka");
            }
            if (null == activeController)
            {
                SetActiveController("vasly");
            }
            
        }
        if (activeControllerName == "anka")
        {
            InventoryID = 1;
        }
        else
        {
            InventoryID = 0;
        }
    }

    /// <summary>
    /// Does not change activeController; SetupActiveController resolves the name into a controller.
    /// </summary>
    public void SetActiveControllerName(string name)
    {
        activeControllerName = name;
        if (activeControllerName == "anka")
        {
            InventoryID = 1;
        }
        else
        {
            InventoryID = 0;
        }
    }

    public string GetActiveControllerName()
    {
        return activeControllerName;
    }

    public void MoveToPoint(Vector3 cursorPosition)
    {
        if (null != activeController)
        {
            activeController.MoveTo(cursorPosition);
        }
    }

    /// <summary>
    /// Maps an object id to the id whose sortingOrder it copies in ZOrderSort; SortTo fills it.
    /// </summary>
    public Dictionary<int, int> noSorted = new Dictionary<int, int>();
    /// <summary>
    /// The S key check runs before the pause test, so scenario.txt in StreamingAssets plays even
    /// while the game is paused. The rest runs on each unpaused frame: cache the hero position,
    /// re-sort draw order, update active scene objects, then reopen the dialog menu when no
    /// scenario runs, a dialog is playing and its menu is closed.
    /// </summary>
    public void Update()
    {
        if (UnityEngine.Input.GetKeyDown(KeyCode.S))
        {
            string ScenarioPath = Application.streamingAssetsPath + "/scenario.txt";
            Debug.Log(ScenarioPath);
            if (!string.IsNullOrEmpty(ScenarioPath) && File.Exists(ScenarioPath))
            {
                StreamReader r = new StreamReader(ScenarioPath);
                string line = r.ReadToEnd();
                r.Close();
                PlayScenario(line);
            }
        }

        if (Main.instance.Paused())
        {
            return;
        }

        // Unlike GetPosController, this refreshes only for petka and anka.
        if (activeController != null)
        {
            if (activeController.name == "petka" || activeController.name == "anka")
            {
                if (activeController.IsActive())
                {
                    oldPosition = activeController.GetBottomPos();
                }
            }
        }


        ZOrderSort();


        foreach (GameObject go in this)
        {
            SceneObject o = go.GetComponent<SceneObject>();
            if (null != o && o.IsActive())
            {
                o.SceneObjectUpdate();
            }
        }

        if (IsPlayScenario())
        {
            return;
        }
        if (!dialogs.IsPlay())
        {
            return;
        }
        if (displayDialog)
        {
            return;
        }

        List<string> itemDialogs = dialogs.GetItemsDialog(dialogId);
        if (itemDialogs.Count == 0)
        {
            return;
        }
        Main.ui.OpenDialog(itemDialogs);
        displayDialog = true;
    }

    /// <summary>
    /// Lets foreach over the scene walk the direct children of "Things", which is looked up by name
    /// on every enumeration; deeper descendants are not visited.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        GameObject things = GameObject.Find("Things");
        if (null == things)
        {
            yield return null;
        }
        for (int i = 0; i < things.transform.childCount; ++i)
        {
            yield return things.transform.GetChild(i).gameObject;
        }
    }

    /// <summary>
    /// Parses "name=order,name=order" into hash keys; a bad pair or duplicate name logs the error
    /// and leaves sortObj empty.
    /// </summary>
    private void readZOrder()
    {
        string[] zorderArray = ZOrderStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        try
        {
            sortObj = zorderArray.Select(x => x.Split('=')).ToDictionary(i => Utils.GetHashPositive(i[0]), i => int.Parse(i[1]));
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message + " " + e.ToString());
            sortObj = new Dictionary<int, int>();
        }
    }


    /// <summary>
    /// Returns 4000 minus the stored order, or -1 for an unknown hash: "bed=10" in ZOrderStr gives
    /// 3990. ZOrderSort treats -1 as no entry.
    /// </summary>
    public int getZPos(int key)
    {
        if (sortObj.ContainsKey(key))
        {
            return 4000 - sortObj[key];
        }
        return -1;
    }

    /// <summary>
    /// Stores the raw value; getZPos turns it into 4000 minus that value.
    /// </summary>
    public void setZPos(int key, int value)
    {
        if (sortObj.ContainsKey(key))
        {
            sortObj[key] = value;
        }
        else
        {
            sortObj.Add(key, value);
        }
    }

    /// <summary>
    /// layer is the name hash of one of four sorting layers; any other value changes nothing.
    /// </summary>
    public void setLayer(int nameHash, int layer)
    {
        SceneObject so = FindSceneObjectTrue(nameHash);

        if (layer == Utils.GetHashPositive("background"))
        {
            changeLayer(so, "background");
        }
        if (layer == Utils.GetHashPositive("things"))
        {
            changeLayer(so, "things");
        }
        if (layer == Utils.GetHashPositive("sorted"))
        {
            changeLayer(so, "sorted");
        }
        if (layer == Utils.GetHashPositive("front"))
        {
            changeLayer(so, "front");
        }
    }

    /// <summary>
    /// Controllers carry their renderer on a child, other objects on themselves. The Sorted
    /// component is switched off when the renderer leaves the "sorted" layer and on when it enters
    /// it, so an object on or moving to that layer must have one.
    /// </summary>
    private void changeLayer(SceneObject sceneObject, string layer)
    {
        ControllerObject controller = sceneObject.GetComponent<ControllerObject>();
        Renderer renderer = null;
        if (controller != null)
        {
            renderer = sceneObject.GetComponentInChildren<Renderer>();
        }
        else
        {
            renderer = sceneObject.GetComponent<Renderer>();
        }

        if (renderer != null)
        {
            if (renderer.sortingLayerName == "sorted")
            {
                sceneObject.gameObject.GetComponent<Sorted>().enabled = false;
            }
            if (layer == "sorted")
            {
                sceneObject.gameObject.GetComponent<Sorted>().enabled = true;
            }
            renderer.sortingLayerName = layer;
        }
    }

    /// <summary>
    /// Applies SetDefault again to an object found by name; each call inserts its tags again.
    /// </summary>
    public void delineationSetDefault(string name)
    {
        SceneObject so = FindSceneObjectTrue(Utils.GetHashPositive(name));
        if (null != so)
        {
            delineation.SetDefault(so.actions, so.name);
        }
    }

    /// <summary>
    /// Order matters. The z-order table and object lookups come first. Actions are loaded and
    /// tagged for every object before any SceneObjectInitialize runs. The heroes are placed before
    /// the opening scenario is built. Saved states are imported before SceneObjectSetup and before
    /// the scenario plays.
    /// </summary>
    public void Initialize()
    {
        readZOrder();

        playerObjects = FindObjectsOfType<ControllerObject>();
        zoomObjects = FindObjectsOfType<SceneZoom>();
        mapLocation = FindObjectOfType<SceneMap>();
        dialogs = new Dialogs();

        if (mapLocation == null)
        {
            Debug.LogErrorFormat("Object reference not set {0} the object {1}", "MapLocation", "Location");
        }
        mapLocation.Initialize();



        delineation = new Base.Scene.Delineation.Delineation();

        // The shared list is loaded first, then the scenario folder named after this GameObject,
        // such as "Scenarios/Location12".
        delineation.LoadList("Texts/AllLocations");
        delineation.Load("Scenarios/" + GetLocationName());


        DefaultScenario = delineation.GetDefaultScenario();
        ScenarioStart = delineation.GetListStartScenarios();
        dialogs.DialogItems = delineation.GetDialogs();

        zoneColliderObjects = new List<SceneObject>();
        foreach (GameObject go in this)
        {
            SceneObject o = go.GetComponent<SceneObject>();
            if (null != o)
            {
                // SetDefault fills the scenario list from the tags it adds itself. The insertions
                // below come after it, so they only shape later attribute lookups, such as the
                // attribute loop in ExecuteScenario, which takes the first tag that matches.
                delineation.SetDefault(o.actions, o.name);
                if (o.zoneCollider != null && o.enabled)
                {
                    zoneColliderObjects.Add(o);
                }
                if (o.name == "anka")
                {
                    o.actions.attributes.Insert(0, "Anka");
                }

                if (o.name == "petka")
                {
                    o.actions.attributes.Insert(0, "Petka");
                }

                if (o.name == "vasly")
                {
                    o.actions.attributes.Insert(0, "Vich");
                }

                // Both inserts use index 1, so for an object tagged Petka and Men the list reads
                // Petka, People, Heroes, and these tags come early in the attribute loop.
                string heroes = o.actions.attributes.Find(x => x == "Anka" || x == "Petka" || x == "Vich");
                if (heroes != null)
                {
                    o.actions.attributes.Insert(1, "Heroes");
                }



                string People = o.actions.attributes.Find(x => x == "Men" || x == "Women");
                if (People != null)
                {
                    o.actions.attributes.Insert(1, "People");
                }

                o.actions.attributes.Add("Unlife");
            }
        }

        // A second pass, so every object's actions and tags are complete before any object
        // initializes.
        foreach (GameObject go in this)
        {
            SceneObject o = go.GetComponent<SceneObject>();
            if (null != o)
            {
                o.SceneObjectInitialize();
            }
        }

        ApplyInterface();

        SetupActiveController();

        // The arrival point is the transition named after the previous location: coming from
        // "Location07" selects "TRANSITION_07". Without one, the first active transition is used.
        SceneObject teletransport = null;
        string previoseLocation = Main.instance.GetPreviousLocationName();
        if (Utils.CompareN(previoseLocation, "Location"))
        {
            string teletransportName = "TRANSITION_" + previoseLocation.Substring("Location".Length);
            foreach (GameObject go in this)
            {
                SceneObject component = go.GetComponent<TransitionSceneObject>();
                if (null != component)
                {
                    if (go.name == teletransportName)
                    {
                        teletransport = component;
                    }
                }
            }
        }
        if (null == teletransport)
        {
            foreach (GameObject go in this)
            {
                SceneObject component = go.GetComponent<TransitionSceneObject>();
                if (null != component && component.IsActive())
                {
                    teletransport = component;
                    break;
                }
            }
        }

        if (null != teletransport)
        {
            TransitionSceneObject s = teletransport.GetComponent<TransitionSceneObject>();
            foreach (ControllerObject controller in playerObjects)
            {
                // Each controller is placed at the transition's locator with a random offset of up
                // to 0.5 on each axis, plus a vertical bias of GetZOrderBias × 0.2; a bias of 3
                // adds 0.6.
                float ox = UnityEngine.Random.Range(-0.5f, 0.5f);
                float oy = UnityEngine.Random.Range(-0.5f, 0.5f);
                if (null == s)
                {
                    controller.SetPos(new Vector2(teletransport.transform.localPosition.x + ox,
                        teletransport.transform.localPosition.y + oy +
                        controller.GetZOrderBias() * 2.0f / 10.0f));
                }
                else
                {
                    controller.SetPos(new Vector2(s.getLocatorPos().x + ox,
                        s.getLocatorPos().y + oy +
                        controller.GetZOrderBias() * 2.0f / 10.0f));

                }

            }
        }

        if (activeController != null)
        {
            if (activeController.name == "petka" || activeController.name == "anka")
            {
                if (activeController.IsActive())
                {
                    oldPosition = activeController.GetBottomPos();
                }
            }
        }

        // The opening scenario joins, with CRLFs, three parts. First comes the end scenario stored
        // by the previous location. Next is the first start scenario, only when
        // StatesFindCompletelyStoredLocationState(null) is false. Last is the default scenario.
        // This location's end scenario then replaces the stored one for the next load.
        string scenario = string.Empty;

        if (Main.instance.storedEndScenario != null)
        {
            scenario = scenario + "\r\n" + Main.instance.storedEndScenario;
        }
        Main.instance.storedEndScenario = delineation.GetEndScenario();


        if (!Main.instance.StatesFindCompletelyStoredLocationState(null) && ScenarioStart != null && ScenarioStart.Count >= 1)
        {
            scenario = scenario + "\r\n" + ScenarioStart[0];
        }

        scenario = scenario + "\r\n" + DefaultScenario;

        Main.instance.StatesImportScene();
        Main.instance.StatesImportSkin();

        // A non-empty controller name from the UI replaces the stored hero name after
        // SetupActiveController has run, so it changes InventoryID but not activeController here.
        string ui = Main.ui.Interface().GetUIConteoller();
        if (ui != string.Empty)
        {
            SetActiveControllerName(ui);
        }

        foreach (GameObject go in this)
        {
            SceneObject o = go.GetComponent<SceneObject>();
            if (null != o)
            {
                o.SceneObjectSetup();
            }
        }


        // Plays only when Main allows start scenarios; the timed scenario below starts either way.
        if (Main.instance.StartScenarios())
        {
            PlayScenario(scenario);
        }

        StartCoroutine(After30seconds());

        MainCamera camera = GameObject.FindObjectOfType<MainCamera>();
        camera.Start();
    }

    /// <summary>
    /// Waits 10 s, then polls every 5 s until the scene is unlocked and plays the after30sec text
    /// once.
    /// </summary>
    private IEnumerator After30seconds()
    {
        yield return new WaitForSeconds(10f);
        while (true)
        {
            if (statusScene == StatusScene.UNLOCK)
            {
                PlayScenario(delineation.GetAfter30seconds());
                break;
            }
            yield return new WaitForSeconds(5f);
        }
    }

    /// <summary>
    /// Renderers of TRANSITION_ objects are shown only with the kiddy interface setting; they
    /// change only when this runs.
    /// </summary>
    public void ApplyInterface()
    {
        bool transition = UIInterfaceType.kiddy == Main.instance.SettingsGetInterface();
        foreach (GameObject go in this)
        {
            if (Utils.CompareN(go.name, "TRANSITION_"))
            {
                Renderer component = go.GetComponent<Renderer>();
                if (null != component)
                {
                    component.enabled = transition;
                }
            }
        }
    }

    /// <summary>
    /// Returns the colliders of the zone objects that are enabled and active now, rebuilding the
    /// list on each call.
    /// </summary>
    public List<PolygonCollider2D> GetZoneColliders()
    {
        var zones = new List<PolygonCollider2D>();
        for (int i = 0; i < zoneColliderObjects.Count(); ++i)
        {
            if (zoneColliderObjects[i].enabled && zoneColliderObjects[i].gameObject.activeSelf)
            {
                zones.Add(zoneColliderObjects[i].zoneCollider);
            }
        }
        return zones;
    }

    private SceneObject[] GetSceneObjects()
    {
        List<SceneObject> sceneObjects = new List<SceneObject>();
        foreach (GameObject go in this)
        {
            SceneObject o = go.GetComponent<SceneObject>();
            if (null != o)
            {
                sceneObjects.Add(o);
            }
        }
        return sceneObjects.ToArray();
    }

    public class SortSet
    {
        public List<SceneObject> objects;
    }

    /// <summary>
    /// A toObjectId of 0 removes the link. Any other value adds it with Dictionary.Add, which
    /// throws when the object already has a link, so clear it with 0 before relinking.
    /// </summary>
    public void SortTo(int objectId, int toObjectId)
    {
        if (toObjectId == 0)
        {
            noSorted.Remove(objectId);
        }
        else
        {
            noSorted.Add(objectId, toObjectId);
        }
    }

    /// <summary>
    /// Runs every frame in three passes over the children of Things. The first tags layers and
    /// applies values from the z-order table. The second gives objects with a Sorted component an
    /// order from their height. The third sets each object's z from its layer and order, so depth
    /// follows the sorting.
    /// </summary>
    public void ZOrderSort()
    {
        GameObject things = GameObject.Find("Things");
        List<ThingObject> thingsObj = new List<ThingObject>();
        List<GameObject> sortedObj = new List<GameObject>();
        for (int i = 0; i < things.transform.childCount; ++i)
        {
            ThingObject go = things.transform.GetChild(i).gameObject.GetComponent<ThingObject>();
            var so = things.transform.GetChild(i).gameObject.GetComponent<Sorted>();
            if (so != null)
            {
                sortedObj.Add(things.transform.GetChild(i).gameObject);


                var r = so.GetComponent<Renderer>();
                if (r != null)
                {
                    r.sortingLayerName = "sorted";
                }
            }
            if (null != go)
            {

                // A hero that lacks Sorted gets one here and is treated as sorted from the next
                // frame on.
                if (go.name == "Petka" || go.name == "Vich" || go.name == "Anka")
                {
                    if (so == null)
                    {
                        go.gameObject.AddComponent<Sorted>();
                    }
                }


                var renderer = go.GetComponent<Renderer>();
                if (null != renderer)
                {
                    // Objects on the "sorted" layer or with a Sorted component get their order in
                    // the next pass instead.
                    if (renderer.sortingLayerName == "sorted")
                    {
                        continue;
                    }

                    if (so != null)
                    {
                        continue;
                    }

                    thingsObj.Add(go);

                    // Every remaining object except those on the front layer is moved to "things",
                    // and a z-order table entry, if there is one, sets its order.
                    if (renderer.sortingLayerName != "front" && renderer.sortingLayerName != "sorted")
                    {
                        renderer.sortingLayerName = "things";
                    }

                    if (renderer.sortingLayerName != "sorted")
                    {
                        int nameHash = Utils.GetHashPositive(go.name);
                        int value = Main.scene.getZPos(nameHash);
                        if (value != -1)
                        {
                            renderer.sortingOrder = value;
                        }
                    }
                }
            }
        }

        foreach (GameObject go in sortedObj)
        {
            SceneObject so = go.GetComponent<SceneObject>();
            Vector2 anchor = new Vector2(0, 3);
            Renderer component = so.GetComponent<Renderer>();
            bool parent = false;

            // An object linked with SortTo copies its target's current order instead of computing
            // one.
            if (noSorted.ContainsKey(Utils.GetHashPositive(so.name)))
            {
                parent = true;
                int key = noSorted[Utils.GetHashPositive(so.name)];
                SceneObject parentObject = FindSceneObject(key);
                Renderer parentRenderer = parentObject.GetComponent<Renderer>();

                component.sortingOrder = parentRenderer.sortingOrder;
                continue;
            }
            // The order is 100 times the vertical distance of the bottom point from y = 3: a
            // bottom at y -1 gives 400 and one at y 1 gives 200, so lower objects get larger
            // values. The distance is absolute, so above y = 3 the value grows again.
            int order = System.Convert.ToInt32(Vector2.Distance(new Vector2(0, so.GetBottomPos().y), anchor) * 100);
            so.SetZ(order);
        }

        for (int i = 0; i < things.transform.childCount; ++i)
        {
            GameObject thingOb = things.transform.GetChild(i).gameObject;
            ControllerObject controller = thingOb.GetComponent<ControllerObject>();
            Renderer component = null;
            if (controller != null)
            {
                component = controller.GetRenderer();
            }
            else
            {
                component = thingOb.GetComponent<Renderer>();
            }

            if (component != null)
            {
                Transform transform = thingOb.GetComponent<Transform>();

                Vector3 pos = new Vector3();
                // Layers map to depth bands 1 to 4, and the order adds 0.0001 per step; the sum is
                // negated. Order 3990 on "things" gives z = -(2 + 0.399) = -2.399. Other layer
                // names keep band 0.
                if (component.sortingLayerName == "background")
                {
                    pos = new Vector3(transform.localPosition.x, transform.localPosition.y, 1);
                }
                if (component.sortingLayerName == "things")
                {
                    pos = new Vector3(transform.localPosition.x, transform.localPosition.y, 2);
                }
                if (component.sortingLayerName == "sorted")
                {
                    pos = new Vector3(transform.localPosition.x, transform.localPosition.y, 3);
                }
                if (component.sortingLayerName == "front")
                {
                    pos = new Vector3(transform.localPosition.x, transform.localPosition.y, 4);
                }

                float amount = component.sortingOrder * 0.0001f;
                transform.localPosition = new Vector3(pos.x, pos.y, (pos.z + amount) * -1);
            }
        }
    }

    /// <summary>
    /// Matches by name hash and logs a miss before returning null.
    /// </summary>
    private ControllerObject FindController(int objectId)
    {
        foreach (ControllerObject controller in playerObjects)
        {
            if (objectId == Utils.GetHashPositive(controller.name))
            {
                return controller;
            }
        }
        Debug.LogFormat("Controller not found id {0}", objectId);
        return null;
    }

    public SceneObject FindSceneObject(int objectId)
    {
        foreach (GameObject go in this)
        {
            SceneObject o = go.GetComponent<SceneObject>();
            if (null != o && objectId == Utils.GetHashPositive(o.name))
            {
                return o;
            }
        }
        return null;
    }

    /// <summary>
    /// Same name-hash search as FindSceneObject over the children of Things, inactive children
    /// included.
    /// </summary>
    public SceneObject FindSceneObjectTrue(int objectId)
    {
        foreach (GameObject go in this)
        {
            SceneObject o = go.GetComponent<SceneObject>();
            if (null != o && objectId == Utils.GetHashPositive(o.name))
            {
                return o;
            }
        }
        return null;
    }

    /// <summary>
    /// Counts the matches first to size the array, then fills it in child order. Returns null, not
    /// an empty array, when nothing matches.
    /// </summary>
    public SceneObject[] FindSceneObjects(int objectId)
    {
        int findCounter = 0;
        foreach (GameObject go in this)
        {
            SceneObject o = go.GetComponent<SceneObject>();
            if (null != o && objectId == Utils.GetHashPositive(o.name))
            {
                ++findCounter;
            }
        }

        if (findCounter > 0)
        {
            SceneObject[] sceneObjects = new SceneObject[findCounter];
            int i = 0;
            foreach (GameObject go in this)
            {
                SceneObject o = go.GetComponent<SceneObject>();
                if (null != o && objectId == Utils.GetHashPositive(o.name))
                {
                    sceneObjects[i++] = o;
                }
            }
            return sceneObjects;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// A scene object's actions take priority; otherwise the id is looked up in the inventory
    /// chosen by InventoryID.
    /// </summary>
    private SceneObjectActions FindActions(int objectId)
    {
        SceneObject o = FindSceneObject(objectId);
        if (null != o)
        {
            return o.actions;
        }

        var inventoryItem = Main.instance.InventoryFind(objectId, Main.scene.GetInventoryID());
        if (inventoryItem != null)
        {
            return inventoryItem.actions;
        }
        return null;
    }

    /// <summary>
    /// Without extendedTest, returns the first overlapped collider that belongs to a child of
    /// Things; this can be null if that child has no SceneObject. With extendedTest, every active
    /// child that has both a PolygonCollider2D and a SceneObject competes when the point lies
    /// within 0.15 of its bounds. A point inside counts as distance 0; otherwise the distance is to
    /// the nearest path edge, in the object's local space and no more than 0.15.
    /// </summary>
    public SceneObject TraceScene(Vector2 pointInWorldSpace, bool extendedTest)
    {
        float pointK = 0.1f + 0.05f;
        if (!extendedTest)
        {
            Vector3 point = new Vector3(pointInWorldSpace.x, pointInWorldSpace.y, 20);
            Collider2D[] overlapped = Physics2D.OverlapPointAll(point);
            foreach (Collider2D c in overlapped)
            {
                foreach (GameObject go in this)
                {
                    if (c.gameObject == go)
                    {
                        return go.GetComponent<SceneObject>();
                    }
                }
            }
            return null;
        }

        float minDist = 0;
        SceneObject minObj = null;
        foreach (GameObject go in this)
        {
            if (!go.activeSelf)
            {
                continue;
            }
            var pc = go.GetComponent<PolygonCollider2D>();
            if (null == pc)
            {
                continue;
            }
            SceneObject so = go.GetComponent<SceneObject>();
            if (null == so)
            {
                continue;
            }
            if (pointInWorldSpace.x < pc.bounds.min.x - pointK ||
                pointInWorldSpace.x > pc.bounds.max.x + pointK ||
                pointInWorldSpace.y < pc.bounds.min.y - pointK ||
                pointInWorldSpace.y > pc.bounds.max.y + pointK)
            {
                continue;
            }
            float dist = -1;
            if (pc.OverlapPoint(pointInWorldSpace))
            {
                dist = 0;
            }
            else
            {
                Vector2 localPoint = so.transform.InverseTransformPoint(new Vector3(pointInWorldSpace.x, pointInWorldSpace.y, 0));
                for (int i = 0; i < pc.pathCount; ++i)
                {
                    Vector2[] path = pc.GetPath(i);
                    if (null == path || path.Length <= 0)
                    {
                        continue;
                    }
                    for (int j = 0; j < path.Length; ++j)
                    {
                        Vector2 projectedPt = Utils.PointToSegmentProject2(localPoint, path[j], path[(j + 1) % path.Length]);
                        float precisionD = (projectedPt - localPoint).sqrMagnitude;
                        if (precisionD > pointK * pointK)
                        {
                            continue;
                        }
                        if (dist < 0 || precisionD < dist * dist)
                        {
                            dist =(float)Math.Sqrt(precisionD);
                        }
                    }
                }
            }
            if (dist < 0)
            {
                continue;
            }
            // Depth tilts the comparison: a candidate with smaller z than the current best has
            // 0.15 taken off its distance, and one with larger z has 0.15 added. With the best at
            // 0.05, a candidate containing the point but with larger z scores 0.15 and loses.
            // minDist keeps the raw distance.
            float dZ = 0;
            if (null != minObj)
            {
                if (go.transform.position.z < minObj.transform.position.z)
                {
                    dZ = -0.15f;
                }
                if (go.transform.position.z > minObj.transform.position.z)
                {
                    dZ = 0.15f;
                }
            }

            if (null == minObj || minDist > dist + dZ)
            {
                minObj = so;
                minDist = dist;
            }
        }
        return minObj;
    }

    /// <summary>
    /// Appends only if the name is not already present, keeping first-seen order.
    /// </summary>
    private void AddAction(string objectName, ref List<string> strings)
    {
        foreach (string s in strings)
        {
            if (s == objectName)
            {
                return;
            }
        }
        strings.Add(objectName);
    }

    /// <summary>
    /// Builds the verb list for an object: one entry per action that has a scenario, checked with
    /// GetScenarioString(..., false). Then it adds every toObjectString target named "vasly" or
    /// present in the current inventory. strings may be null and is then created.
    /// </summary>
    public void GatherActions(string objectName, ref List<string> strings)
    {
        if (null == strings)
        {
            strings = new List<string>();
        }

        SceneObjectActions actions = FindActions(Utils.GetHashPositive(objectName));
        if (null == actions)
        {
            return;
        }

        if ((actions.GetScenarioString(Action.toClick, false) != null)) { AddAction("Click", ref strings); }
        if ((actions.GetScenarioString(Action.toWatch, false) != null)) { AddAction("watch", ref strings); }
        if ((actions.GetScenarioString(Action.toSpeak, false) != null)) { AddAction("speak", ref strings); }
        if ((actions.GetScenarioString(Action.toUse, false) != null)) { AddAction("use", ref strings); }
        if ((actions.GetScenarioString(Action.toTake, false) != null)) { AddAction("take", ref strings); }
        if ((actions.GetScenarioString(Action.toWalk, false) != null)) { AddAction("move", ref strings); }

        if ((actions.GetScenarioString(Action.toWatchP, false) != null)) { AddAction("watchP", ref strings); }
        if ((actions.GetScenarioString(Action.toSpeakP, false) != null)) { AddAction("speakP", ref strings); }
        if ((actions.GetScenarioString(Action.toUseP, false) != null)) { AddAction("useP", ref strings); }
        if ((actions.GetScenarioString(Action.toTakeP, false) != null)) { AddAction("takeP", ref strings); }
        if ((actions.GetScenarioString(Action.toWalkP, false) != null)) { AddAction("moveP", ref strings); }

        if ((actions.GetScenarioString(Action.toWatchV, false) != null)) { AddAction("watchV", ref strings); }
        if ((actions.GetScenarioString(Action.toSpeakV, false) != null)) { AddAction("speakV", ref strings); }
        if ((actions.GetScenarioString(Action.toUseV, false) != null)) { AddAction("useV", ref strings); }
        if ((actions.GetScenarioString(Action.toTakeV, false) != null)) { AddAction("takeV", ref strings); }
        if ((actions.GetScenarioString(Action.toWalkV, false) != null)) { AddAction("moveV", ref strings); }

        if ((actions.GetScenarioString(Action.toWatchA, false) != null)) { AddAction("watchA", ref strings); }
        if ((actions.GetScenarioString(Action.toSpeakA, false) != null)) { AddAction("speakA", ref strings); }
        if ((actions.GetScenarioString(Action.toUseA, false) != null)) { AddAction("useA", ref strings); }
        if ((actions.GetScenarioString(Action.toTakeA, false) != null)) { AddAction("takeA", ref strings); }
        if ((actions.GetScenarioString(Action.toWalkA, false) != null)) { AddAction("moveA", ref strings); }
      
        if (actions.toObjectString != null)
        {
            for (int i = 0; i < actions.toObjectString.Count; ++i)
            {
                if (
                ("vasly" == actions.toObjectString[i].name) ||
                (null != Main.instance.InventoryFind(Utils.GetHashPositive(actions.toObjectString[i].name), Main.scene.GetInventoryID())))
                {
                    AddAction(actions.toObjectString[i].name, ref strings);
                }
            }
        }

    }

    /// <summary>
    /// Lookup order: this object's scenario for itemName, the object's scenario for the action, the
    /// item's default scenario, then the item's scenario for the object's tags in tag order. A hero
    /// with none falls back to its "Global" object. After that come the active hero's default
    /// actions: anka uses her own, other heroes use vasly's when vasly is active, else petka's.
    /// Last is a generated walk-to-transition scenario. All controllers stop before a found
    /// scenario plays.
    /// </summary>
    public bool ExecuteScenario(Action currentAction, string objectName, string itemName)
    {
        if (null == objectName)
        {
            return false;
        }
        SceneObjectActions objectActions = FindActions(Utils.GetHashPositive(objectName));
        if (null == objectActions)
        {
            return false;
        }
        SceneObjectActions itemActions = null;
        if (!string.IsNullOrEmpty(itemName))
        {
            itemActions = FindActions(Utils.GetHashPositive(itemName));
        }

        string playScenario = null;
        playScenario = objectActions.GetScenarioToObjectString(itemName);
        if (playScenario == null)
        {
            playScenario = objectActions.GetScenarioString(currentAction, true);
        }
        if ((playScenario == null) && itemActions != null)
        {
            playScenario = itemActions.GetScenarioString(Action.defaultScenarios, true);
        }
        if ((playScenario == null) && (objectActions.attributes != null) && (itemActions != null))
        {
            foreach (string s in objectActions.attributes)
            {
                playScenario = itemActions.GetScenarioToAttributeString(s);
                if (playScenario != null)
                {
                    break;
                }
            }
        }

        if (objectName == "petka" && playScenario == null)
        {
            // For petka, the text from ExecuteScenarioStr is tried first; only if PlayScenario
            // rejects it does the full ExecuteScenario run on "petkaGlobal".
            string globalScenario = ExecuteScenarioStr(currentAction, "petkaGlobal", itemName);
            if (PlayScenario(globalScenario))
            {
                return true;
            }
            if (ExecuteScenario(currentAction, "petkaGlobal", itemName))
            {
                return true;
            }
        }
        if (objectName == "vasly" && playScenario == null)
        {
            if (ExecuteScenario(currentAction, "vaslyGlobal", itemName))
            {
                return true;
            }
        }
        if (objectName == "anka" && playScenario == null)
        {
            if (ExecuteScenario(currentAction, "ankaGlobal", itemName))
            {
                return true;
            }
        }

        if (playScenario == null && null != activeController)
        {
            if (activeController.name == "anka")
            {
                playScenario = activeController.defaultActions.GetScenarioString(currentAction, true);
            }
            else
            {
                // GetController("vasly") is dereferenced directly, so this fallback needs the
                // location to have a vasly controller.
                ControllerObject vasly = GetController("vasly");
                if (vasly.gameObject.activeSelf)
                {
                    playScenario = vasly.defaultActions.GetScenarioString(currentAction, true);
                }
                else
                {
                    playScenario = GetController("petka").defaultActions.GetScenarioString(currentAction, true);
                }
            }
        }

        if (null == playScenario)
        {
            playScenario = GenerateScenario(currentAction, objectName);
        }


        if (null != playScenario)
        {
            foreach (ControllerObject controller in playerObjects)
                controller.Stop();
        }
        return PlayScenario(playScenario);
    }
    /// <summary>
    /// Same chain as ExecuteScenario(Action, string, string), but it returns the text instead of
    /// playing it. The result is string.Empty when the object or its actions are missing and null
    /// when nothing resolves. It still stops all controllers when it finds a text.
    /// </summary>
    public string ExecuteScenarioStr(Action currentAction, string objectName, string itemName)
    {
        if (null == objectName)
        {
            return string.Empty;
        }
        SceneObjectActions objectActions = FindActions(Utils.GetHashPositive(objectName));
        if (null == objectActions)
        {
            return string.Empty;
        }
        SceneObjectActions itemActions = null;
        if (!string.IsNullOrEmpty(itemName))
        {
            itemActions = FindActions(Utils.GetHashPositive(itemName));
        }

        string playScenario = null;
        playScenario = objectActions.GetScenarioToObjectString(itemName);
        if (playScenario == null)
        {
            playScenario = objectActions.GetScenarioString(currentAction, true);
        }
        if ((playScenario == null) && itemActions != null)
        {
            playScenario = itemActions.GetScenarioString(Action.defaultScenarios, true);
        }
        if ((playScenario == null) && (objectActions.attributes != null) && (itemActions != null))
        {
            foreach (string s in objectActions.attributes)
            {
                playScenario = itemActions.GetScenarioToAttributeString(s);
                if (playScenario != null)
                {
                    break;
                }
            }
        }

        if (objectName == "petka" && playScenario == null)
        {
            string petkaScenario = ExecuteScenarioStr(currentAction, "petkaGlobal", itemName);
            if (petkaScenario != null)
            {
                return petkaScenario;
            }
        }
        if (objectName == "vasly" && playScenario == null)
        {
            string vaslyScenario = ExecuteScenarioStr(currentAction, "vaslyGlobal", itemName);
            if (vaslyScenario != null)
            {
                return vaslyScenario;
            }
        }
        if (objectName == "anka" && playScenario == null)
        {
            string ankaScenario = ExecuteScenarioStr(currentAction, "ankaGlobal", itemName);
            if (ankaScenario != null)
            {
                return ankaScenario;
            }
        }

        if (playScenario == null && null != activeController)
        {
            if (activeController.name == "anka")
            {
                playScenario = activeController.defaultActions.GetScenarioString(currentAction, true);
            }
            else
            {
                ControllerObject vasly = GetController("vasly");
                if (vasly.gameObject.activeSelf)
                {
                    playScenario = vasly.defaultActions.GetScenarioString(currentAction, true);
                }
                else
                {
                    playScenario = GetController("petka").defaultActions.GetScenarioString(currentAction, true);
                }
            }
        }

        if (playScenario == null)
        {
            playScenario = GenerateScenario(currentAction, objectName);
        }

        if (playScenario != null)
        {
            foreach (ControllerObject controller in playerObjects)
                controller.Stop();
        }
        return playScenario;
    }

    /// <summary>
    /// Id version of the chain: the same lookups and hero fallbacks by name hash, but with no
    /// generated transition scenario at the end.
    /// </summary>
    public bool ExecuteScenario(Action currentAction, int objectId, string itemName)
    {
        if (0 == objectId)
        {
            return false;
        }

        SceneObjectActions objectActions = FindActions(objectId);
        if (null == objectActions)
        {
            return false;
        }
        SceneObjectActions itemActions = null;
        if (!string.IsNullOrEmpty(itemName))
        {
            itemActions = FindActions(Utils.GetHashPositive(itemName));
        }
        /// determine scenario to perform
        string playScenario = null;
        playScenario = objectActions.GetScenarioToObjectString(itemName);
        if (playScenario == null)
        {
            playScenario = objectActions.GetScenarioString(currentAction, true);
        }
        if ((playScenario == null) && itemActions != null)
        {
            playScenario = itemActions.GetScenarioString(Action.defaultScenarios, true);
        }
        if ((playScenario == null) && (objectActions.attributes != null) && (itemActions != null))
        {
            foreach (string s in objectActions.attributes)
            {
                playScenario = itemActions.GetScenarioToAttributeString(s);
                if (playScenario != null)
                {
                    break;
                }
            }
        }

        if (objectId == Utils.GetHashPositive("petka") && playScenario == null)
        {
            if (ExecuteScenario(currentAction, Utils.GetHashPositive("petkaGlobal"), itemName))
            {
                return true;
            }
        }
        if (objectId == Utils.GetHashPositive("vasly") && playScenario == null)
        {
            if (ExecuteScenario(currentAction, Utils.GetHashPositive("vaslyGlobal"), itemName))
            {
                return true;
            }
        }
        if (objectId == Utils.GetHashPositive("anka") && playScenario == null)
        {
            if (ExecuteScenario(currentAction, Utils.GetHashPositive("ankaGlobal"), itemName))
            {
                return true;
            }
        }

        if (playScenario == null && null != activeController)
        {
            if (activeController.name == "anka")
            {
                playScenario = activeController.defaultActions.GetScenarioString(currentAction, true);
            }
            else
            {
                ControllerObject vasly = GetController("vasly");
                if (vasly.gameObject.activeSelf)
                {
                    playScenario = vasly.defaultActions.GetScenarioString(currentAction, true);
                }
                else
                {
                    playScenario = GetController("petka").defaultActions.GetScenarioString(currentAction, true);
                }
            }
        }

        if (null != playScenario)
        {
            foreach (ControllerObject controller in playerObjects)
                controller.Stop();
        }
        return PlayScenario(playScenario);
    }

    /// <summary>
    /// Only walking to a TRANSITION_ object with an active controller generates text. With petka
    /// active, "TRANSITION_12" gives "abortOnClick", "move [vasly TRANSITION_12]", "waitMove [petka
    /// TRANSITION_12]" and "saveAndLoadScene Location12" on separate lines. "TRANSITION_MAP" ends
    /// with "openMap" instead.
    /// </summary>
    private string GenerateScenario(Action currentAction, string objectName)
    {
        if (currentAction != Action.toWalk)
        {
            return null;
        }

        if (Utils.CompareN(objectName, "TRANSITION_"))
        {
            string loccationName = objectName.Remove(0, "TRANSITION_".Length);
            if (null != activeController)
            {
                string saveScenario;
                if ("petka" == activeController.name)
                {
                    saveScenario = string.Format("abortOnClick\r\nmove [vasly {0}]\r\nwaitMove [petka {0}]", objectName);
                }
                else
                {
                    saveScenario = string.Format("abortOnClick\r\nwaitMove [{0} {1}]", activeController.name, objectName);
                }

                if ("MAP" == loccationName)
                {
                    return saveScenario + "\r\nopenMap";
                }
                return saveScenario + "\r\nsaveAndLoadScene Location" + loccationName;
            }
        }
        return null;
    }

    /// <summary>
    /// Null, or a text that Main.scenario.Load rejects, returns false and changes nothing.
    /// Otherwise focus is cleared, the cursor hidden and the scene locked until OnEndScenario.
    /// </summary>
    public bool PlayScenario(string playScenario)
    {
        if (playScenario == null)
        {
            return false;
        }

        if (!Main.scenario.Load(playScenario))
        {
            return false;
        }
        Main.ui.SetFocusedObject(null, null);
        Main.ui.SetShowCursor(false);
        statusScene = StatusScene.RUN_SCENARIO;
        return true;
    }

    public bool IsPlayScenario()
    {
        return StatusScene.RUN_SCENARIO == statusScene;
    }

    /// <summary>
    /// Matches clip names by positive hash; returns null when no clip array is set or none matches.
    /// </summary>
    public AudioClip FindScenarioClip(int id)
    {
        if (ScenarioClips != null)
        {
            foreach (AudioClip ac in ScenarioClips)
            {
                if (id == Utils.GetHashPositive(ac.name))
                {
                    return ac;
                }
            }
        }
        return null;
    }

    #region Export/Import
    /// <summary>
    /// Stopped animations that have a frame index are written as pairs (name hash, frame index + 1)
    /// in ascending timeStop order. Of several stopped at the same timeStop, only the last one seen
    /// is kept. Looping animations that are playing add their name hash to loopMult.
    /// </summary>
    public void ExportMult(ref List<int> sceneMult, ref List<int> loopMult)
    {
        Dictionary<float, AnimatedMULT> dictionary = new Dictionary<float, AnimatedMULT>();

        foreach (GameObject go in this)
        {
            SceneObject o = go.GetComponent<SceneObject>();
            if (o == null)
            {
                continue;
            }
            Debug.Log("ExportMult: " + o.name);

            AnimatedMULT animated = go.GetComponent<AnimatedMULT>();
            if (animated != null)
            {
                if ((animated.animatedFrameIndex != -1) && (!animated.play))
                {
                    dictionary[animated.timeStop] = animated;
                }
                if (animated.play && animated.looping)
                {
                    loopMult.Add(Utils.GetHashPositive(animated.name));
                }
            }
        }

        var sortedDict = from entry in dictionary orderby entry.Key ascending select entry;
        foreach (KeyValuePair<float, AnimatedMULT> item in sortedDict)
        {
            Debug.Log("float " + item.Key + " = " + item.Value.name);
            sceneMult.Add(Utils.GetHashPositive(item.Value.name));
            sceneMult.Add(item.Value.animatedFrameIndex + 1);
        }
    }

    /// <summary>
    /// Reads sceneMult in complete pairs and passes the stored frame value unchanged to
    /// StopAnimation. A trailing odd entry is skipped: 5 entries give pairs at 0 and 2. Every
    /// loopMult object then gets PlayAnimation(1, -1, true).
    /// </summary>
    public void ImportMult(List<int> sceneMult, List<int> loopMult)
    { 
        for (int i = 0; i + 2 < sceneMult.Count + 1; i += 2)
        {
            SceneObject go = FindSceneObject(sceneMult[i]);
            if (null != go)
            {
                AnimatedMULT animated = go.GetComponent<AnimatedMULT>();
                if (animated != null)
                {
                    Debug.Log(animated.name);
                    animated.StopAnimation(sceneMult[i + 1], true);
                }
            }
        }

        for (int i = 0; i < loopMult.Count; i++)
        {
            SceneObject go = FindSceneObject(loopMult[i]);
            if (null != go)
            {
                AnimatedMULT animated = go.GetComponent<AnimatedMULT>();
                if (animated != null)
                {
                    animated.PlayAnimation(1, -1, true);
                }
            }
        }
    }

    /// <summary>
    /// Writes petka and then vasly as x, y pairs, then anka only if present, so the list holds 4 or
    /// 6 values; ImportXY reads them in the same order.
    /// </summary>
    public void ExportXY(ref List<float> xy)
    {
        ControllerObject petka = GetController("petka");
        xy.Add(petka.transform.position.x);
        xy.Add(petka.transform.position.y);

        ControllerObject vasly = GetController("vasly");
        xy.Add(vasly.transform.position.x);
        xy.Add(vasly.transform.position.y);

        ControllerObject anka = GetController("anka");
        if (anka == null) return;

        xy.Add(anka.transform.position.x);
        xy.Add(anka.transform.position.y);
    }
    /// <summary>
    /// Positions are set with z = 0. petka and vasly must exist, and xy needs at least 4 values, or
    /// 6 when anka is present.
    /// </summary>
    public void ImportXY(List<float> xy)
    {
        ControllerObject petka = GetController("petka");
        petka.transform.position = new Vector3(xy[0], xy[1]);
        ControllerObject vasly = GetController("vasly");
        vasly.transform.position = new Vector3(xy[2], xy[3]);
        ControllerObject anka = GetController("anka");
        if (anka == null) return;
        anka.transform.position = new Vector3(xy[4], xy[5]);
    }

    /// <summary>
    /// Five ints per SceneObject child: name hash, active flag (1 or 0), animation index, frame
    /// index and cursor index. Objects without BaseAnimatedSceneObject write 0, 0 for the animation
    /// pair.
    /// </summary>
    public void Export(ref List<int> sceneObjects)
    {
        foreach (GameObject go in this)
        {
            SceneObject o = go.GetComponent<SceneObject>();
            if (null == o)
            {
                continue;
            }
            sceneObjects.Add(Utils.GetHashPositive(o.name));
            sceneObjects.Add(o.gameObject.activeSelf ? 1 : 0);
            Debug.Log("Export: " + o.name);
            BaseAnimatedSceneObject aso = go.GetComponent<BaseAnimatedSceneObject>();
            if (null == aso)
            {
                sceneObjects.Add(0);
                sceneObjects.Add(0);
            }
            else
            {

                int animationIndex = 0;
                int frameIndex = 0;
                aso.ExportAnimation(ref animationIndex, ref frameIndex);
                sceneObjects.Add(animationIndex);
                sceneObjects.Add(frameIndex);
            }
            sceneObjects.Add(o.cursorIndex);
        }
    }

    /// <summary>
    /// Reads complete five-int records: 10 entries give records at 0 and 5. An active value of -1
    /// leaves the object's active state unchanged, and animation index 0 skips ImportAnimation; the
    /// cursor index is always restored for found objects.
    /// </summary>
    public void Import(List<int> sceneObjects)
    {
        for (int i = 0; i + 5 < sceneObjects.Count + 1; i += 5)
        {
            SceneObject o = FindSceneObject(sceneObjects[i]);
            if (null != o)
            {
                if (sceneObjects[i + 1] != -1)
                {
                    o.gameObject.SetActive(0 == sceneObjects[i + 1] ? false : true);
                }
                BaseAnimatedSceneObject aso = o.gameObject.GetComponent<BaseAnimatedSceneObject>();
                if (null != aso)
                {
                    if (sceneObjects[i + 2] != 0)
                    {
                        aso.ImportAnimation(sceneObjects[i + 2], sceneObjects[i + 3]);
                    }
                }
                o.cursorIndex = sceneObjects[i + 4];
            }
        }
    }
    #endregion

    /// <summary>
    /// Sets every AudioSource on the children of Things to the effects volume setting.
    /// </summary>
    public void ApplyVolume()
    {
        foreach (GameObject go in this)
        {
            AudioSource[] audioSources = go.GetComponents<AudioSource>();
            if (audioSources != null)
            {
                foreach (AudioSource audioSource in audioSources)
                {
                    audioSource.volume = Main.instance.SettingsGetEfxVolume();
                }
            }
        }
    }

    /// <summary>
    /// The null check covers calls made before Initialize has filled playerObjects.
    /// </summary>
    public void StopAllConstrollers()
    {
        if (playerObjects != null)
        {
            foreach (ControllerObject controller in playerObjects)
            {
                controller.Stop();
            }
        }
    }
}
