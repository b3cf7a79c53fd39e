/*
 * Scene singleton that holds serialized ball preset lists, shoot behaviours, a preset list to
 * draw, and source and target points. It exposes the shared ball from GameUtils and reads the
 * first GameplayManager player on each access. Its shoot, preset search, update and gizmo methods
 * have empty bodies.
 */
using UnityEngine;
using System.Collections.Generic;

namespace bounce
{

	public class CourtPresetMatrix : SceneSingleton<CourtPresetMatrix>
	{


		[SerializeField] private List<BallPresetsList> m_oBallPresetsList;
		[SerializeField] private List<ShootBehaviour> m_oShootsBehaviour;
		[SerializeField] private BallPresetsList m_oPresetsToDraw;
		ShootBehaviour m_oSelectedShootForPresets;

		[SerializeField] private Vector3 Source;
		[SerializeField] private Vector3 Target;

		private PlayerEntity m_oPlayer
		{
			get
			{
				return StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers[0];
			}
		}

		private BallEntity m_oBall
		{
			get
			{
				return GameUtils.ms_oBall;
			}
		}

		public BallEntity Ball
		{
			get
			{
				return m_oBall;
			}
		}

	



		public void Shoot()
        {
        }

        private void OnDrawGizmos()
		{
		}

		public void StartLookingForPresets(ShootBehaviour oBehaviour)
        {
		}

		private void Update()
		{
		}


	}

}
