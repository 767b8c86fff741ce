/*
 * Four cameras, Camera1 to Camera4, valued 0 to 3.
 */
using UnityEngine;

public enum Cameras
{
    Camera1 = 0,
    Camera2,
    Camera3,
    Camera4
}
