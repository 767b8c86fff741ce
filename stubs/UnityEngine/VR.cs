// Stand-in for the engine's UnityEngine.VR settings and head tracking: VR is off unless a caller turns it on; the head keeps no rotation.
namespace UnityEngine.VR
{
    public enum VRNode { LeftEye = 0, RightEye = 1, CenterEye = 2, Head = 3, LeftHand = 4, RightHand = 5 }

    public static class VRSettings
    {
        public static bool enabled { get; set; }
    }

    public static class InputTracking
    {
        public static Quaternion GetLocalRotation(VRNode node) => Quaternion.identity;
    }
}
