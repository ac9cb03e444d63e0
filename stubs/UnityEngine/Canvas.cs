// Stands in for Unity's Canvas, CanvasGroup and RectTransformUtility. Nothing is drawn: the
// canvas keeps its camera, the group its flags, and a screen pixel is one world unit.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Component
    {
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public static class RectTransformUtility
    {
        // A screen pixel is one world unit, so the local point is the screen point taken into the
        // rectangle's space; the rectangle's TransformPoint takes it back to the screen point.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
