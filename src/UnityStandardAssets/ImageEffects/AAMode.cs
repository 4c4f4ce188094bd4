/*
 * Anti-aliasing algorithm choices for image effects: FXAA variants, plus NFAA, SSAA and DLAA.
 */
namespace UnityStandardAssets.ImageEffects
{
	
	/// <summary>
	/// <para>抗锯齿的模式</para>
	/// </summary>
    public enum AAMode {
        FXAA2,
        FXAA3Console,
        FXAA1PresetA,
        FXAA1PresetB,
        NFAA,
        SSAA,
        DLAA,
    }
}
