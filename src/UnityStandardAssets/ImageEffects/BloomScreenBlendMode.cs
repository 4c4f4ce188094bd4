/*
 * Picks how bloom is blended onto the image: screen or additive.
 */
namespace UnityStandardAssets.ImageEffects
{
	
	/// <summary>
	/// <para>全屏模糊的模式</para>
	/// </summary>
    public enum BloomScreenBlendMode
    {
        Screen = 0,
        Add = 1,
    }
}
