// Stand-in for UnityStandardAssets.ImageEffects BloomOptimized, PostEffectsBase, DeluxeTonemapper
// and FilmicCurve (Unity standard assets / tonemapper asset): they keep their settings; nothing is
// rendered.
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
    }

    public class BloomOptimized : PostEffectsBase
    {
        /// <summary>
        /// This enum has no members, so only the value 0 exists, whereas the standard assets'
        /// BlurType names Standard and Sgx.
        /// </summary>
        public enum BlurType
        {
        }

        public float threshold = 0.25f;
        public float intensity = 0.75f;
        public float blurSize = 1f;
        public int blurIterations = 1;
        public BlurType blurType;
    }

    [Serializable]
    public class FilmicCurve
    {
        public float m_BlackPoint;
        public float m_WhitePoint = 1f;
        public float m_CrossOverPoint = 0.3f;
        public float m_ToeStrength;
        public float m_ShoulderStrength;
        public float m_LuminositySaturationPoint = 0.95f;
        public Vector4 m_ToeCoef;
        public Vector4 m_ShoulderCoef;
    }

    public class DeluxeTonemapper : MonoBehaviour
    {
        public enum Mode
        {
        }

        public Mode m_Mode;
        public FilmicCurve m_MainCurve = new FilmicCurve();
        public bool m_EnableLut0;
        public bool m_Use2DLut;
        public float m_Lut0Amount = 1f;
        public Texture2D m_2DLut0;

        // Nothing is converted here.
        public void ConvertAndApply2dLut()
        {
        }
    }
}
