// Stand-in for Unity's UnityEngine.LayerMask (engine not available here).
namespace UnityEngine
{
    /// <summary>
    /// Lacks Unity's value property and layer-name lookups; only int conversions exist.
    /// </summary>
    public struct LayerMask
    {
        int m_Mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask = new LayerMask();
            mask.m_Mask = intVal;
            return mask;
        }
    }
}
