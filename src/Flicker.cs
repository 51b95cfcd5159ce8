using UnityEngine;

public class Flicker : MonoBehaviour {
    public bool m_flickerIntensity = true;
    public float m_minIntensity = 1;
    public float m_maxIntensity = 2;

    public bool m_flickerColor = false;
    public Color m_minColor = Color.black;
    public Color m_maxColor = Color.white;

    public float m_frequency = 1.0f;
    private float m_freqTimer;
    private float m_targetIntensity;
    private Color m_targetColor;

    void Start () {
        // Starting the timer at the period makes the first Update pick a target immediately.
        m_freqTimer = m_frequency; // Do an immediate target change.
    }
	
    // This is run on every frame, but doesn't need to be everytime to be effective
    void Update()
    {
        m_freqTimer += Time.deltaTime;

        if (m_freqTimer >= m_frequency)
        {
            if (m_flickerIntensity)
            {
                m_targetIntensity = Random.Range(m_minIntensity, m_maxIntensity);
            }

            if (m_flickerColor)
            {
                m_targetColor = Color.Lerp(m_minColor, m_maxColor, Random.Range(0f, 1f));
            }

            m_freqTimer = 0;
        }

        // The larger the frequency the slower the flicker. Divide by frequency 
        // to get a value from 0 -> 1 which decides how fast flicker reaches its new intensity/color
        // based on the current time
        float timeStep = m_freqTimer / m_frequency;

        if (m_flickerIntensity)
            gameObject.GetComponent<Light>().intensity = Mathf.Lerp(gameObject.GetComponent<Light>().intensity, m_targetIntensity, timeStep);

        if (m_flickerColor)
            gameObject.GetComponent<Light>().color = Color.Lerp(gameObject.GetComponent<Light>().color, m_targetColor, timeStep);
    }
}
