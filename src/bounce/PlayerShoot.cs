/*
 * Runs a player's jump shot from take-off to landing. activate fixes the jump's start and end
 * points, picks a shot animation, puts the ball in the Shot state and starts a charging bar chosen
 * from the shot distance. Each frame, update moves the player along a predicted arc and grows the
 * charge, by held input for humans or toward a preset target for AI. It can also turn the shot
 * into a pass inside a time window, and after touchdown it waits on a land timer before handing
 * back to movement. shoot turns the final charge into a probability and behaviour for ExecuteShot,
 * and the public prediction helpers let AI estimate charge and flight times beforehand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
	public class PlayerShoot : PlayerBehavior, IPlayerAutomated
	{

		[SerializeField] private List<ShotAnim> m_aoAnims = new List<ShotAnim>();
		/// <summary>
		/// x is the shortest rise and the earliest a human release can shoot, and three times x is
		/// the length of the fixed lateral move; y caps the rise even while charging continues.
		/// </summary>
		[SerializeField] private Vector2 m_vMinMaxTimeJump = new Vector2(0.15f, 0.3f);
		/// <summary>
		/// Open interval, compared against the state timer, in which updatePass may turn the shot
		/// into a pass.
		/// </summary>
		[SerializeField] private Vector2 m_vMinMaxPassTime;
		/// <summary>
		/// y is the constant rising speed; x is the falling speed that gravity accelerates down to
		/// and then holds.
		/// </summary>
		[SerializeField] private Vector2 m_vMinMaxVerticalSpeed = new Vector2(-5f, 3f);
		[SerializeField] private float m_fGravity = -21f;
		[SerializeField] private float m_fLandTime = 0.5f;
		[SerializeField] private float m_fChargeTime = 0.7f;
		[SerializeField] private PlayerAnimatorPlay m_oPlayAnim = default;
		[SerializeField] private GameObject m_oLandEvents = default;
		[SerializeField] private AnimationCurve m_oCurveLateral = default;
		[SerializeField] private float m_fMeanShotAscensionTime = default;
		[SerializeField] private float m_fHeightAtMeanShotAscensionTime = default;
		[SerializeField] private float m_fMaximumJumpDuration = default;

		[SerializeField] private OrientToTarget m_oOrientToTarget = default;

		private Timer m_oLandTimer;
		private bool m_bBackOnGround;

		private Vector2 m_v2InitialPosition;
		private Vector2 m_v2FinalPosition;

		/// <summary>
		/// When set, replaces the charging bar's shot behaviour for the next shot only and is
		/// cleared there.
		/// </summary>
		public IShootBehaviour m_oForcedShoot = null;

        private bool m_bAllowShootPass = true;
        private bool m_bAllowRelease = true;

		[SerializeField] private ExecuteShot m_oShot = default;
		[SerializeField] private PlayerAnimatorPlay m_oPass = default;
		private float m_fChargeSpeed;
		/// <summary>
		/// Normalised charge kept in [0,1] by setCharge; the AI target m_fAICharge uses the same
		/// scale.
		/// </summary>
		private float m_fCharge;
		private float m_fAICharge;
		/// <summary>
		/// Null while rising; once the rise ends it holds the rise duration, which fixes the peak
		/// height used by getHeightInTime.
		/// </summary>
		private float? m_fJumpingEndTime;
		private HitsManager.ChargingBar m_oChargingBar;
		private ShotAnim m_oCurrentAnim = null;
		private bool m_bFlipCourtPosition = false;
		private bool m_bMoveWithSpeed;
		private Vector2 m_vVelocity;
		public ExecuteShot ExecuteShot
		{
			get
			{
				return m_oShot;
			}
		}
		public bool IsCharging
		{
			get; private set;
		}

		/// <summary>
		/// True until update latches m_fJumpingEndTime.
		/// </summary>
		private bool IsJumping
		{
			get
			{
				return m_fJumpingEndTime == null;
			}
		}

		public bool IsLanded
		{
			get
			{
				// Touching the ground is not enough: the land timer started at touchdown must also
				// have run out.
				return m_bBackOnGround && m_oLandTimer.isFinished();
			}
		}

		public bool AllowRelease
		{
			get
			{
				return m_bAllowRelease;
			}

			set
			{
				m_bAllowRelease = value;
			}
		}

		public bool AllowShootPass
		{
			get
			{
				return m_bAllowShootPass;
			}

			set
			{
				m_bAllowShootPass = value;
			}
		}

		public bool FlipCourtPosition
		{
			get
			{
				return m_bFlipCourtPosition;
			}

			set
			{
				m_bFlipCourtPosition = value;
			}
		}

		public enum eShootSide
		{
			Front,
			Left,
			Right,
			Back
		}

		[Serializable]
		public class ShotAnim
		{
			public string m_sAnim = default;
			public string m_sAnimShoot = default;
			/// <summary>
			/// Angle between player forward direction and vector to hoop.
			/// </summary>
			public float m_fAngleToHoop = default;
			public bool m_bFilterAngle = default;
			public Vector2 m_vAngle = default;
			public bool m_bFilterClose = default;
			public eShootSide m_eShootSide = default;
			public Vector3 m_v3BallOffsetAtMeanShotAscensionTime = default;
			public float m_fTimeToShoot = default;
		}

		protected override void initialize()
		{
			base.initialize();
			// With the default 0.7 s charge time the charge grows by about 1.43 per second, so a
			// full bar takes 0.7 s of holding.
			m_fChargeSpeed = 1f / m_fChargeTime;
		}

		public override void activate()
		{
			base.activate();
			// The order matters: the final position depends on the speed mode and velocity, and
			// setShotAnim reads the stored positions.
			m_v2InitialPosition = m_oPlayer.m_vPosXZ;
			m_bMoveWithSpeed = getMoveWithSpeed(m_v2InitialPosition);
			m_vVelocity = m_bMoveWithSpeed ? getJumpHorizontalVelocity() : Vector2.zero;
			m_v2FinalPosition = getFinalPosition(m_v2InitialPosition, m_bMoveWithSpeed);
			setShotAnim(getShotAnim(m_v2InitialPosition, m_v2FinalPosition));
			m_oBall.BallState = eBallState.Shot;
			// Snaps the ball to the origin of its parent transform.
			m_oBall.transform.localPosition = Vector3.zero;
			m_oPlayer.stop(false);
			// Clearing the jump end and the ground flag restarts the rise and the airborne phase
			// for this shot.
			m_fJumpingEndTime = null;
			m_bBackOnGround = false;
			IsCharging = true;
			setCharge(0f);
			// With the court flipped, the position is mirrored in x before the bar is chosen.
			m_oChargingBar = getChargingBar(m_bFlipCourtPosition ? Vector2.Scale(m_v2InitialPosition, new Vector2(-1f, 1f)) : m_v2InitialPosition);
			m_oPlayer.m_oChargeBarUI.startCharging(m_oChargingBar);
			SceneSingleton<AIManager>.Instance.m_oShotJustDone.set(0.05f);
			m_oOrientToTarget.BodyOrientationEnabled = false;
			m_oOrientToTarget.HeadTarget = OrientToTarget.eTarget.TARGET_HOOP;
			m_oPlayer.onStartShoot();
			m_bPassPressed = false;
		}

		public override void update()
		{
			base.update();
			if (m_bBackOnGround)
			{
				updateLanding();
				return;
			}
			// An increment of zero samples the arc at the state timer itself, so the trajectory is
			// driven by that timer.
			Vector3 v3Position = getPositionInTime(0f);
			// The horizontal move goes through updatePosition as a delta from the current
			// position, and the height is then written straight into the transform.
			m_oPlayer.updatePosition(UnityUtils.toVector2xz(v3Position) - GameUtils.posXZ(m_oPlayer), false, false);
			m_oPlayer.transform.position = GameUtils.posXZ(m_oPlayer).toVector3xz() + Vector3.up * v3Position.y;
			bool bBackOnGround = v3Position.y <= 0f;
			// Fires once: on the next frame m_bBackOnGround is true and update returns early into
			// updateLanding.
			if (bBackOnGround != m_bBackOnGround)
			{
				FENVERIXUtils.playEvents(m_oLandEvents, notCancel: true);
				m_oLandTimer.start(m_fLandTime, 0f);
				m_bBackOnGround = bBackOnGround;
			}
			if (!m_oPlayer.isReceiving())
			{
				if (m_oPlayer.hasTheBall())
				{
					updateCharging();
				}

				// Ownership is tested again because updateCharging may already have shot this
				// frame.
				if (m_oPlayer.hasTheBall())
				{
					updatePass();
				}
			}

			// Latches the rise duration the first frame the arc stops going up, capped at the
			// maximum jump time.
			if (IsJumping && !isGoingUp(m_oState.m_fTimer))
			{
				m_fJumpingEndTime = Mathf.Min(m_vMinMaxTimeJump.y, m_oState.m_fTimer);
			}
		}
		private void updateLanding()
		{
			if (m_oLandTimer.isFinished())
			{
				// Landing is held back only while a receive behaviour is still running on this
				// player.
				if (!m_oPlayer.isReceiving() || !m_oPlayer.PlayerReceiving.isEnabledAndRunning())
				{
					behaviorFinished();
					m_oPlayer.toMove();
				}
			}
		}

		public override void deactivate()
		{
			base.deactivate();
			m_oCurrentAnim = null;
			// A shot or pass clears IsCharging, so this only cancels a charge that was left
			// unfinished.
			if (IsCharging)
			{
				m_oPlayer.cancelCharge();
			}
		}
		private bool getMoveWithSpeed(Vector2 _v2Position) => GameUtils.isValidShotPosition(_v2Position, closerToLeftHoop());

		private bool getIsUnderHoop(Vector2 _v2Position) => GameUtils.isUnderHoop(_v2Position, shootLeftHoop());

		private Vector2 getTaregetHoopPosition() => UnityUtils.toVector2xz(SceneSingleton<CourtManager>.Instance.getBoardPositionAtYZero(shootLeftHoop()));
		
		/// <summary>
		/// The jump carries 30% of the run-up velocity.
		/// </summary>
		private Vector2 getJumpHorizontalVelocity() => m_oPlayer.m_vVelocity * 0.3f;

		private Vector2 getFinalPosition(Vector2 _v2InitialPosition, bool _bMoveWithSpeed)
		{
			// A valid shot position keeps drifting with the carried velocity for the maximum jump
			// duration; otherwise the end point comes from GameUtils.getValidShootPosition.
			return !_bMoveWithSpeed ? GameUtils.getValidShootPosition(m_oPlayer) : _v2InitialPosition + getJumpHorizontalVelocity() * m_fMaximumJumpDuration;
		}

		/// <summary>
		/// Predicts where the ball will be after charging plus the animation's time to shoot, then
		/// asks the ball how long it needs from there to the hoop.
		/// </summary>
		public float getShootToHoopFlyTime(Vector2 _v2PlayerPosition, float _fShotChargeTime, ShotAnim _oShotAnim)
			=> m_oBall.getTimeToReachSuccessShot(getBallPositionWithShotCharge(_v2PlayerPosition, _fShotChargeTime, _oShotAnim), getTaregetHoopPosition());

		/// <summary>
		/// Converts the sampled normalised charge into seconds, for example 0.5 × 0.7 = 0.35 s.
		/// </summary>
		public float getAIChargeTime(Vector2 _v2PlayerPosition, AIDifficulty _oAIDifficulty, HitsManager.ChargingBarPercentages _oChargingBarPercentages)
			=> getAICharge(_v2PlayerPosition, _oAIDifficulty, _oChargingBarPercentages: _oChargingBarPercentages) * m_fChargeTime;

		private float getAICharge(Vector2 _v2PlayerPosition, AIDifficulty _oAIDifficulty,
			HitsManager.ChargingBar _oChargingBar = null, HitsManager.ChargingBarPercentages _oChargingBarPercentages = null)
		{
			(int fromBarIndex, int toBarIndex, float fromBarToBorderWeight) = getChargingBarSettings(_v2PlayerPosition);
			// Reuses the bar already shown to the player when one is passed in, so the AI samples
			// the same bar.
			HitsManager.ChargingBar oChargingBar = _oChargingBar ?? SceneSingleton<HitsManager>.Instance.getChargingBar(fromBarIndex, toBarIndex, fromBarToBorderWeight);
			List<AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability> aoProbabilities = HitsManager.getChunkProbabilites(_oAIDifficulty, fromBarIndex, toBarIndex, fromBarToBorderWeight);
			float fShotCharge = HitsManager.getRandomChargeLevel(oChargingBar, aoProbabilities, _oChargingBarPercentages);
			return fShotCharge;
		}

		private float getShotDistance(Vector2 _v2PlayerPosition)
			=> Utils.distance(_v2PlayerPosition, m_oPlayer.m_oMyTeam.getRivalTeam().getHoopTransform().posXZ());
		
		private (int, int, float) getChargingBarSettings(Vector2 _v2PlayerPosition)
		{
			// The side passed in is the hoop this team shoots at, the same one shootLeftHoop
			// chooses.
			bool bIsBehindBoard = GameUtils.isBehindBoard(_v2PlayerPosition, !m_oPlayer.m_oMyTeam.m_bLeftOrRightSide);
			float fDistanceToTarget = getShotDistance(_v2PlayerPosition);
			return getChargingBarSettings(bIsBehindBoard, fDistanceToTarget);
		}
		private static (int, int, float) getChargingBarSettings(bool _bIsBehindBoard, float _fDistanceToTarget)
		{
			int iMaxIndex = SceneSingleton<HitsManager>.Instance.m_aoChargingBars.Count - 1;
			// Behind the board always uses the last bar alone with zero blend; otherwise the
			// HitsManager derives the bar pair and weight from the distance.
			return _bIsBehindBoard ? (iMaxIndex, iMaxIndex, 0f) : SceneSingleton<HitsManager>.Instance.getChargingBarIndices(_fDistanceToTarget);
		}
		private HitsManager.ChargingBar getChargingBar(Vector2 _v2PlayerPosition)
		{
			(int fromBarIndex, int toBarIndex, float fromBarToBorderWeight) = getChargingBarSettings(_v2PlayerPosition);
			HitsManager.ChargingBar oChargingBar = SceneSingleton<HitsManager>.Instance.getChargingBar(fromBarIndex, toBarIndex, fromBarToBorderWeight);
			return oChargingBar;
		}

		public ShotAnim getShotAnim(Vector2 _v2InitialPosition, float _fWantedMaxShotTime)
		{
			bool bMoveWithSpeed = getMoveWithSpeed(_v2InitialPosition);
			Vector2 v2FinalPosition = getFinalPosition(_v2InitialPosition, bMoveWithSpeed);
			return getShotAnim(_v2InitialPosition, v2FinalPosition, _fWantedMaxShotTime);
		}
		public void setShotAnim(ShotAnim _oShotAnimation)
        {
			// m_v2FinalPosition is the stored field, so outside callers get the positions from the
			// last activate.
			m_oCurrentAnim = _oShotAnimation;
			m_oPlayAnim.setStateName(_oShotAnimation.m_sAnim);
			Vector2 v2Target = getTaregetHoopPosition();
			Vector3 v3WantedForward;
			// Animations marked close face the hoop from the landing point, rotated by their own
			// angle; the others face it from the take-off point.
			if (_oShotAnimation.m_bFilterClose)
			{
				v3WantedForward = (v2Target - m_v2FinalPosition).toVector3xz();
				v3WantedForward = v3WantedForward.rotateClockwiseXZ(m_oCurrentAnim.m_fAngleToHoop);
			}
			else
			{
				v3WantedForward = (v2Target - m_v2InitialPosition).toVector3xz();
			}
			m_oPlayer.setWantedForward(v3WantedForward);
		}
		private ShotAnim getShotAnim(Vector2 _v2InitialPosition, Vector2 _v2FinalPosition, float _fWantedMaxShotTime = Mathf.Infinity)
		{
			bool bIsUnderHoop = getIsUnderHoop(_v2InitialPosition);
			Vector2 v2Target = getTaregetHoopPosition();
			Vector2 v2InitialPositionToTargetHoop = v2Target - _v2InitialPosition;
			Vector2 v2Forward = m_oPlayer.getForward().toVector2xz();
			// An unsigned angle feeds the ranged filter away from the hoop, and a signed one at
			// the landing point feeds the side filter under the hoop.
			float fForwardToHoopAtStartAngle = Vector2.Angle(v2Forward, v2InitialPositionToTargetHoop);
			Vector2 v2FinalPositionToTargetHoop = v2Target - _v2FinalPosition;
			float fForwardToHoopAtEndAngle = Vector2.SignedAngle(v2Forward, v2FinalPositionToTargetHoop);
			return getShotAnim(bIsUnderHoop, fForwardToHoopAtStartAngle, fForwardToHoopAtEndAngle, _fWantedMaxShotTime);
		}
		private ShotAnim getShotAnim(bool _bIsUnderHoop, float _fForwardToHoopAtStartAngle, float _fForwardToHoopAtEndAngle, float _fWantedMaxShotTime)
		{
			return _bIsUnderHoop ? getShotAnimUnderHoop(_fForwardToHoopAtEndAngle, _fWantedMaxShotTime) : getShotAnimNotUnderHoop(_fForwardToHoopAtStartAngle, _fWantedMaxShotTime);
		}
		private ShotAnim getShotAnimNotUnderHoop(float _fForwardToHoopAtEndAngle, float _fWantedMaxShotTime)
		{
			List<ShotAnim> aoMatchingAnimations = new List<ShotAnim>();
			ShotAnim oMatchingNotUnderHoopAnyTimeAnimation = null;
			// Keeps the last angle match whatever its time, and randomly picks among matches
			// faster than the wanted time; returns null if nothing matches.
			foreach (ShotAnim sShotAnim in m_aoAnims)
			{
				if (!sShotAnim.m_bFilterClose && Utils.isBetween(_fForwardToHoopAtEndAngle, sShotAnim.m_vAngle.x, sShotAnim.m_vAngle.y))
				{
					oMatchingNotUnderHoopAnyTimeAnimation = sShotAnim;

					if(sShotAnim.m_fTimeToShoot < _fWantedMaxShotTime)
					{
						aoMatchingAnimations.Add(sShotAnim);
					}
				}
			}
			return (aoMatchingAnimations.Count > 0) ? RandomUtils.getRandomElement(aoMatchingAnimations) : oMatchingNotUnderHoopAnyTimeAnimation;
		}
		private ShotAnim getShotAnimUnderHoop(float _fForwardToHoopAtStartAngle, float _fWantedMaxShotTime)
		{
			List<ShotAnim> aoMatchingAnimations = new List<ShotAnim>();
			ShotAnim oMatchingUnderHoopAnyTimeAnimation = null;

			foreach (ShotAnim sShotAnim in m_aoAnims)
			{
				// Back needs a signed angle beyond ±135°, Left any positive angle and Right zero
				// or negative; Front is never chosen here. Overlaps are allowed, so 150° matches
				// both Back and Left.
				if (sShotAnim.m_bFilterClose &&
					((sShotAnim.m_eShootSide == eShootSide.Back &&
					Mathf.Abs(_fForwardToHoopAtStartAngle) > 135f) ||
					(sShotAnim.m_eShootSide == eShootSide.Left && _fForwardToHoopAtStartAngle > 0f) ||
					(sShotAnim.m_eShootSide == eShootSide.Right && _fForwardToHoopAtStartAngle <= 0f)))
				{
					oMatchingUnderHoopAnyTimeAnimation = sShotAnim;

					if (sShotAnim.m_fTimeToShoot < _fWantedMaxShotTime)
                    {
						aoMatchingAnimations.Add(sShotAnim);
					}
				}
			}
			return (aoMatchingAnimations.Count > 0) ? RandomUtils.getRandomElement(aoMatchingAnimations) : oMatchingUnderHoopAnyTimeAnimation;
		}

		private void updateCharging()
		{
			if (IsCharging)
			{
				if (m_oPlayer.isHuman())
				{
					updateHuman();
				}
				else
				{
					updateAI();
				}
			}
		}

		private bool m_bPassPressed = false;
		private void updatePass()
		{
			// Latches a pass press made at any time during the jump so it still counts once the
			// window opens.
			m_bPassPressed = m_bPassPressed || m_oPlayer.passPressed();
			float fTime = m_oState.m_fTimer;
			if (fTime > m_vMinMaxPassTime.x && fTime < m_vMinMaxPassTime.y)
			{
                if (m_oPlayer.isHuman())
                {
					if (m_bPassPressed && m_bAllowShootPass)
                    { //Sólo los humanos pasan pulsando
						StateMachineSingleton<AchievementsManager>.Instance.fakeShoot();
						pass();
					}
				}
				else
                {
                    if (canAIPass())
                    {
						pass();
                    }
                }
			}
		}

		private void updateHuman()
		{
			// After a release, a shot before the minimum jump time is refused and the charge
			// freezes. Because this runs every frame, the shot fires as soon as the timer reaches
			// the minimum.
			if(!m_oPlayer.shotPressed() && m_bAllowRelease)
            {
                if (m_oState.m_fTimer >= m_vMinMaxTimeJump.x)
				{
					shoot();
				}

				return;
			}

			addCharge(Time.deltaTime);

			// A full bar or touching the ground forces the shot.
			if (m_fCharge >= 1f || m_bBackOnGround)
			{
				shoot();
			}
		}

		private void updateAI()
		{
			addCharge(Time.deltaTime);

			if (m_fCharge >= m_fAICharge || m_bBackOnGround)
			{
				// Snaps to the target even when landing cuts the charge short, so the AI always
				// shoots its chosen value.
				m_fCharge = m_fAICharge;
				shoot();
			}
		}

		private void addCharge(float _fDT)
		{
			setCharge(m_fCharge + m_fChargeSpeed * _fDT);
		}

		private void setCharge(float _fCharge)
		{
			m_fCharge = Mathf.Clamp01(_fCharge);
			m_oPlayer.m_oChargeBarUI.setValue(m_fCharge);
		}

		public void setAIChargeTarget(float _fCharge)
		{
			m_fAICharge = _fCharge;
		}

		public void setAIChargeTarget(AIDifficulty _oAIDifficulty)
		{
			m_fAICharge = getAICharge(m_oPlayer.m_vPosXZ, _oAIDifficulty, _oChargingBar: m_oChargingBar);
		}

		public void setAIChargeTargetTime(float _fChargeTime)
        {
			// Seconds to normalised charge: 0.35 s over 0.7 s gives 0.5.
			m_fAICharge = _fChargeTime / m_fChargeTime;
		}

		private bool shootLeftHoop()
		{
			return !m_oPlayer.m_oMyTeam.m_bLeftOrRightSide;
		}

		private bool closerToLeftHoop()
		{
			return m_oPlayer.m_vPosXZ.x < 0f;
		}

		public void pass()
		{
			PlayerEntity oPassTarget = GameUtils.getPassTarget(m_oPlayer);
			if (oPassTarget != null)
			{
				// Once the shot has been taken, its queued events are cancelled so the pass
				// replaces it.
				if (!IsCharging)
				{
					FENVERIXUtils.cancelEvents(m_oShot.gameObject);
				}

				m_oPass.play();
				IsCharging = false;
				m_oPlayer.cancelCharge();
				GameUtils.pass(m_oPlayer, oPassTarget);
				m_oOrientToTarget.BodyOrientationEnabled = true;
				m_oOrientToTarget.BodyTarget = OrientToTarget.eTarget.PASS_TARGET;
				m_oOrientToTarget.HeadTarget = OrientToTarget.eTarget.PASS_TARGET;
				TeamAI.onShootPass(m_oPlayer.m_oMyTeam);
				m_bPassPressed = false;
			}
		}

		private void shoot()
		{
			// Does nothing if the ball has already left this player, for example after a pass.
			if(m_oBall.PlayerOwner != m_oPlayer)
            {
				return;
            }
			GameUtils.ms_oBall.showTrail((int)m_oPlayer.m_oAvatar.GetFloat("sprintFX"));

			UnityUtils.DrawPoint(m_oBall.transform.position, 1.3f, Color.white, 5f);
			// The bar gives the chunk probability and behaviour for the current charge, and a
			// second lookup refines it into the probability and raw value actually used.
			HitsManager.ShotProbability sShotProbability = m_oChargingBar.getProbabilityAndShootBehaviour(m_fCharge, out IShootBehaviour oBehaviourShoot);
			float fRawShootValue;
			float fShootProbability = m_oChargingBar.getShootProbabilityByUsedChunk(sShotProbability.m_fProbability, m_fCharge, out fRawShootValue);
			oBehaviourShoot.m_fShootValue = fRawShootValue;
			m_oShot.playerShootBehaviourBehaviour = oBehaviourShoot;
			float fNewShootProbability = fShootProbability;
			if (m_oForcedShoot != null)
            {
				m_oShot.playerShootBehaviourBehaviour = m_oForcedShoot;
				m_oForcedShoot = null;
            }
			// The catch-up bonus, based on the team's failed shots, applies to close shots or any
			// nonzero probability; a far shot with zero probability gets none.
			if (getShotDistance(m_v2InitialPosition) < m_oPlayer.m_oStats.m_fMaxDistanceForCatchUp || fNewShootProbability != 0f)
            {
				fNewShootProbability += SceneSingleton<HitsManager>.Instance.getCatchUp(m_oPlayer.m_oMyTeam.getFailedShots());
			}
			fNewShootProbability += SceneSingleton<HitsManager>.Instance.getMolestersFactor(m_oPlayer);

			m_oShot.ShootProbability = fNewShootProbability;
			m_oShot.ShootCharge = m_fCharge;
			m_oShot.m_fTime = m_oCurrentAnim.m_fTimeToShoot;
			SignalBus.FireWithArgs(new PlayerShootEvent());
			m_oPlayer.m_oChargeBarUI.setValue(m_fCharge);
			m_oPlayer.m_oChargeBarUI.setSliderColor(sShotProbability.m_cColor);
			m_oPlayer.cancelCharge();
			FENVERIXUtils.playEvents(m_oShot.gameObject, notCancel: false);
			// Clearing IsCharging also ends the charge-driven extension of the rise in isGoingUp.
			IsCharging = false;
		}
		public float getTimeLeft()
		{
			return m_vMinMaxTimeJump.y;
		}
		public Vector2 getFinalPosition()
		{
			return GameUtils.posXZ(m_oPlayer);
		}

		public Vector3 getPositionInTime(float _fTimeIncrement)
        {
			float fTime = m_oState.m_fTimer + _fTimeIncrement;
			return getHorizontalPositionInTime(fTime, _fTimeIncrement).toVector3xz() + Vector3.up * getHeightInTime(fTime);
		}
		public Vector3 getBallPositionAtMeanShotAscensionTime()
		{
			// The horizontal part uses the mean ascension time, but the height is the configured
			// value rather than the arc.
			Vector3 v3PlayerPosition = getHorizontalPositionInTime(m_fMeanShotAscensionTime, m_fMeanShotAscensionTime - m_oState.m_fTimer).toVector3xz() + Vector3.up * m_fHeightAtMeanShotAscensionTime;
			return getBallPositionAtShotTime(v3PlayerPosition, m_oCurrentAnim ?? m_aoAnims[0]);
		}
		private Vector3 getBallPositionWithShotCharge(Vector2 _v2InitialPosition, float _fShotChargeTime, ShotAnim _oShotAnim)
        {
			// The ball is placed at the moment the animation releases it, after charging ends.
			float fTime = _fShotChargeTime + _oShotAnim.m_fTimeToShoot;
			Vector3 v3PlayerPosition = getHorizontalPositionInTimePrediction(_v2InitialPosition, fTime).toVector3xz() + Vector3.up * getHeightInTime(fTime);
			return getBallPositionAtShotTime(v3PlayerPosition, _oShotAnim);
		}
		private Vector3 getBallPositionAtShotTime(Vector3 _v3PlayerPositionAtShootTime, ShotAnim _oShotAnim)
		{
			// The animation's offset is expressed in a frame at the player facing the rival hoop,
			// then mapped to world space.
			Vector3 v3BallOffsetAtMeanShotAscensionTimeWorldSpace = Matrix4x4.LookAt(_v3PlayerPositionAtShootTime, _v3PlayerPositionAtShootTime + GameUtils.getRivalHoopDirection(m_oPlayer).toVector3xz(), Vector3.up).MultiplyPoint(_oShotAnim.m_v3BallOffsetAtMeanShotAscensionTime);
			return v3BallOffsetAtMeanShotAscensionTimeWorldSpace;
		}
		private float getHeightInTime(float _fTime)
		{
			float fHeight;
			// Linear rise, then gravity from the rise speed down to the fall speed, then a
			// constant fall. With the defaults, a 0.3 s rise reaches 0.9, the fall speed is
			// reached 0.381 s later at 0.519, and the ground comes about 0.104 s after that.
			if(isGoingUp(_fTime))
            {
				fHeight = m_vMinMaxVerticalSpeed.y * _fTime;
			}
			else
            {
				// Before the end is latched, a prediction assumes the rise lasted until the sample
				// time, capped at the maximum.
				float fJumpingDuration = m_fJumpingEndTime ?? Mathf.Min(_fTime, m_vMinMaxTimeJump.y);
				fHeight = m_vMinMaxVerticalSpeed.y * fJumpingDuration;
				float fTimeToReachMinimumSpeed = TimeToReachMinimumSpeed;
				float fTimeFalling = Mathf.Min(_fTime - fJumpingDuration, fTimeToReachMinimumSpeed);
				fHeight += m_vMinMaxVerticalSpeed.y * fTimeFalling + 0.5f * m_fGravity * fTimeFalling * fTimeFalling;
				if (_fTime - fJumpingDuration > fTimeToReachMinimumSpeed)
				{
					fHeight += m_vMinMaxVerticalSpeed.x * (_fTime - fJumpingDuration - fTimeToReachMinimumSpeed);
				}
			}
			return Mathf.Max(0f, fHeight);
		}
		private Vector2 getHorizontalPositionInTime(float _fTime, float _fTimeIncrement)
		{
			if (m_bMoveWithSpeed)
			{
				// In speed mode the position is integrated from the current position, so only the
				// increment matters, not the absolute time.
				float fTime = _fTimeIncrement == 0f ? Time.deltaTime : _fTimeIncrement;
				return GameUtils.posXZ(m_oPlayer) + m_vVelocity * fTime;
			}
			return getHorizontalPositionInTimeFixed(m_v2InitialPosition, m_v2FinalPosition, _fTime);
		}
		private Vector2 getHorizontalPositionInTimePrediction(Vector2 _v2InitialPosition, float _fTime)
        {
			if (!getMoveWithSpeed(_v2InitialPosition))
            {
				return getHorizontalPositionInTimeFixed(_v2InitialPosition, getFinalPosition(_v2InitialPosition, false), _fTime);
			}
			return _v2InitialPosition + getJumpHorizontalVelocity() * _fTime;
		}
		private Vector2 getHorizontalPositionInTimeFixed(Vector2 _v2InitialPosition, Vector2 _v2FinalPosition, float _fTime)
        {
			// With the default 0.15 s minimum the lateral move lasts 0.45 s. Vector2.Lerp clamps,
			// so curve values outside [0,1] stop at the end points.
			float fTotalTime = m_vMinMaxTimeJump.x * 3f;
			float fLateralDistanceNormalziedTime = _fTime / fTotalTime;
			Vector2 v2Result = Vector2.Lerp(_v2InitialPosition, _v2FinalPosition, m_oCurveLateral.Evaluate(fLateralDistanceNormalziedTime));
			return v2Result;
		}
		private float TimeToReachMinimumSpeed
        {
            get
            {
                // Time for gravity to turn the rise speed into the fall speed: (-5 - 3) / -21 ≈
                // 0.381 s with the defaults.
                return (m_vMinMaxVerticalSpeed.x - m_vMinMaxVerticalSpeed.y) / m_fGravity;
            }
        }

		private bool canAIPass()
        {
			TeamEntity oMyTeam = m_oPlayer.m_oMyTeam;
			// The AI passes only when team AI allows it and some rival could block the jump shot.
			return TeamAI.canShootPass(oMyTeam) && oMyTeam.getRivalTeam().canAnyPlayerSucceedJumpBlockShot(m_oPlayer);
        }

		private bool isGoingUp(float _fTime)
        {
			// The rise always lasts at least the minimum time, continues while charging, and never
			// passes the maximum.
			return ((IsCharging || _fTime < m_vMinMaxTimeJump.x) && _fTime <= m_vMinMaxTimeJump.y);
        }

        protected override bool isUninterruptable()
        {
            return true;
        }
    }
}
