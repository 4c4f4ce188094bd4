/*
 * Bloom settings enums: HDR use (auto, on, off), lens flare style, and basic or complex tweaking.
 */
namespace UnityStandardAssets.ImageEffects
{
	
	/// <summary>
	/// <para>Hdr泛光</para>
	/// </summary>
    public enum HDRBloomMode
    {
        Auto,
        On,
        Off,
    }

    public enum LensflareStyle34
    {
        Ghosting,
        Anamorphic,
        Combined,
    }
    public enum TweakMode34
    {
        Basic,
        Complex,
    }
}
