// Stand-in for Swift Shadows (LostPolygon.SwiftShadows): an empty component, no shadows drawn.
namespace LostPolygon.SwiftShadows
{
    public class SwiftShadow : UnityEngine.MonoBehaviour { }
}
