/*
 * Forwards Unity trigger enter, stay and exit events to an ITriggerable component on the other
 * collider, which receives them without arguments. Each event can be switched off through the With
 * methods. These return this so calls can be chained, and all three events start enabled.
 */
using UnityEngine;

namespace bounce
{
	public class PracticeFakeCollider : MonoBehaviour
	{
		private bool m_bUseEnter = true;
		private bool m_bUseExit = true;
		private bool m_bUseStay = true;

		public PracticeFakeCollider WithEnter( bool bUseEnter )
        {
			m_bUseEnter = bUseEnter;

			return this;
        }

		public PracticeFakeCollider WithExit( bool bUseExit )
		{
			m_bUseExit = bUseExit;

			return this;
		}

		public PracticeFakeCollider WithStay( bool bUseStay )
		{
			m_bUseStay = bUseStay;

			return this;
		}

		private void OnTriggerEnter( Collider oCollision )
		{
			if ( !m_bUseEnter )
			{
				return;
			}

			// Colliders that carry no ITriggerable are ignored.
			if ( oCollision.TryGetComponent( out ITriggerable behaviourMessageCounter ) && behaviourMessageCounter != null )
			{
				behaviourMessageCounter.OnTriggerEnter();
			}
		}
		private void OnTriggerStay( Collider oCollision )
		{
			if ( !m_bUseStay )
			{
				return;
			}

			if ( oCollision.TryGetComponent( out ITriggerable behaviourMessageCounter ) && behaviourMessageCounter != null )
			{
				behaviourMessageCounter.OnTriggerStay();
			}
		}
		private void OnTriggerExit( Collider oCollision )
		{
			if ( !m_bUseExit )
			{
				return;
			}

			if ( oCollision.TryGetComponent( out ITriggerable behaviourMessageCounter ) && behaviourMessageCounter != null )
			{
				behaviourMessageCounter.OnTriggerExit();
			}
		}
	}


}
