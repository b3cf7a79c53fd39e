/*
 * Picks which dunk a player may start by testing the PlayerDunk components found under this object
 * against the player's distance and angles to the target hoop, then hands one to the player.
 * initialize fills the dunk list, so canDunk, chooseDunk and getClosestDunk find nothing before it
 * runs. Possession filters candidates: with the ball only dunks flagged m_bWithBall qualify,
 * without it only those flagged m_bAlleyOop. getDunkScore exposes the squared distance from
 * getClosestDunk, where 0 means the player already stands inside a dunk's zone.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce {
	public class DunkContainer : PlayerBehavior {
		[SerializeField]
		private Vector2 m_vMinMaxDistanceJog = new Vector2(1f, 3f);

		[SerializeField]
		private Vector2 m_vMinMaxDistanceRun = new Vector2(1f, 3f);

		/// <summary>
		/// Filled from child PlayerDunk components in initialize; the Dunks getter returns this
		/// same list object.
		/// </summary>
		private List<PlayerDunk> m_aoDunks = new List<PlayerDunk>();

		public List<PlayerDunk> Dunks {
			get {
				return this.m_aoDunks;
			}
		}

		protected override void initialize() {
			base.initialize();

			this.m_aoDunks = this.GetComponentsInChildren<PlayerDunk>().toList();
		}

		public override void deactivate() {
			base.deactivate();
			this.m_oPlayer.setDunk(null);
		}

		public bool canDunk(bool _bIgnoreDirection = false) {
			// A null result, meaning the dunk mechanic is not allowed, counts as zero candidates.
			return (this.getPossibleDunks(_bIgnoreDirection)?.Count ?? 0) > 0;
		}

		public bool chooseDunk(bool _bIgnoreDirection = false) {
			List<PlayerDunk> aoPossibleDunks = this.getPossibleDunks(_bIgnoreDirection);

			if ((this.getPossibleDunks(_bIgnoreDirection)?.Count ?? 0) > 0) {
				PlayerDunk oDunk = aoPossibleDunks.getRandomElement();
				this.m_oPlayer.setDunk(oDunk);
				return true;
			}

			return false;
		}

		public float getDunkScore() {
			float fDistance = 0;
			this.getClosestDunk(out fDistance);
			return fDistance;
		}

		public PlayerDunk getClosestDunk(out float fSquareDistance) {
			Vector2 v2PlayerPosition = this.m_oPlayer.posXZ();
			bool bWithTheBall = this.m_oPlayer.hasTheBall();

			// Stays infinity with a null dunk when no dunk passes the possession rule, so
			// getDunkScore then returns PositiveInfinity.
			float fClosestMinDistance = float.PositiveInfinity;
			PlayerDunk oClosestDunk = null;

			foreach (PlayerDunk oDunk in this.m_aoDunks) {
				if ((bWithTheBall && oDunk.m_bWithBall) ||
					(!bWithTheBall && oDunk.m_bAlleyOop)) {
					// Squared distance to the nearest point of that dunk's zone; the sprint state
					// selects the run or jog distance band.
					float fDistance = oDunk.getClosestPoint(v2PlayerPosition, this.m_oPlayer.isSprinting()).sqrDistance(v2PlayerPosition);
					if (fDistance < fClosestMinDistance) {
						fClosestMinDistance = fDistance;
						oClosestDunk = oDunk;
					}
				}
			}

			fSquareDistance = fClosestMinDistance;
			return oClosestDunk;
		}

		// Internal
		private List<PlayerDunk> getPossibleDunks(bool _bIgnoreDirection = false) {
			if (!this.m_oPlayer.isMechanicAllowed(eMechanics.DUNK)) {
				return null;
			}

			Vector2 v2PlayerPosition = this.m_oPlayer.posXZ();
			// Ground-plane vector to the hoop; its length is tested against each distance band and
			// its angles against the position and orientation ranges.
			Vector2 v2ToHoop = SceneSingleton<CourtManager>.Instance.getHoopTransform(!this.m_oPlayer.m_oMyTeam.m_bLeftOrRightSide).posXZ() - v2PlayerPosition;
			float fDistance = v2ToHoop.magnitude;
			float fAnglePosition = Utils.unsignedAngle(this.m_oPlayer.m_oMyTeam.m_bLeftOrRightSide ? Vector2.right: Vector2.left, v2ToHoop);
			float fAngleOrientation = Utils.unsignedAngle((Vector2)this.m_oPlayer.getForward(), v2ToHoop);
			bool bHasBall = this.m_oBall.PlayerOwner == this.m_oPlayer;

			List<PlayerDunk> aoDunks = new List<PlayerDunk>();
			foreach (PlayerDunk oDunk in this.m_aoDunks) {
				if ((!bHasBall || oDunk.m_bWithBall) &&
					(bHasBall || oDunk.m_bAlleyOop)) {
					// _bIgnoreDirection also forces the run band, besides skipping the orientation
					// check below.
					Vector2 v2MinMaxDistance = (this.m_oPlayer.isSprinting() || _bIgnoreDirection)?
						oDunk.m_v2MinMaxDistanceRun:
						oDunk.m_v2MinMaxDistanceJog;
					DebugManager.log(v2MinMaxDistance.ToString(), eLogFlags.GAMEPLAY);

					bool isDistanceCorrect = Utils.contains(v2MinMaxDistance, fDistance);
					bool isAnglePositionCorrect = Utils.contains(oDunk.m_v2MinMaxAnglePosition, fAnglePosition);
					bool isAngleOrientationCorrect = (_bIgnoreDirection || Utils.contains(oDunk.m_v2MinMaxAngleOrientation, fAngleOrientation));

					if (isDistanceCorrect && isAngleOrientationCorrect && isAnglePositionCorrect) {
						aoDunks.Add(oDunk);
					}
				}
			}
			return aoDunks;
		}
	}
}
