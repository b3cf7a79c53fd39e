/*
 * Owns the scene's 3D camera and drives GameplayCamera each frame. updateCamera ramps a possession
 * multiplier that GameplayCamera reads. It then moves the ball ahead along its velocity by the
 * time passed since the last FixedUpdate, so the ball renders between physics steps, and updates
 * GameplayCamera. onCameraPostRender puts the ball back after that camera renders. resetCamera
 * restores the local position that initialize records.
 */
using System;
using UnityEngine;

namespace bounce
{
public class CameraManager : SceneSingleton<CameraManager>
{
	public GameplayCamera m_oGameplayCamera;
	public float m_fTimeToPossessionModifier=5;

	private bool m_bUpdateCamera = true;
	/// <summary>
	/// getCamera finds this camera once, from the object tagged Camera3d, and then caches it.
	/// </summary>
	private Camera m_oCamera;
	private float m_fPossessionTimer;
	[NonSerialized] public float m_fPossessionMultiplier;

	private float m_fFixedTimePassed;
	private bool m_bFixedBallThisFrame;
	private Vector3 m_vBallPositionBackup;
	private Vector3 m_vInitialPosition;

	public void initialize()
	{
		UnityUtils.setEnabled(this.getCamera(), false);
		UnityUtils.setEnabled(this.getCamera(), true);

		m_fPossessionMultiplier = 0;

		m_oGameplayCamera.setIgnoreGameplayCameraObjects(true);

		// Recorded so that resetCamera can return the camera to its starting local position.
		m_vInitialPosition = getCamera().transform.localPosition;
	}

	public Camera getCamera()
	{
		if(m_oCamera == null)
		{
			m_oCamera = GameObject.FindGameObjectWithTag("Camera3d").GetComponent<Camera>();
		}

		return m_oCamera;
	}

	public Vector2 transformInputVector(Vector2 _vInput)
	{
		// Makes stick input camera-relative by rotating it through the signed angle between 2D up
		// and the camera's forward flattened to XZ.
		float fAngle = Utils.signedAngle(Vector2.up, getCamera().transform.forward.toVector2xz());
		return Utils.rotateClockwise(_vInput, fAngle);
	}

	public void setUpdateCamera(bool _bEnable)
	{
		m_bUpdateCamera = _bEnable;
	}

	public void updateCamera()
	{
		if (!m_bUpdateCamera)
			return;

		// Jump ball and intro hold the multiplier at 0, so the camera gets no possession offset
		// during them.
		if (StateMachineSingleton<GameplayManager>.Instance.isInJumpBall() || StateMachineSingleton<GameplayManager>.Instance.isInIntro())
		{
			m_fPossessionMultiplier = 0;
			m_fPossessionTimer = 0;
		}
		else
		{
			m_fPossessionTimer += Time.deltaTime;
			// Ramps from 0 to 1 over m_fTimeToPossessionModifier seconds; with the default of 5,
			// it reaches 0.5 after 2.5 s of play.
			m_fPossessionMultiplier = Mathf.Clamp01(m_fPossessionTimer / m_fTimeToPossessionModifier);
		}

		m_bFixedBallThisFrame = false;
		// Time since the last FixedUpdate; 0.01 s into a step, a ball moving at 10 units/s is
		// shifted by 0.1 units.
		var fDeltaTime = Time.timeSinceLevelLoad - m_fFixedTimePassed;
        {
            // Backed up so that onCameraPostRender can put the ball back at its physics position
            // after rendering.
            m_vBallPositionBackup =
                GameUtils.ms_oBall.transform.position;
            GameUtils.ms_oBall.transform.position =
                GameUtils.ms_oBall.transform.position + GameUtils.ms_oBall.m_v3Velocity * fDeltaTime;
            Debug.DrawLine(
                GameUtils.ms_oBall.transform.position,
                GameUtils.ms_oBall.transform.position + Vector3.up * 0.1f + Vector3.right * 0.05f, 
                Color.red, 3);
            m_bFixedBallThisFrame = true;
        }

        m_oGameplayCamera.update();
	}

	void FixedUpdate()
	{
		m_fFixedTimePassed = Time.timeSinceLevelLoad;
	}

	public void resetCamera()
	{
		m_oGameplayCamera.resetCamera();

		getCamera().transform.localPosition = m_vInitialPosition;
	}

    void onCameraPostRender(Camera _oCamera)
    {
        if (!Application.isPlaying || _oCamera != getCamera() || !m_bFixedBallThisFrame || GameUtils.ms_oBall.isInHands())
            return;

        GameUtils.ms_oBall.transform.position = m_vBallPositionBackup;
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable stops the static render callback from
        // outliving this component.
        Camera.onPostRender += onCameraPostRender;
    }

    void OnDisable()
    {
        Camera.onPostRender -= onCameraPostRender;
    }

}
} // namespace bounce
