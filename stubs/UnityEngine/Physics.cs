// Stand-in for the engine's physics queries: colliders and Physics.Raycast, tested for real against mesh colliders.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Physics.Raycast asks every collider found on active objects to intersect the ray and keeps
    /// the nearest hit within range; MeshCollider does the test by checking each triangle of its
    /// mesh after moving the vertices into world space.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        internal virtual bool Intersect(Ray ray, out RaycastHit hit) { hit = default; return false; }
    }

    public class MeshCollider : Collider
    {
        Mesh _mesh;
        bool set;
        // Unset, it takes the mesh of the object's MeshFilter, as the engine does when the collider is added.
        public Mesh sharedMesh
        {
            get { if (!set) { var mf = GetComponent<MeshFilter>(); return mf != null ? mf.sharedMesh : null; } return _mesh; }
            set { _mesh = value; set = true; }
        }

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = default;
            Mesh mesh = sharedMesh;
            if (mesh == null) return false;
            Vector3[] v = mesh.vertices;
            int[] tris = mesh.triangles;
            Vector2[] uv = mesh.uv;
            var w = new Vector3[v.Length];
            for (int i = 0; i < v.Length; i++) w[i] = transform.TransformPoint(v[i]);
            float best = float.PositiveInfinity;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = w[tris[i]], b = w[tris[i + 1]], c = w[tris[i + 2]];
                // Moller-Trumbore; both faces count.
                Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                // Taking either sign of det lets back faces count, whereas Unity's raycasts skip
                // back faces of mesh colliders by default, as Physics.queriesHitBackfaces starts
                // false.
                if (Math.Abs(det) < 1e-12f) continue;
                float inv = 1f / det;
                Vector3 s = ray.origin - a;
                float u = Vector3.Dot(s, p) * inv;
                if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float vv = Vector3.Dot(ray.direction, q) * inv;
                if (vv < 0 || u + vv > 1) continue;
                float t = Vector3.Dot(e2, q) * inv;
                if (t < 0 || t >= best) continue;
                best = t;
                Vector2 tc = Vector2.zero;
                if (uv.Length == v.Length)
                    tc = uv[tris[i]] * (1 - u - vv) + uv[tris[i + 1]] * u + uv[tris[i + 2]] * vv;
                hit = new RaycastHit
                {
                    point = ray.GetPoint(t), distance = t, normal = Vector3.Cross(e1, e2).normalized, collider = this,
                    triangleIndex = i / 3, textureCoord = tc
                };
            }
            return best < float.PositiveInfinity;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public int triangleIndex;
        public Vector2 textureCoord;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);

        // The nearest enabled collider on an active object of the layers in the mask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Intersect(ray, out var h) && h.distance <= maxDistance && (!found || h.distance < hitInfo.distance))
                {
                    hitInfo = h; found = true;
                }
            }
            return found;
        }
    }
}
