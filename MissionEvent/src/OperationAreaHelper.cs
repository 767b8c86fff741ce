/*
 * Draws a sphere of radius areaSize in the chosen colour while the object is selected in the
 * editor.
 */
using UnityEngine;

public class OperationAreaHelper : MonoBehaviour
{
    public Color color = Color.green;
    
    public float areaSize = 0.1f;
    
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = color;
        Gizmos.DrawSphere(transform.position, areaSize);
    }

}
