// Stands in for Unity's Camera: nothing renders; main is the camera tagged "MainCamera".
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float depth { get; set; }

        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }
    }
}
