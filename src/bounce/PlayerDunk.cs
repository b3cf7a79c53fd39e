/*
 * Runs one dunk as a chain of child phases, jump, dunk, hang and fall, plus an optional alley-oop
 * fail, and holds the tuning those phases read. activate turns the player toward the hoop, derives
 * the dunk position from the hoop and a rotated ball link offset, and seeds the jump and dunk
 * phases with their end points; the phases then advance and call back through toDunk, toHang,
 * toFall and toAllieOopFail. updateVerticalPosition and getPositionInTime both read this
 * behavior's own timer as running across all phases. getClosestPoint and getAreaCenter describe
 * the zone from which this dunk can start.
 */
using UnityEngine;

namespace bounce {
	public class PlayerDunk : PlayerBehavior, IPlayerAutomated {
		/// <summary>
		/// Peak jump height; the m_oCurveJump value is multiplied by it.
		/// </summary>
		public float m_fMaxHeight;

		public string m_sAnimationJump;
		public float m_fBlendTimeJump;
		public float m_fDurationJump;
		public AnimationCurve m_oCurveJump;

		/// <summary>
		/// Until the dunk's state timer reaches this many seconds, CanBeBlocked is false.
		/// </summary>
		public float m_fUnblockableTime;
		public string m_sAnimationDunk;
		public float m_fBlendTimeDunk;
		public float m_fDurationDunk;
		public AnimationCurve m_oCurveDunk;

		public string m_sAnimationHang;
		public float m_fBlendTimeHang;
		public float m_fDurationHang;

		public string m_sAnimationFall;
		public float m_fBlendTimeFall;
		public float m_fDurationFall;
		public AnimationCurve m_oCurveFall;
		/// <summary>
		/// Forward distance covered during the fall; PlayerDunk_Fall adds it to its start point.
		/// </summary>
		public float m_fHorizontalMovement;
		public AnimationCurve m_oCurveFallHorizontal;

		public string m_sAnimationAllieOopFail;
		public float m_fBlendTimeAOF;
		public float m_fDurationAOF;
		public AnimationCurve m_oCurveAOF;
		public float m_fHorizontalMovementAOF;
		public AnimationCurve m_oCurveHorizontalAOF;
		/// <summary>
		/// Local offset, turned by the visual's rotation in getAllieOopReceiveOffset.
		/// </summary>
		public Vector3 m_v3AllieOopReceiveOffset;

		[SerializeField]
		private Vector3 m_vBallLinkOffset;

		/// <summary>
		/// Allowed distance from the hoop; getClosestPoint and getAreaCenter pick jog or run by
		/// sprint state, DunkContainer also picks run when told to ignore direction.
		/// </summary>
		public Vector2 m_v2MinMaxDistanceJog = new Vector2(1f, 3f);
		public Vector2 m_v2MinMaxDistanceRun = new Vector2(1f, 5f);

		/// <summary>
		/// Ranges in degrees; orientation is tested only by DunkContainer, while position also
		/// bounds the zone in getClosestPoint and getAreaCenter.
		/// </summary>
		public Vector2 m_v2MinMaxAngleOrientation = new Vector2(-90, 90);
		public Vector2 m_v2MinMaxAnglePosition = new Vector2(-90, 90);

		public float m_fScore = 10;
		/// <summary>
		/// Possession filters: m_bWithBall allows this dunk while holding the ball, m_bAlleyOop
		/// while not holding it.
		/// </summary>
		public bool m_bWithBall = true;
		public bool m_bAlleyOop = true;

		PlayerDunk_Jump m_oJump;
		PlayerDunk_Dunk m_oDunk;
		PlayerDunk_Hang m_oHang;
		public PlayerDunk_Fall m_oFall;
		PlayerDunk_AllieOopFail m_oAllieOopFail;

		/// <summary>
		/// Reset to true on each activate; PlayerDunk_Dunk clears it near the end of the dunk
		/// phase.
		/// </summary>
		bool m_bCanBeBlocked = true;
		bool m_bJumpedWithoutBall;
		bool m_bBallStolen;

		/// <summary>
		/// End of the dunk phase; used as the hang height and as the predicted fall start.
		/// </summary>
		Vector3 m_v3DunkPosition;

		/// <summary>
		/// 1 on activate, 0.7 after setMolested; PlayerDunk_Hang rolls against it to decide
		/// success.
		/// </summary>
		public float m_fDunkSuccessProbability;

		public bool IsAlleyOop {
			get { return this.m_oJump.AlleyOop; }
			set { this.m_oJump.AlleyOop = value; }
		}

		public bool CanBeBlocked {
			get { return this.m_oState.m_fTimer >= this.m_fUnblockableTime; }
		}

