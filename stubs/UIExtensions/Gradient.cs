// Stand-in for the UI Extensions gradient effect: a component switched on and off (enabled); nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    public class Gradient : MonoBehaviour
    {
    }
}
