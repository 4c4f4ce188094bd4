// Stand-in for Unity's UnityEngine.Camera (engine not available here): a perspective camera over the virtual Screen.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c != null && c.isActiveAndEnabled)
                    {
                        if (c.tag == "MainCamera")
                        {
                            return c;
                        }
                        // If no enabled camera is tagged MainCamera, this stub falls back to the
                        // first enabled camera; Unity returns null in that case.
                        first = first ?? c;
                    }
                }
                return first;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            float aspect = Screen.width / (float)Screen.height;
            float nx = position.x / Screen.width * 2f - 1f;
            float ny = position.y / Screen.height * 2f - 1f;
            Vector3 direction = transform.rotation * new Vector3(nx * tan * aspect, ny * tan, 1f);
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }
    }
}
