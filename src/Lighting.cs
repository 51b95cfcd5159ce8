using UnityEngine;

// Lights a battle for the time of day and the light rig in GameSettings. The object named "Lighting" holds the
// rigs as children named after e_LightRig (only the chosen one is active) with their lights under them.
public class Lighting : MonoBehaviour
{
	public enum e_TimeOfDay { Night, Sunset, Sunrise, Daytime }
	public enum e_LightRig { Random, Clear, Hazy, Overcast }

	// per e_TimeOfDay
	static readonly Color[] s_sunColors = {
		new Color(0.45f, 0.55f, 0.8f), new Color(1f, 0.6f, 0.35f), new Color(1f, 0.75f, 0.6f), new Color(1f, 0.97f, 0.9f) };
	static readonly float[] s_sunIntensities = { 0.15f, 0.55f, 0.6f, 1f };
	static readonly Color[] s_ambientColors = {
		new Color(0.05f, 0.06f, 0.1f), new Color(0.3f, 0.22f, 0.2f), new Color(0.3f, 0.25f, 0.25f), new Color(0.4f, 0.42f, 0.45f) };
	static readonly Color[] s_fogColors = {
		new Color(0.02f, 0.03f, 0.06f), new Color(0.55f, 0.4f, 0.35f), new Color(0.6f, 0.5f, 0.5f), new Color(0.7f, 0.75f, 0.8f) };

	// per e_LightRig (Random is replaced by one of the others)
	static readonly float[] s_rigBrightness = { 1f, 1f, 0.8f, 0.6f };
	static readonly float[] s_rigFogDensity = { 0f, 0.0005f, 0.0015f, 0.003f };

	e_LightRig m_rig;
	bool m_rigChosen;

	private static Lighting instance;

	// Found by the object name Lighting; created (without lights) when the level has none.
	public static Lighting Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = GameObject.Find("Lighting");
				if (obj)
					instance = obj.GetComponent<Lighting>();
				if (instance == null)
					instance = new GameObject("Lighting").AddComponent<Lighting>();
			}
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	void Awake()
	{
		if (!m_rigChosen)
			ChooseRig();
	}

	void ChooseRig()
	{
		m_rigChosen = true;
		m_rig = GameSettings.Instance.m_lightRig;
		if (m_rig == e_LightRig.Random)
			m_rig = (e_LightRig)Random.Range((int)e_LightRig.Clear, (int)e_LightRig.Overcast + 1);

		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (System.Enum.IsDefined(typeof(e_LightRig), child.name))
				child.gameObject.SetActive(child.name == m_rig.ToString());
		}
	}

	// Called whenever the camera changes: the chart is a map seen from above and gets no fog; the views from the
	// sub get the rig's fog. Lights and ambient follow the time of day.
	public void SetCameraLighting()
	{
		if (!m_rigChosen)
			ChooseRig();

		int time = (int)GameSettings.Instance.m_timeOfDay;
		float brightness = s_rigBrightness[(int)m_rig];

		Transform rig = transform.FindChild(m_rig.ToString());
		Light[] lights = (rig ? rig : transform).GetComponentsInChildren<Light>();
		foreach (Light light in lights)
		{
			light.color = s_sunColors[time];
			light.intensity = s_sunIntensities[time] * brightness;
		}

		Color ambient = s_ambientColors[time] * brightness;
		ambient.a = 1f;
		RenderSettings.ambientLight = ambient;

		bool chart = CameraSelect.m_currentCameraType == CameraSelect.CameraType.Chart;
		RenderSettings.fog = !chart && s_rigFogDensity[(int)m_rig] > 0f;
		RenderSettings.fogColor = s_fogColors[time];
		RenderSettings.fogDensity = s_rigFogDensity[(int)m_rig];
	}
}
