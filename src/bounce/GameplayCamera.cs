/*
 * Places and aims the gameplay camera each frame. update takes a followed point from the active
 * IPositionGetter and shifts it in x toward the side of the team that holds or is predicted to get
 * possession. While nobody holds the ball it also leads the point along the ball's velocity, then
 * smooths it in XZ. updateWithTarget reshapes that point with the m_oRealToMarginSmoothed curve
 * and blends position, rotation and field of view from four of six CameraPoints, picking a half by
 * the sign of x. Height is smoothed and lifted when the followed point rises above
 * fScreenDeadZoneY on screen.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace bounce
{
public class GameplayCamera : MonoBehaviour
{
	[SerializeField] public string m_sLocalizationTerm;

	/// <summary>
	/// Six authored poses in two rows, T and B, of three columns, L, C and R; interpolateToCamera
	/// blends along x within each row and along z between the rows.
	/// </summary>
	[SerializeField] CameraPoint TLpoint;
	[SerializeField] CameraPoint TCpoint;
	[SerializeField] CameraPoint TRpoint;
	[SerializeField] CameraPoint BLpoint;
	[SerializeField] CameraPoint BCpoint;
	[SerializeField] CameraPoint BRpoint;

	/// <summary>
	/// The zone transforms give the x and z coordinates at which each matching CameraPoint applies
	/// in full; TRzone, TLzone and BRzone also scale the margin curve.
	/// </summary>
	[SerializeField] Transform TLzone;
	[SerializeField] Transform TCzone;
	[SerializeField] Transform TRzone;
	[SerializeField] Transform BLzone;
	[SerializeField] Transform BCzone;
	[SerializeField] Transform BRzone;

	[Header("target XZ")]
	[Tooltip("smooth time of the final calculated target position after predictions and modifiers")]
	public SmoothedVector2 m_vSmoothedTargetPositionXZ; // Smoothed position in XZ
	[Tooltip("added distance in X depending on the predicted possession")]
	public float m_fPredictedModifierX = 5;
	[Tooltip("smooth time applied to predicted modifier, so the when the possession changes the change is not applied immediately")]
	public SmoothedFloat m_fSmoothedPredictedModifier;

	[Tooltip("smoothed value applied to ball velocity, so in sprints or quick changes it doesn't affect to much")]
	public SmoothedFloat m_fSmoothedBallVelocity;
	[Tooltip("multiplier applied to velocity ball, so the magnitude is not too high")]
	public float m_fVelocityPredictionMultiplier = 0.5f;
	[Header("smoothed margins")]
	public AnimationCurve m_oRealToMarginSmoothed;

	// VIEW PORT Stuff
	[SerializeField] float m_fAddedFov = 3f;
	[SerializeField] float m_fMaxViewportHeight = 1.2f;

	[SerializeField] private GameObject[] m_aoNonGameplayRenderObjects = Array.Empty<GameObject>();

	[Range(0f, 1f)]
	[Tooltip("0 Bottom -- 1 Top")]
	public float fScreenDeadZoneY = 0.7f;
	[Tooltip("Scales the difference between ballViewportPosition.y and ScreenDeadZoneY applied to Y camera final position")]
	public float fHeightMultiplier = 10;
	[Header("target Y")]
	[Tooltip("smooth time of the final calculated target height after predictions and modifiers")]
	public SmoothedFloat m_fSmoothedTargetHeight;
	[SerializeField]
	public Vector3 m_vPlayerArrowOffset;

	Camera m_oCamera;
	BallEntity m_oBall;
	Transform m_oCamera3DTransform;
	[NonSerialized] public Transform m_oCamera3DShakeTransform;
	CompositeDisposable m_oDisposables = new CompositeDisposable();

	/// <summary>
	/// m_oBallPositionGetter follows the ball or its holder; m_oActualPositionGetter is whichever
	/// getter update and viewportPosition read, and SwitchPositionGetter swaps it.
	/// </summary>
	IPositionGetter m_oBallPositionGetter;
	IPositionGetter m_oActualPositionGetter;

	public void Start()
	{
		m_oBall = GameUtils.ms_oBall;
		m_oCamera = SceneSingleton<CameraManager>.Instance.getCamera();
		m_oCamera3DTransform = GameObject.Find("cameraGameplay").transform;
		m_oCamera3DShakeTransform = GameObject.FindGameObjectWithTag("Camera3dshake").transform;

		m_oBallPositionGetter = new PositionGetter();
		m_oActualPositionGetter = m_oBallPositionGetter;
	}

	public void setIgnoreGameplayCameraObjects(bool _b)
	{
		for(int i=0; i<m_aoNonGameplayRenderObjects.Length; ++i)
		{
			if (_b)
				m_aoNonGameplayRenderObjects[i].layer = LayerManager.ms_iLayerIgnoreGameplayCamera;
			else
				m_aoNonGameplayRenderObjects[i].layer = LayerManager.ms_iLayerDefault;
		}
	}

	public void SwitchPositionGetter(CameraBehaviourChangeEvent oGetter)
	{
		// An event with m_bUseDefaultCamera brings back the ball getter; otherwise the event's own
		// getter is followed until the next switch.
		m_oActualPositionGetter = oGetter.m_bUseDefaultCamera ? m_oBallPositionGetter : oGetter.m_oCameraPositionGetter;
	}

	public virtual void teleportCameraToBall()
	{
		// Start resolves the ball and the transforms, so calling it here lets a teleport work
		// before Unity has called Start.
		if(m_oBall == null)
		{
			Start ();
		}

		Vector2 vTargetPos = m_oBall.transform.position.toVector2xz();
		float fPredictedPossession = getPredictedPossessionX();
		vTargetPos.x += fPredictedPossession;

		// Resetting every smoother to the current values makes the camera jump straight to the
		// ball instead of easing in from its old pose.
		m_fSmoothedPredictedModifier.reset(fPredictedPossession);
		m_vSmoothedTargetPositionXZ.reset(vTargetPos);
		m_fSmoothedTargetHeight.reset(m_oBall.transform.position.y);
		m_fSmoothedBallVelocity.reset(0);

		update ();
	}

	float getPredictedPossessionX()
    {
	    if (!Application.isPlaying)
	        return 0f;

		// With no possession and no predicted team, the current smoothed value is kept, so the
		// camera holds its present offset.
		var fPredictedModifierX = m_fSmoothedPredictedModifier.current;
		var oPossession = StateMachineSingleton<GameplayManager>.Instance.TeamPossession;
		// Actual possession takes precedence over the AI prediction; the sign follows the team's
		// m_bLeftOrRightSide flag.
		if (oPossession != null)
		{
			fPredictedModifierX = oPossession.m_bLeftOrRightSide ? m_fPredictedModifierX : -m_fPredictedModifierX;
		}
		else if (SceneSingleton<AIManager>.Instance.m_oPrediction.m_iPossession == ePredictedPossession.Team1)
		{
			fPredictedModifierX = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[0].m_bLeftOrRightSide ? m_fPredictedModifierX : -m_fPredictedModifierX;
		}
		else if (SceneSingleton<AIManager>.Instance.m_oPrediction.m_iPossession == ePredictedPossession.Team2)
		{
			fPredictedModifierX = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[1].m_bLeftOrRightSide ? m_fPredictedModifierX : -m_fPredictedModifierX;
		}

		// Scaled by the 0-to-1 ramp from CameraManager: with m_fPredictedModifierX at 5 and a
		// multiplier of 0.4, a team flagged true gives 2. In edit mode the result is 0.
		return fPredictedModifierX * SceneSingleton<CameraManager>.Instance.m_fPossessionMultiplier;
	}

	public virtual void update()
	{
		Vector3 vPosition = m_oActualPositionGetter.getPosition();

		vPosition.x += m_fSmoothedPredictedModifier.smooth(getPredictedPossessionX());

		// The lead applies only to a loose ball, and the speed is smoothed before it scales the
		// direction; a smoothed speed of 8 with multiplier 0.5 pushes the target 4 units ahead.
		if (m_oBall.PlayerOwner == null)
			vPosition += m_oBall.m_v3Velocity.normalized * (m_fSmoothedBallVelocity.smooth(m_oBall.m_v3Velocity.magnitude) * m_fVelocityPredictionMultiplier);

        // Only the XZ part of vPosition is smoothed and carried into the target.
        Vector3 vTargetWithSmoothXZ = m_vSmoothedTargetPositionXZ.smooth(vPosition.toVector2xz()).toVector3xz();

		updateWithTarget(vTargetWithSmoothXZ);
    }

    void updateWithTarget(Vector3 _vTarget)
	{
		// Each axis is divided by the zone coordinate on its side, passed through
		// m_oRealToMarginSmoothed and scaled back. For example, with TRzone.x at 10 and x at 5,
		// the result is the curve value at 0.5 times 10.
		if (_vTarget.x > 0)
		{
			_vTarget.x = m_oRealToMarginSmoothed.Evaluate(_vTarget.x / TRzone.position.x) * TRzone.position.x;
		} else
		{
			_vTarget.x = m_oRealToMarginSmoothed.Evaluate(_vTarget.x / TLzone.position.x) * TLzone.position.x;
		}
		
		if (_vTarget.z > 0)
        {
	        _vTarget.z = m_oRealToMarginSmoothed.Evaluate(_vTarget.z / TRzone.position.z) * TRzone.position.z;
        }
        else
        {
	        _vTarget.z = m_oRealToMarginSmoothed.Evaluate(_vTarget.z / BRzone.position.z) * BRzone.position.z;
        }

        // Negative x uses the L and C columns and any other x uses the C and R columns, so both
        // halves share the C points.
        if (_vTarget.x < 0)
        {
            interpolateToCamera(_vTarget, TLzone.position, TCzone.position, BLzone.position, BCzone.position, TLpoint, TCpoint, BLpoint, BCpoint);
        }
        else
        {
            interpolateToCamera(_vTarget, TCzone.position, TRzone.position, BCzone.position, BRzone.position, TCpoint, TRpoint, BCpoint, BRpoint);
        }
	}

	void interpolateToCamera(Vector3 _vTarget,
        Vector3 _vTL, Vector3 _vTR, Vector3 _vBL, Vector3 _vBR,
        CameraPoint _oTLPoint, CameraPoint _oTRPoint, CameraPoint _oBLPoint, CameraPoint _oBRPoint
        )
    {
        // Fractions along each row in x and between the rows in z are clamped to 0..1, so a target
        // beyond the zones keeps the edge pose. For example, TL.x -10, TR.x 0 and x -5 give fTop
        // 0.5.
        float fTop = Mathf.Clamp((_vTarget.x - _vTL.x) / (_vTR.x - _vTL.x), 0f, 1f);
        float fBottom = Mathf.Clamp((_vTarget.x - _vBL.x) / (_vBR.x - _vBL.x), 0f, 1f);
        float fLeft = Mathf.Clamp((_vTarget.z - _vBL.z) / (_vTL.z - _vBL.z), 0f, 1f);
        float fRight = Mathf.Clamp((_vTarget.z - _vBR.z) / (_vTR.z - _vBR.z), 0f, 1f);

		Vector3 vTopPosition = UnityUtils.interpolate(_oTLPoint.transform.position, _oTRPoint.transform.position, fTop);
		Vector3 vBottomPosition = UnityUtils.interpolate(_oBLPoint.transform.position, _oBRPoint.transform.position, fBottom);

		// fLeft blends from the B row at 0 to the T row at 1; rotation and field of view below use
		// the same three weights.
		Vector3 vPositionWithoutView = UnityUtils.interpolate(vBottomPosition, vTopPosition, fLeft);
		// The smoothed height is added on top of the blended pose's own y.
		float fYViewport = viewportPosition(_vTarget.y);
		vPositionWithoutView.y += fYViewport;

		m_oCamera3DTransform.transform.position = vPositionWithoutView;

        Quaternion qTopRotation = Quaternion.Lerp(_oTLPoint.transform.rotation, _oTRPoint.transform.rotation, fTop);
        Quaternion qBottomRotation = Quaternion.Lerp(_oBLPoint.transform.rotation, _oBRPoint.transform.rotation, fBottom);

        Quaternion qFinalRotation = Quaternion.Lerp(qBottomRotation, qTopRotation, fLeft);
        m_oCamera3DTransform.transform.rotation = qFinalRotation;

        float fTopFov = UnityUtils.interpolate(_oTLPoint.m_fFOV, _oTRPoint.m_fFOV, fTop);
        float fBottomFov = UnityUtils.interpolate(_oBLPoint.m_fFOV, _oBRPoint.m_fFOV, fBottom);

        float fFinalFov = UnityUtils.interpolate(fBottomFov, fTopFov, fLeft);

        // m_fAddedFov widens every blended field of view by a constant amount, 3 by default.
        m_oCamera.fieldOfView = fFinalFov + m_fAddedFov;
    }

	float viewportPosition(float _fYBallPosition)
	{
		var vPosition = m_oActualPositionGetter.getPosition();
		// Measured before this update moves m_oCamera3DTransform, and capped at
		// m_fMaxViewportHeight so a point far above the screen cannot raise the camera without
		// limit.
		float fViewportY = Mathf.Min(m_oCamera.WorldToViewportPoint(vPosition).y, m_fMaxViewportHeight);
		float fFinalYValue = _fYBallPosition;

		// Above the dead zone the lift grows linearly: viewport y 0.9 with dead zone 0.7 and
		// multiplier 10 adds 2 units, and the 1.2 cap limits the lift to 5.
		if (fViewportY > fScreenDeadZoneY)
		{
			fFinalYValue += (fViewportY - fScreenDeadZoneY) * fHeightMultiplier;
		}

		m_fSmoothedTargetHeight.smooth(fFinalYValue);
		return m_fSmoothedTargetHeight.current;
	}

	public void resetCamera()
	{
		m_oCamera3DTransform.position = Vector3.zero;
		m_oCamera3DTransform.rotation = Quaternion.identity;
	}

	void OnDestroy()
	{
		m_oDisposables.Dispose();
	}
}
} // namespace bounce
