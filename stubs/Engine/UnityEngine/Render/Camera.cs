// Stand-in for Unity's UnityEngine.Camera (engine not available here): a perspective camera over the virtual Screen.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float m_Aspect = -1f;

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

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
                        first = first ?? c;
                    }
                }
                return first;
            }
        }

        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : Screen.width / (float)Screen.height; }
            set { m_Aspect = value; }
        }

        float TanHalfFov
        {
            get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f); }
        }

        Vector3 ScreenToLocal(Vector3 position, float z)
        {
            float nx = position.x / Screen.width * 2f - 1f;
            float ny = position.y / Screen.height * 2f - 1f;
            return new Vector3(nx * TanHalfFov * aspect * z, ny * TanHalfFov * z, z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Quaternion rotation = transform.rotation;
            Vector3 direction = rotation * ScreenToLocal(position, 1f);
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float x = (local.x / (local.z * TanHalfFov * aspect) + 1f) * 0.5f * Screen.width;
            float y = (local.y / (local.z * TanHalfFov) + 1f) * 0.5f * Screen.height;
            return new Vector3(x, y, local.z);
        }
    }
}
