/*
 * Base for ball-driven timed events that caches the BallEntity found among its parents during
 * initialize.
 */
using UnityEngine;

namespace bounce
{
public class BallEvent : TimedEvent
{
	protected override void initialize()
	{
		base.initialize();
		m_oBall = this.GetComponentInParent<BallEntity>();
	}

	protected BallEntity m_oBall;
}

} // namespace bounce
