/*
 * Measures the frame rate over short time windows and draws it each GUI pass as a bold, white,
 * centred label in a fixed rectangle near the top-left of the screen.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{

    string label = "";
    float count;
    public float m_refreshTime = 0.5f;

    GUIStyle style = new GUIStyle();
    private int m_frameCounter = 0;
    private float m_timeCounter = 0.0f;
    private float m_lastFramerate = 0.0f;
    void Start()
    {
        style.fontSize = 20;
        style.normal.textColor = Color.white;
        style.fontStyle = FontStyle.Bold;
        style.alignment = TextAnchor.MiddleCenter;
    }

    void Update()
    {
        // Each window lasts at least m_refreshTime seconds, and the rate is frames divided by
        // elapsed time. For example, 30 frames in 0.5 s shows 60. The frame that closes a window
        // is not counted.
        if (m_timeCounter < m_refreshTime)
        {
            m_timeCounter += Time.deltaTime;
            m_frameCounter++;
        }
        else
        {
            m_lastFramerate = m_frameCounter / m_timeCounter;
            m_frameCounter = 0;
            m_timeCounter = 0.0f;
            label = m_lastFramerate.ToString();
        }
    }

    void OnGUI()
        => GUI.Label(new Rect(10, 180, 100, 25), label, style);


}
