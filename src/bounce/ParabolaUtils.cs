/*
 * Closed-form ballistics with linear drag, used to sample trajectories and to solve for launch
 * velocities. updateTime gives the position at a time from an initial velocity. getInitialVelocity
 * inverts that for a given flight time, and getInitialVelocityAtSpeed searches flight times with
 * it until the launch speed matches a request. getTrajectory samples a path and plotTrajectory
 * draws one.
 */
using UnityEngine;

namespace bounce 
{
public static class ParabolaUtils
{

    /// <summary>
    /// Fills the caller's array in place: index 0 is the origin and index i is the position at
    /// i*_fPeriod seconds, so the array needs at least one slot.
    /// </summary>
    public static void getTrajectory(ref Vector3[] _aoPoints, float _fPeriod, Vector3 _vOrigin, Vector3 _vInitialVelocity, float _fGravity, Vector3 _vEffectForce, float _fMass, float _fFriction, float _fFrictionMass)
    {
        _aoPoints[ 0 ] = _vOrigin;
        float fTime = 0;
        for( int i = 0; i < _aoPoints.Length - 1; i++ )
        {
            fTime += _fPeriod;
            _aoPoints[ i + 1 ] = updateTime(_vOrigin, _vInitialVelocity, fTime, _fGravity, _vEffectForce, _fFrictionMass);
        }
    }

    public static void plotTrajectory(Vector3[] _avPoints, Color _oColor, float _fTime)
    {
        for( int i = 1; i < _avPoints.Length; i++ )
        {
            UnityEngine.Debug.DrawLine(_avPoints[i - 1], _avPoints[i], _oColor, _fTime);
        }
    }

    /// <summary>
    /// Solves updateTime for the initial velocity that puts the ball at _vTarget after fTime
    /// seconds; _fFrictionMass divides here, so it must be nonzero.
    /// </summary>
    public static Vector3 getInitialVelocity(Vector3 _vOrigin, Vector3 _vTarget, float fTime, float _fGravity, Vector3 _vEffectForce, float _fFrictionMass)
    {
        Vector3 _vC = Vector3.zero;
        _vC.y += _fGravity;
        _vC += _vEffectForce * _fFrictionMass;

        var fB = Mathf.Exp(-_fFrictionMass * fTime) - 1;

        var vXZTop = _vC * (fB / _fFrictionMass + fTime) / _fFrictionMass;
        var _vXZBottom = fB / _fFrictionMass;

        return ((vXZTop + _vOrigin - _vTarget)/_vXZBottom);
    }

    /// <summary>
    /// Starts from one fixed step of flight time and picks a new time while the speed is 0.3 or
    /// more away from _fSpeed; after _iMaxTries it returns the last candidate.
    /// </summary>
    public static Vector3 getInitialVelocityAtSpeed(Vector3 _vOrigin, Vector3 _vTarget, float _fSpeed,
        float _fGravity, 
        Vector3 _vEffectForce, float _fFrictionMass,
        int _iMaxTries = 20)
    {
        float fFixedDelta = Time.fixedDeltaTime;
        float fLastTime = 0f;
        float fCurrentTime = fFixedDelta;

        Vector3 v3InitialVelocity = Vector3.zero;
        float fCurrentSpeed = float.PositiveInfinity;

        for (int i = 0; i < _iMaxTries; ++i)
        {
            v3InitialVelocity = getInitialVelocity(_vOrigin, _vTarget, fCurrentTime, _fGravity, _vEffectForce, _fFrictionMass);
            float fNewSpeed = v3InitialVelocity.magnitude;

            if(Mathf.Abs(fNewSpeed - _fSpeed) < 0.3f)
            {
                return v3InitialVelocity;
            }

            // The second try simply adds one fixed step. Later tries get the next time from
            // UnityUtils.applyPercentageProgress on the last two speed and time pairs. If the
            // speed grew, or fell below the request, the search stops and uses the velocity for
            // the previous time.
            if (i > 0)
            {
                if (fCurrentSpeed < fNewSpeed //Speed taking too much
                    || (fCurrentSpeed > fNewSpeed && fNewSpeed < _fSpeed) ) //Speed taking too much
                {
                    v3InitialVelocity = getInitialVelocity(_vOrigin, _vTarget, fLastTime, _fGravity, _vEffectForce, _fFrictionMass);
                    break;
                }
                //What time is the needed one
                var fAuxPercentage = UnityUtils.applyPercentageProgress(fCurrentSpeed, fNewSpeed, _fSpeed, fLastTime, fCurrentTime, false);
                fLastTime = fCurrentTime;
                fCurrentTime = fAuxPercentage;
            }
            else
            {
                fLastTime = fCurrentTime;
                fCurrentTime+=fFixedDelta;
            }
            fCurrentSpeed = fNewSpeed;
        }
        return v3InitialVelocity;
    }

    /// <summary>
    /// Position under constant acceleration c (gravity on y plus _vEffectForce times k) with drag k
    /// = _fFrictionMass: p = o + c t/k - (v0 - c/k)(e^(-k t) - 1)/k. At t = 0 the exponential term
    /// vanishes, so p = o.
    /// </summary>
    public static Vector3 updateTime(Vector3 _vOrigin, Vector3 _vInitialVelocity, float _fTime, float _fGravity, Vector3 _vEffectForce, float _fFrictionMass)
    {
        Vector3 _vC = Vector3.zero;
        _vC.y += _fGravity;
        _vC += _vEffectForce * _fFrictionMass;

        var fe = Mathf.Exp(-_fFrictionMass * _fTime) - 1;

        return _vOrigin + _vC * _fTime / _fFrictionMass - (_vInitialVelocity - _vC / _fFrictionMass) * fe / _fFrictionMass;
    }
}

} // namespace bounce