		public override void Awake() {
			base.Awake();

			this.m_oJump = this.GetComponentInChildren<PlayerDunk_Jump>();
			this.m_oDunk = this.GetComponentInChildren<PlayerDunk_Dunk>();
			this.m_oHang = this.GetComponentInChildren<PlayerDunk_Hang>();
			this.m_oFall = this.GetComponentInChildren<PlayerDunk_Fall>();
			this.m_oAllieOopFail = this.GetComponentInChildren<PlayerDunk_AllieOopFail>();
		}

		public override void activate() {
			base.activate();

			this.m_bCanBeBlocked = true;
			this.m_oPlayer.m_vVelocity = Vector2.zero;
			this.m_oPlayer.markShotPosition();

			// Lifted 0.1 on y, the same point PlayerDunk_Hang uses when placing a scored ball.
			Vector3 v3HoopPosition = SceneSingleton<CourtManager>.Instance.getHoopTransform(!this.m_oPlayer.m_oMyTeam.m_bLeftOrRightSide).position + Vector3.up * 0.1f;
			Vector3 v3PlayerToHoop = (v3HoopPosition - this.m_oPlayer.transform.position);
			// Flattened so turning toward the hoop happens only around the vertical axis.
			v3PlayerToHoop.y = 0;

			this.m_oPlayer.setWantedForward(v3PlayerToHoop, true);

			this.m_v3DunkPosition = v3HoopPosition - this.m_oPlayer.m_oVisual.rotation * this.m_vBallLinkOffset;
			this.m_v3DunkPosition.DrawPoint(0.5f, Color.white, 2);

			// The jump covers the share of the ground path equal to its share of the time up to
			// the dunk's end. Example: jump 0.6 s and dunk 0.2 s give 0.6 / 0.8 = 0.75, so the
			// jump stops three quarters of the way to the dunk position.
			this.m_oJump.m_v2FinalPosition = Vector2.Lerp(this.m_oPlayer.posXZ(), this.m_v3DunkPosition.toVector2xz(), this.m_fDurationJump / (this.m_fDurationJump + this.m_fDurationDunk));
			this.m_oDunk.m_v3FinalPosition = this.m_v3DunkPosition;

			this.m_oPlayer.m_bAllowCombat = false;
			this.m_fDunkSuccessProbability = 1;

			// Collider and combat stay off for the whole dunk and are restored in deactivate.
			this.m_oPlayer.disableCollider();

			// Possession at take-off, reported later by jumpedWithoutBall.
			this.m_bJumpedWithoutBall = !this.m_oPlayer.hasTheBall();
			this.m_bBallStolen = false;

			this.m_oPlayer.onStartShoot();
		}

		public override void deactivate() {
			base.deactivate();
			this.m_oPlayer.m_bAllowCombat = true;

			this.m_oPlayer.enableCollider();
		}

		/// <summary>
		/// Sets only height from the dunk timer and keeps x and z: the jump phase follows
		/// m_oCurveJump times m_fMaxHeight, the dunk phase blends between the dunk position height
		/// and the jump's end height by m_oCurveDunk, and the hang holds the dunk position height;
		/// later the position is written back unchanged. Example: jump 0.6 and dunk 0.2 with timer
		/// 0.7 give a dunk weight of (0.7 - 0.6) / 0.2 = 0.5.
		/// </summary>
		public void updateVerticalPosition() {
			Vector3 v3VerticalPosition = this.m_oPlayer.transform.position;

			if (this.m_oState.m_fTimer <= this.m_fDurationJump) {
				// Jump
				float fJumpWeight = this.m_oState.m_fTimer / this.m_fDurationJump;
				v3VerticalPosition.y = this.m_oCurveJump.Evaluate(fJumpWeight) * this.m_fMaxHeight;
			}
			else if (this.m_oState.m_fTimer < this.m_fDurationJump + this.m_fDurationDunk) {
				// Dunk
				float fDunkWeight = (this.m_oState.m_fTimer - this.m_fDurationJump) / this.m_fDurationDunk;
				v3VerticalPosition.y = Mathf.Lerp(this.m_v3DunkPosition.y, this.m_oCurveJump.Evaluate(1) * this.m_fMaxHeight, this.m_oCurveDunk.Evaluate(fDunkWeight));
			}
			else if (this.m_oState.m_fTimer < this.m_fDurationJump + m_fDurationDunk + this.m_fDurationHang) {
				// Hang
				v3VerticalPosition.y = this.m_v3DunkPosition.y;
			}

			this.m_oPlayer.setPosition(v3VerticalPosition);
		}

		public Vector2 getFinalPosition() {
			return this.m_v3DunkPosition.toVector2xz();
		}

		/// <summary>
		/// Time left in the jump phase only; negative once the timer passes m_fDurationJump.
		/// </summary>
		public float getTimeLeft() {
			return this.m_fDurationJump - this.m_oState.m_fTimer;
		}

