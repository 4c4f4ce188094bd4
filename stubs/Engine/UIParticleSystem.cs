// Stand-in for Unity UI Extensions' UIParticleSystem (draws a ParticleSystem in the UI; nothing is drawn here).
using UnityEngine;

public class UIParticleSystem : MonoBehaviour
{
    public Texture particleTexture;
}
