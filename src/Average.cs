using UnityEngine;

public class Average : MonoBehaviour 
{
	float[] m_sampleTimes;
	float m_sampleSum;
	float m_averageValue;
	int m_sampleIndex;
	int m_sampleNum;
	float m_sampleNumInv;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	/// <summary>
	/// Must be called before UpdateAverage. Values below 1 become 1.
	/// </summary>
	public void InitAverage(int numSamples)
	{
		//Make sure parameters are reasonable
		if(numSamples < 1)
			numSamples = 1;
		
		m_sampleNum = numSamples;
		m_sampleNumInv = 1.0f / m_sampleNum;
		m_sampleTimes = new float[m_sampleNum];
		
		//Initialize sample list to zero
		for (int k=0; k < m_sampleNum; ++k) 
		{
			m_sampleTimes[k] = 0.0f;
		}

		m_sampleIndex = 0;
		m_sampleSum = 0.0f;
	}
	
	//Calculate average by removing last sample at m_sampleIndex and adding the newly read sample
	public void UpdateAverage(float newSample)
	{
		// Running sum over a ring buffer. Until it fills, the empty zero slots count: with 4
		// samples and a first value of 8, the average is 2.
		m_sampleSum -= m_sampleTimes[m_sampleIndex];						//Remove oldest sample
		m_sampleTimes[m_sampleIndex] = newSample;							//Add new sample
		m_sampleSum += m_sampleTimes[m_sampleIndex];						//Add to sum
		++m_sampleIndex;													//Advance sample index
		if(m_sampleIndex >= m_sampleNum)									//If index out of bounds set back to top of list
			m_sampleIndex = 0;
		
		m_averageValue = m_sampleSum * m_sampleNumInv;						//Compute average ("* m_sampleNumInv" is a speed hack) 
	}
	
	//Accessor functions
	
	public float GetAverage()
	{
		return m_averageValue;
	}
	
	public int GetNumAverage()
	{
		return m_sampleNum;
	}
	
	public float GetAverageAtIndex(int index)
	{
		// Out-of-range indices return 0 instead of throwing.
		if(index < 0 || index >= m_sampleNum)
			return 0.0f;
		return m_sampleTimes[index];
	}
}
