/*
 * Base behaviour for clickable scene objects. It holds editor-set anchor transforms, label and
 * sorting settings, and virtual hooks (mouse enter and exit, animation, setup, update) that
 * subclasses override; by default these do nothing or return zero or false. It finds objects by
 * slash-separated paths relative to this one, and it computes bottom and locator points, falling
 * back to renderer bounds or the transform. GenerateCollider turns the current sprite into a mesh,
 * counts how many triangles use each edge, keeps the edges used only once as the outline, chains
 * them into closed loops, drops collinear points and writes the loops into a PolygonCollider2D.
 * Awake must run first to cache the SpriteRenderer; until then GenerateCollider does nothing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public abstract class SceneObject : MonoBehaviour
{
    public SceneObjectActions actions = new SceneObjectActions();
    public Transform locator;
    public Transform bottomPosition;
    public PolygonCollider2D zoneCollider;
    public string labelName;
    public bool labelShow = true;	// false value marks this object titles as not be shown

    public bool colliderHighlight;
    public bool ZOrderSort;
    public int sortingSet;
    public int cursorIndex = -1;
     
    private SpriteRenderer sp;
    public bool dynamicCollider;
    public PolygonCollider2D pol;
    
    /// <summary>
    /// An undirected edge. Equals treats (a,b) and (b,a) as equal, and the XOR hash is symmetric,
    /// so the edge shared by two neighbouring triangles lands on one dictionary key whichever way
    /// each triangle winds.
    /// </summary>
    private struct Edge2D
    {
        public Vector2 a;
        public Vector2 b;
        
        public override bool Equals(object obj)
        {
            if (obj is Edge2D) {
                var edge = (Edge2D) obj;
                return (edge.a == a && edge.b == b) || (edge.b == a && edge.a == b);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return a.GetHashCode() ^ b.GetHashCode();
        }
        
        public override string ToString()
        {
            return string.Format("[{0},{1}->{2},{3}]", a.x, a.y, b.x, b.y);
        }
    }

    private bool fGen = false;
    /// <summary>
    /// Mesh built from the sprite by GenerateCollider and read by BuildEdgesFromMesh; each
    /// regeneration destroys the old one before replacing it.
    /// </summary>
    Mesh spriteMesh;
    
    public virtual void OnEnterM() {}
    public virtual void OnExitM() {}
    
    public virtual void SceneObjectInitialize()
    {
        gameObject.AddComponent<EffectAudio>();
    }

    public virtual void SceneObjectSetup() {}
    
    /// <summary>
    /// Walks from this transform up to the root and returns false as soon as any object on the way
    /// has its own active flag off.
    /// </summary>
    public bool IsActive()
    {
        for (Transform t = gameObject.transform; null != t; t = t.parent) {
            if (!t.gameObject.activeSelf) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Only x and y change, in local space; the current local z is kept.
    /// </summary>
    public virtual void SetPos(Vector2 newPos) => transform.localPosition = new Vector3(newPos.x, newPos.y, transform.localPosition.z);

    public virtual void SetZ(int index) {
    }

    /// <summary>
    /// Prefers the bottomPosition anchor. Without it, returns the renderer's world bounds centre,
    /// or the transform position when there is no renderer.
    /// </summary>
    public virtual Vector2 GetBottomPos()
    {
        if (bottomPosition != null)
            return bottomPosition.position;

        Vector2 v = transform.position;
        Renderer r = GetComponent<Renderer>();
        if (null != r) {
            v.x = r.bounds.center.x;
            v.y = r.bounds.center.y;
        }
        return v;
    }

    public virtual float GetZOrderBias() => 0;

    /// <summary>
    /// World position of the locator anchor if one is set, otherwise of this transform.
    /// </summary>
    public virtual Vector2 getLocatorPos()
    {
        if (locator != null)
            return locator.position;

        return transform.position;
    }

    public virtual float PlayAnimation(int idAnimation) => 0;

    public virtual bool SkipAnimation() => false;

    public virtual bool ListenAnimation() => false;

    public virtual void SceneObjectUpdate() {}

    public virtual void Clear() {}

    /// <summary>
    /// Resolves the path one segment per pass: "." stays put, ".." moves to the parent, and any
    /// other name searches direct children case-insensitively. Example: "../Door" moves to the
    /// parent, then to its child named Door, then returns that child's component T. A null or empty
    /// path returns the component on this object. An empty segment, as in "a//b", a ".." at the
    /// root, or a name with no matching child gives default(T).
    /// </summary>
    public T GetObject<T>(string path)
    {
        GameObject go = gameObject;
        while (!string.IsNullOrEmpty(path)) {
            if (null == go) {
                return default(T);
            }

            string name;
            int slash = path.IndexOf("/");
            if (slash >= 0) {
                name = path.Substring(0, slash);
                path = path.Remove(0, slash + 1);
            } else {
                name = path;
                path = null;
            }
            if (string.IsNullOrEmpty(name)) {
                return default(T);
            }

            if ("." == name) {
                continue;
            }
            if (".." == name) {
                if (null == go.transform.parent) {
                    return default(T);
                }
                go = go.transform.parent.gameObject;
                continue;
            }

            GameObject g = go;
            go = null;
            // There is no break, so when several children share the name, the last match wins.
            for (int i = 0; i < g.transform.childCount; i++) 
            {
                if (Utils.CompareNoCase(g.transform.GetChild(i).gameObject.name, name))
                {
                    go = g.transform.GetChild(i).gameObject;
                }
            }
        }
        if (null == go) {
            return default(T);
        }
        return go.GetComponent<T>();
    }

    public SceneObject GetSceneObject(string path) => GetObject<SceneObject>(path);

    /// <summary>
    /// Copies the sprite's 2D vertices (z becomes 0), its UVs and its 16-bit triangle indices,
    /// widened to int, into a new mesh.
    /// </summary>
    private Mesh SpriteToMesh(Sprite sprite)
    {
        Mesh mesh = new Mesh();
        mesh.SetVertices(Array.ConvertAll(sprite.vertices, i => (Vector3)i).ToList());
        mesh.SetUVs(0, sprite.uv.ToList());
        mesh.SetTriangles(Array.ConvertAll(sprite.triangles, i => (int) i), 0);

        return mesh;
    }

    /// <summary>
    /// Needs the SpriteRenderer cached in Awake and a sprite on it. The previous mesh is destroyed
    /// before a new one is built from the current sprite.
    /// </summary>
    public void GenerateCollider()
    {
        if (sp == null)
        {
            return;
        }
        
        if (sp.sprite == null)
        {
            return;
        }
            
        if (null != spriteMesh)
        {
            Destroy(spriteMesh);
        }
        spriteMesh = SpriteToMesh(sp.sprite);
        
        CreatePolygon2DColliderPoints();
    }
    
    /// <summary>
    /// Caches the SpriteRenderer for GenerateCollider. With dynamicCollider set, a fresh
    /// PolygonCollider2D is added here.
    /// </summary>
    void Awake()
    {
        sp = GetComponent<SpriteRenderer>();
        Debug.Log(name);
        if (dynamicCollider)
        {
            pol = gameObject.AddComponent<PolygonCollider2D>();
        }
    }
    
    //*************************     Unity Collider collider(Dynamic)

    public void CreatePolygon2DColliderPoints()
    {
        // A collider is added on demand when none was assigned in the inspector or added in Awake.
        if (pol == null)
        {
            pol = gameObject.AddComponent<PolygonCollider2D>();
        }
            

        // With no mesh, this chain yields null, and ApplyPathsToPolygonCollider then leaves the
        // collider unchanged.
        Dictionary<Edge2D, int> allEdges = BuildEdgesFromMesh();
        List<Vector2[]> paths = BuildColliderPaths(allEdges);

        ApplyPathsToPolygonCollider(paths);
    }
    
    private void ApplyPathsToPolygonCollider(List<Vector2[]> paths)
    {
        if (paths == null)
        {
            return;
        }
            
        // Setting pathCount first sizes the collider to exactly the new loops, so no leftover
        // paths from an earlier sprite remain.
        pol.pathCount = paths.Count;
        for (int i = 0; i < paths.Count; i++) 
        {
            pol.SetPath(i, paths[i]);
        }
    }
    
    /// <summary>
    /// Counts how many triangles use each undirected edge. Example: triangles (0,1,2) and (2,1,3)
    /// share edge 1-2, which counts 2, while the four square sides count 1 and become the outline.
    /// </summary>
    private Dictionary<Edge2D, int> BuildEdgesFromMesh()
    {
        Mesh mesh = spriteMesh;
        if (mesh == null)
        {
            return null;
        }
        
        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;

        Dictionary<Edge2D, int> allEdges = new Dictionary<Edge2D, int>();
        // Steps three indices at a time; the bound keeps ti+2 inside the array.
        for (int ti = 0; ti < triangles.Length - 2; ti += 3) 
        {
            Vector3 v1 = vertices[triangles[ti]];
            Vector3 v2 = vertices[triangles[ti + 1]];
            Vector3 v3 = vertices[triangles[ti + 2]];
            
            Edge2D e1 = new Edge2D() { a = v1, b = v2 };
            Edge2D e2 = new Edge2D() { a = v2, b = v3 };
            Edge2D e3 = new Edge2D() { a = v3, b = v1 };
            
            Edge2D[] edges = { e1, e2, e3 };
            
            
            foreach (Edge2D te in edges)
            {
                if (!allEdges.ContainsKey(te))
                {
                    allEdges[te] = 1;
                }
                else
                {
                    allEdges[te]++;
                }
            }
        }

        return allEdges;
    }
    
    /// <summary>
    /// Edges used by exactly one triangle lie on the outline of the sprite mesh or around a hole in
    /// it.
    /// </summary>
    private static List<Edge2D> GetOuterEdges(Dictionary<Edge2D, int> allEdges)
    {
        List<Edge2D> outerEdges = new List<Edge2D>();
        foreach (Edge2D ke in allEdges.Keys)
        {
            if (allEdges[ke] == 1)
            {
                outerEdges.Add(ke);
            }
        }

        return outerEdges;
    }
    
    /// <summary>
    /// Greedily chains outline edges into loops. Each loop starts from the first remaining edge.
    /// Every scan then prepends an edge whose end meets the loop's start, or appends one whose
    /// start meets its end. Each outline edge keeps its triangle's winding, because it is inserted
    /// only once, so consistently wound triangles join head to tail.
    /// </summary>
    private static List<Vector2[]> BuildColliderPaths(Dictionary<Edge2D, int> allEdges)
    {
        if (allEdges == null)
        {
            return null;
        }
        
        List<Edge2D> outerEdges = GetOuterEdges(allEdges);

        List<List<Edge2D>> paths = new List<List<Edge2D>>();
        List<Edge2D> path = null;
        while (outerEdges.Count > 0) 
        {
            if (path == null) {
                path = new List<Edge2D>();
                path.Add(outerEdges[0]);
                paths.Add(path);
                outerEdges.RemoveAt(0);
            }

            
            bool found = false;
            int idx = 0;
            // A removed edge is not followed by idx++, so the edge that slides into its slot is
            // checked next.
            while (idx < outerEdges.Count)
            {
                Edge2D otherEdge = outerEdges[idx];
                bool edgeAdded = false;
                if (otherEdge.b == path[0].a) {
                    path.Insert(0, otherEdge);
                    edgeAdded = true;
                } else if (otherEdge.a == path[path.Count - 1].b) {
                    path.Add(otherEdge);
                    edgeAdded = true;
                }
                
                if (edgeAdded) {
                    found = true;
                    outerEdges.RemoveAt(idx);
                }
                else
                {
                    idx++;
                }
            }

            // A scan that attached nothing closes this loop; the next pass opens a new one, so
            // separate islands and holes become separate collider paths.
            if (!found) {
                path = null;
            }
        }

        List<Vector2[]> colliderPaths = new List<Vector2[]>();
        
        foreach (List<Edge2D> p in paths)
        {
            List<Vector2> coordinates = new List<Vector2>();
            foreach (Edge2D e in p)
            {
                // Each edge adds only its start point; in a closed loop its end point is the next
                // edge's start.
                coordinates.Add(e.a);
            }
            
            colliderPaths.Add(CoordinatesCleaned(coordinates));
        }

        return colliderPaths;
    }

    /// <summary>
    /// The shoelace terms give twice the signed triangle area; zero means collinear. Example:
    /// (0,0),(1,1),(2,2) gives 0·(1−2)+1·(2−0)+2·(0−1) = 0.
    /// </summary>
    private static bool CoordinatesFormLine(Vector2 a, Vector2 b, Vector2 c)
    {
        float n = a.x * (b.y - c.y) + b.x * (c.y - a.y) + c.x * (a.y - b.y);
        return Mathf.Approximately(n, 0);
    }

    /// <summary>
    /// Keeps the first point, then drops each point that lies on the line from the last kept point
    /// to the next point; after the last point, the next one wraps to the first. Example:
    /// (0,0),(1,0),(2,0),(2,1) becomes (0,0),(2,0),(2,1).
    /// </summary>
    private static Vector2[] CoordinatesCleaned(List<Vector2> coordinates)
    {
        List<Vector2> cleanCoordinates = new List<Vector2>();
        
        cleanCoordinates.Add(coordinates[0]);
        int baseIdx = 0;
        for (int i = 1; i < coordinates.Count; i++)
        {
            Vector2 c = coordinates[i];
            Vector2 b = coordinates[baseIdx];
            Vector2 a = (i + 1 >= coordinates.Count) ? coordinates[0] : coordinates[i + 1];
            if (!CoordinatesFormLine(b, c, a)) {
                cleanCoordinates.Add(c);
                baseIdx = i;
            }
        }
        
        return cleanCoordinates.ToArray();
    }
    
	//*************************
}
