/*
 * Samples a ball's simulated path into a fixed buffer of at most 64 position and time pairs. set
 * reads BallEntity.m_avPoints up to m_iLastPointInsideCourt, takes every 30th point and then may
 * append the last in-court point. m_vStart, m_vEnd and ToString read back only the filled prefix.
 */
using UnityEngine;

namespace bounce
{
public class BallRecording
{

private const int POSITIONS_MAX = 64;
private const int RESOLUTION = 30; // every n points

/// <summary>
/// Allocated once; set overwrites entries in place, and only the first m_iPositionsCount entries
/// are valid.
/// </summary>
public Pair<Vector3,float>[] m_aoPositions = new Pair<Vector3,float>[POSITIONS_MAX];

public float m_fTime;
public int m_iPositionsCount;

public bool m_bIsEmpty{
	get{
		return m_iPositionsCount < 1;
	}
}

public Vector3 m_vStart{
	get{
		if(m_bIsEmpty){
			return Vector3.zero;
		}
		return m_aoPositions[0].First;
	}
}

public Vector3 m_vEnd{
	get{
		if(m_bIsEmpty){
			return Vector3.zero;
		}
		return m_aoPositions[m_iPositionsCount - 1].First;
	}
}

public void set(BallEntity oBall, float fTimeStep=0f){
	m_fTime = 0;
	m_iPositionsCount = 0;

	// With no in-court points the recording stays empty, so m_vStart and m_vEnd return
	// Vector3.zero.
	if(oBall.m_iLastPointInsideCourt == 0){
		return;
	}

	fTimeStep = fTimeStep <= 0f ? Time.fixedDeltaTime : fTimeStep;

	// Example: 100 in-court points give indices 0, 30, 60 and 90, which is four samples; the cap
	// of 64 samples covers up to 64*30 points.
	for(int i=0; i<oBall.m_iLastPointInsideCourt && m_iPositionsCount < POSITIONS_MAX; i+=RESOLUTION){
		m_aoPositions[m_iPositionsCount].First = oBall.m_avPoints[i];
		// Times treat consecutive points as fTimeStep apart, so sample n sits at 30*n*fTimeStep
		// seconds, for example 0.6 s for n=1 with a step of 0.02.
		m_aoPositions[m_iPositionsCount].Second = RESOLUTION*m_iPositionsCount*fTimeStep;
		m_iPositionsCount++;
	}

	if(m_iPositionsCount < POSITIONS_MAX){
		if(m_iPositionsCount != (oBall.m_iLastPointInsideCourt-1)){
			m_aoPositions[m_iPositionsCount].First = oBall.m_avPoints[oBall.m_iLastPointInsideCourt-1];
			m_aoPositions[m_iPositionsCount].Second = RESOLUTION*m_iPositionsCount*fTimeStep;
			m_iPositionsCount++;
		}
	}
}

public override string ToString ()
{
	string sResult = string.Format("BallRecording: Time = {0}, Entries = {1}\n", m_fTime, m_iPositionsCount);
	for(int i=0; i<m_iPositionsCount; ++i){
		sResult += string.Format("{0} - {1} @ {2}\n", i, m_aoPositions[i].First, m_aoPositions[i].Second);
	}
	return sResult;
}

}

} // namespace bounce
