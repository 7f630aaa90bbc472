// Stands in for Unity's camera, screen and input (UnityEngine, UnityEngine.EventSystems): a pinhole camera,
// the mouse button the host presses for one frame, touches, and the event system's pointer queries.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The enabled camera on the object tagged MainCamera.</summary>
        public static Camera main => Engine.objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        float Focal => Screen.height / 2f / MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Ray ScreenPointToRay(Vector3 p) => new Ray(transform.position,
            transform.rotation * new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, Focal));

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(Screen.width / 2f + l.x / l.z * Focal, Screen.height / 2f + l.y / l.z * Focal, l.z);
        }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }

    public enum TouchPhase { Began, Ended }

    public struct Touch
    {
        public int fingerId { get; }
        public TouchPhase phase { get; }
    }

    public static class Input
    {
        static bool mouseDown;
        public static Touch[] touches { get; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        /// <summary>The host's press: GetMouseButtonDown(0) answers true until the frame ends.</summary>
        public static void PressMouse() => mouseDown = true;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        internal static void EndFrame() => mouseDown = false;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; }
        void OnEnable() => current = this;
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}
