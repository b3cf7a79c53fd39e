/*
 * Pins the object's world rotation to its value at Awake, undoing any parent rotation each frame.
 */
using UnityEngine;

namespace bounce
{

public class KeepRotation : MonoBehaviour
{
	Quaternion m_qInitialRotation;

	void Awake()
	{
		m_qInitialRotation = transform.rotation;
	}

	void Update()
	{
		transform.rotation = m_qInitialRotation;
	}
}

}
