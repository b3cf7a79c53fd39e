/*
 * Shows an overlay with the smoothed frame rate, screen resolution and vsync state. Start matches
 * the canvas to the serialized flag, switchVisibleStats flips the flag and the canvas together,
 * and Update rebuilds the text each frame only while the flag is set.
 */
using UnityEngine;
using RTLTMPro;
using System.Text;

namespace bounce
{
    public class HUDFPS : SceneSingleton<HUDFPS>
    {
        public static string B_SHOWFPS = "SHOWFPS";

        [SerializeField] GameObject m_oCanvas;
        [SerializeField] RTLTextMeshPro m_oText;
        [SerializeField] bool m_bVisibleFPS = false;

        float m_fDeltaTime = 0.0f;
        string m_sFPS;

        StringBuilder m_sb = new StringBuilder(500);

        //-------------------------------------------------------------------
        void Start()
        {
            m_oCanvas.SetActive(m_bVisibleFPS);
        }

        //-------------------------------------------------------------------
        public void Update()
        {
            if(m_bVisibleFPS)
            {
                // Moving average that gives each new frame 10% weight: an average of 0.020 and a
                // frame of 0.030 give 0.021. Because it starts from zero, early readings run high.
                m_fDeltaTime += (Time.deltaTime - m_fDeltaTime) * 0.1f;
                float fps = 1.0f / m_fDeltaTime;

                m_sb.Clear();
                // Rounds to a whole number, so 59.6 shows as 60.
                m_sb.AppendFormat("{0:0.} FPS", fps);
                m_sb.Append(string.Format("\nRes: {0}x{1}", Screen.width, Screen.height));
                m_sb.Append(string.Format("\nVSync: {0}", (QualitySettings.vSyncCount == 0 ? 0 : 1) == 1));
                m_sFPS = m_sb.ToString();

                m_oText.text = m_sFPS;
            }
        }

        //-------------------------------------------------------------------
        public void switchVisibleStats()
        {
            m_bVisibleFPS = !m_bVisibleFPS;
            m_oCanvas.SetActive(m_bVisibleFPS);
        }
    }
}
