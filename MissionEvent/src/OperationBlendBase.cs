/*
 * Shared base for actions that move vertices of one mesh between a start shape and a target shape.
 * internalStart caches the displayed mesh, a working copy of its vertex array and the controller's
 * camera. Subclasses build MoveVertex lists with separateBlendMeshVertex and write blended
 * positions into _meshVertices, then call updateVisualMesh to push them to the mesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class OperationBlendBase : OperationActionBase {

    #region Public attributes
    [HeaderAttribute("Meshes Base")]
    public MeshFilter myMeshFilter;
    #endregion

    #region internal attributes
    protected Vector3[] _meshVertices;
    protected Mesh _myMesh;    
    protected Camera _mainCamera;
    #endregion
    #region Monobehavior methods
    public override void internalStart() {
        base.internalStart();
        _myMesh = myMeshFilter.mesh;
        _meshVertices = _myMesh.vertices;
        _mainCamera = _opActionController.mainCamera;
    }
    #endregion

    #region Utilities methods
    /// <summary>
    /// One vertex that differs between two meshes: its shown position is startPos + deltaPos *
    /// currentDelta, and deltaValue is the blend amount it moves toward.
    /// </summary>
    public class MoveVertex {
        public int vertexNumber;
        public Vector3 startPos;
        public Vector3 deltaPos;
        public float deltaValue;
        public float currentDelta;
    }

    protected List<MoveVertex> separateBlendMeshVertex(Mesh startMesh,Mesh targetMesh) {
        // Returns null, not an empty list, when the vertex counts differ.
        if(startMesh.vertices.Length != targetMesh.vertices.Length){
            Debug.Log("ERROR vertex count is not equal. Start Mesh "+startMesh.name+" "+startMesh.vertices.Length+" Target Mesh "+targetMesh.name+" "+targetMesh.vertices.Length);
            return null;                        
        }

        List<MoveVertex> res = new List<MoveVertex>();

        Vector3[] startVerts = startMesh.vertices;
        Vector3[] targetVerts = targetMesh.vertices;
        //Compare cada vértice
        for (int i = 0; i < startVerts.Length; i++) {
            //Si son distintos genero moveVertex
            if (startVerts[i] != targetVerts[i]) {
                MoveVertex v = new MoveVertex();
                v.vertexNumber = i;
                v.startPos = startVerts[i];
                v.deltaPos = targetVerts[i] - startVerts[i];
                v.deltaValue  = 0;
                v.currentDelta = 0;

                res.Add(v);
            }            
        }
        return res;
    }

    protected void updateVisualMesh() {
        // Writes the whole working array back and recalculates normals and bounds so lighting and
        // culling follow the new shape.
        _myMesh.vertices = _meshVertices;
        _myMesh.RecalculateNormals();
        _myMesh.RecalculateBounds();
    }
    #endregion
}