		public void toDunk() {
			this.m_oDunk.m_oState.changeToMe();
		}

		public bool hasAllieOopFail() {
			return this.m_oAllieOopFail != null;
		}

		public bool canReceiveAllieOop() {
			// A pass can be caught only while in the jump phase and not already holding the ball.
			return !this.m_oPlayer.hasTheBall() && this.isInJump();
		}

		public bool isInJump() {
			return this.m_oJump.m_oState.isActiveAndEnabled;
		}

		public bool isInAllieOopFail() {
			// Dereferences the optional fail phase, so hasAllieOopFail must be true first.
			return this.m_oAllieOopFail.m_oState.isActiveAndEnabled;
		}

		public void toAllieOopFail() {
			this.m_oAllieOopFail.m_oState.changeToMe();
		}

		public void toHang() {
			this.m_oHang.m_oState.changeToMe();
		}

		public void toFall() {
			this.m_oFall.m_oState.changeToMe();
		}

		/// <summary>
		/// Predicts the position _fTime seconds ahead. An active phase answers from its own state;
		/// otherwise the phase is picked by where timer plus _fTime lands, tested from the last
		/// phase backwards, and _fTime is rebased to that phase's start.
		/// </summary>
		public Vector3 getPositionInTime(float _fTime) {
			Vector3 v3Position;

			if (this.m_oAllieOopFail != null && this.m_oAllieOopFail.m_oState.enabled) {
				v3Position = this.m_oAllieOopFail.getPositionInTime(_fTime);
			}
			else if (this.m_oFall.m_oState.enabled || (this.m_oState.m_fTimer + _fTime > this.m_fDurationJump + this.m_fDurationDunk + this.m_fDurationHang)) {
				// Fall
				if (!this.m_oFall.m_oState.enabled) {
					// Rebased to time since the fall starts. Example: durations 0.6, 0.2 and 0.3
					// with timer 0.5 and _fTime 0.9 land past 1.1, so the fall is asked for 0.9 -
					// (1.1 - 0.5) = 0.3 s from the dunk position.
					_fTime = _fTime - (this.m_fDurationJump + this.m_fDurationDunk + this.m_fDurationHang - this.m_oState.m_fTimer);
					v3Position = this.m_oFall.getPositionInTime(_fTime, this.m_v3DunkPosition, this.m_oPlayer.getForward());
				}
				else {
					v3Position = this.m_oFall.getPositionInTime(_fTime);
				}
			}
			else if (this.m_oHang.m_oState.enabled || (this.m_oState.m_fTimer + _fTime > this.m_fDurationJump + this.m_fDurationDunk)) {
				// Any moment within the hang maps to the dunk position.
				v3Position = this.m_v3DunkPosition;
			}
			else if (this.m_oDunk.m_oState.enabled || (this.m_oState.m_fTimer + _fTime > this.m_fDurationJump)) {
				// Dunk
				if (!this.m_oDunk.m_oState.enabled) {
					_fTime = _fTime - (this.m_fDurationJump - this.m_oState.m_fTimer);
					// With the dunk phase inactive, its start is taken from the jump's predicted
					// end point.
					v3Position = this.m_oDunk.getPositionInTime(_fTime, this.m_oJump.getPositionInTime(this.m_fDurationJump));
				}
				else {
					v3Position = this.m_oDunk.getPositionInTime(_fTime);
				}
			}
			else {
				v3Position = this.m_oJump.getPositionInTime(_fTime);
			}

			return v3Position;
		}

		public Vector3 getPositionInTimeInJump(float _fTime) {
			return this.m_oJump.getPositionInTime(_fTime);
		}

		/// <summary>
		/// Arms a catch after _fTime seconds; returns false when that would come after the jump
		/// ends.
		/// </summary>
		public bool alleyOop(float _fTime) {
			return this.m_oJump.alleyOop(_fTime);
		}

		public Vector3 getAllieOopReceiveOffset() {
			return (this.m_oPlayer.m_oVisual.rotation) * this.m_v3AllieOopReceiveOffset;
		}

		public void setBallStolen() {
			this.m_bBallStolen = true;
		}

		public void setMolested() {
			this.m_fDunkSuccessProbability = 0.7f;
		}

		public bool jumpedWithoutBall() {
			return this.m_bJumpedWithoutBall;
		}

		public bool isBallStolen() {
			return this.m_bBallStolen;
		}

		protected override bool isUninterruptable() {
			return true;
		}

		public void setCanBeBlocked(bool _bValue) {
			this.m_bCanBeBlocked = _bValue;
		}

		public bool canBeBlocked() {
			return this.m_bCanBeBlocked;
		}

