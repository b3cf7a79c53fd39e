/*
 * Write-only shot value plus a shot calculation from ball, success and source.
 */
namespace bounce
{
	using UnityEngine;

	public interface IShootBehaviour
	{
		float m_fShootValue { set; }

		bool CalculateShoot(BallEntity oBall, bool bSuccess, Vector3 v3Source);
	}
}
