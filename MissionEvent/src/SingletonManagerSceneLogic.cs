using UnityEngine;

/// <summary>
/// Keeps the assigned object alive across scene loads so the shared managers outlive the scene that
/// created them.
/// </summary>
public class SingletonManagerSceneLogic : MonoBehaviour
{
	/// <summary>
	/// Unity only keeps this across loads if it is a root GameObject or a component on one.
	/// </summary>
	[SerializeField] private Object 				_singletonManagerObject 					= null;
	
	
	// Use this for initialization
	private void Awake()
	{
		// Keep the Singleton Manager even when changing scenes.
		DontDestroyOnLoad(_singletonManagerObject);
	}
}
