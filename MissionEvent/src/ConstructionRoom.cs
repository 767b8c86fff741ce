/*
 * A coroutine loads the construction material that matches a department logic type and applies it
 * to a mesh when loading finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConstructionRoom : MonoBehaviour {
	[SerializeField] private MeshRenderer _constructionColorMesh;
	[SerializeField] private AssetLoaderAsyncOperation _loader;

	[SerializeField]
	[Tooltip("This string list must be sorted by DepartmentLogicType: PatientGenerator, CashGenerator, SecondaryCashGenerator, CashLimiter")]
	private List<string> _constructionMaterialColors = new List<string>();
	
	public IEnumerator Init(DepartmentLogicType logicType, string abName) {
		// The enum's integer value indexes the list, so entries must follow the order given in the
		// tooltip.
		var targetMaterial = _constructionMaterialColors[(int)logicType];
		_loader.Init(targetMaterial, abName, true);
		// Polls once per frame until the async loader reports it is done.
		while(!_loader.IsDone) {
			yield return null;
		}
		
		var newMat = _loader.LoadedObject as Material;
		// If the loaded object is not a Material, the mesh keeps its current material.
		if(newMat != null)
			_constructionColorMesh.material = newMat;
		yield break;
	}
}