		/// <summary>
		/// Returns the nearest point of this dunk's start zone, a ring sector around the rival
		/// team's hoop bounded by the distance band and the position angle range measured from the
		/// rival attack direction. A player already inside is returned unchanged.
		/// </summary>
		public Vector2 getClosestPoint(Vector2 _v2PlayerPosition, bool _bRunning) {
			Vector2 v2PointToMove = _v2PlayerPosition;

			Vector2 v2HoopPosition = this.m_oPlayer.m_oMyTeam.getRivalTeam().getHoopTransform().posXZ();
			Vector2 v2HoopToPlayer = _v2PlayerPosition - v2HoopPosition;

			float fDistanceFromHoopToPlayer = v2HoopToPlayer.magnitude;
			Vector2 v2MinMaxDistance = _bRunning ? this.m_v2MinMaxDistanceRun : this.m_v2MinMaxDistanceJog;
			bool bDistanceOk = fDistanceFromHoopToPlayer >= v2MinMaxDistance.x && fDistanceFromHoopToPlayer <= v2MinMaxDistance.y;

			float fAngleBetweenAttackAndPlayer = Vector2.SignedAngle(this.m_oPlayer.m_oMyTeam.getRivalTeam().getAttackDirection(), v2HoopToPlayer);
			// Angles below the range minimum wrap by +360 so ranges reaching past 180 degrees can
			// be tested. Example: range (90, 270) turns a signed angle of -150 into 210, which
			// passes.
			fAngleBetweenAttackAndPlayer = fAngleBetweenAttackAndPlayer < this.m_v2MinMaxAnglePosition.x ? 360 + fAngleBetweenAttackAndPlayer : fAngleBetweenAttackAndPlayer;
			bool bAngleOk = fAngleBetweenAttackAndPlayer >= this.m_v2MinMaxAnglePosition.x && fAngleBetweenAttackAndPlayer <= this.m_v2MinMaxAnglePosition.y;

			// If only the distance is wrong, the angle is good, so we do circle projection
			if (bAngleOk && !bDistanceOk) {
				// Keeps the player's direction from the hoop and clamps only the radius into the
				// band.
				v2PointToMove = Math2D.getPointInCircle(v2HoopPosition, Mathf.Clamp(fDistanceFromHoopToPlayer, v2MinMaxDistance.x, v2MinMaxDistance.y), Mathf.Atan2(v2HoopToPlayer.y, v2HoopToPlayer.x));
			}
			else if(!bAngleOk) {
				// Project to the closest of both angle limits
				Vector2 v2Pt1 = Math2D.getPointInUnitCircle(this.m_v2MinMaxAnglePosition.x * Mathf.Deg2Rad);
				Vector2 v2RaySource1 = v2HoopPosition + v2MinMaxDistance.x * v2Pt1;
				Vector2 v2RayDest1 = v2HoopPosition + v2MinMaxDistance.y * v2Pt1;

				Vector2 v2PlayerToLine1 = Math2D.getClosestPointInSegment(_v2PlayerPosition, v2RaySource1, v2RayDest1);
				
				Vector2 v2Pt3 = Math2D.getPointInUnitCircle(this.m_v2MinMaxAnglePosition.y * Mathf.Deg2Rad);
				Vector2 v2RaySource2 = v2HoopPosition + v2MinMaxDistance.x * v2Pt3;
				Vector2 v2RayDest2 = v2HoopPosition + v2MinMaxDistance.y * v2Pt3;

				Vector2 v2PlayerToLine2 = Math2D.getClosestPointInSegment(_v2PlayerPosition, v2RaySource2, v2RayDest2);

				v2PointToMove = Utils.sqrDistance(_v2PlayerPosition, v2PlayerToLine1) > Utils.sqrDistance(_v2PlayerPosition, v2PlayerToLine2) ? v2PlayerToLine2 : v2PlayerToLine1;
			}

			return v2PointToMove;
		}

		public Vector2 getAreaCenter() {
			// Middle of the zone: mean of the angle limits and mean of the band for the current
			// sprint state, mirrored to PI minus the angle when the rival attack direction has
			// negative x. Example: range (-90, 90) and band (1, 3) give angle 0 and radius 2.
			float fAngle = Mathf.Deg2Rad * (this.m_v2MinMaxAnglePosition.x + this.m_v2MinMaxAnglePosition.y) / 2;

			fAngle = this.m_oPlayer.m_oMyTeam.getRivalTeam().getAttackDirection().x < 0 ? Mathf.PI - fAngle : fAngle;

			Vector2 v2MinAxDistance = this.m_oPlayer.isSprinting() ? this.m_v2MinMaxDistanceRun : this.m_v2MinMaxDistanceJog;
			float fMeanDistance = (v2MinAxDistance.x + v2MinAxDistance.y) / 2;

			return Math2D.getPointInCircle(this.m_oPlayer.m_oMyTeam.getRivalTeam().getHoopTransform().posXZ(), fMeanDistance, fAngle);
		}
	}
}
