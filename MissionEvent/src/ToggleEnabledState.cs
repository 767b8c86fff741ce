/*
 * Inverts a GameObject's own active flag each time ToggleState is called.
 */
using UnityEngine;

public class ToggleEnabledState : MonoBehaviour {

    [SerializeField]
    private GameObject _container;

    public void ToggleState() {
        _container.SetActive(!_container.activeSelf);
    }
}
