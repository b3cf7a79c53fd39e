/*
 * Mutable record of a ball possession prediction: the predicted team, the time, the ball position,
 * and the reachability and time of two players. The set overloads copy values in, and one of them
 * replaces the possession. The queries compare the possession with a player's team index: index 0
 * matches Team1 and any other index matches Team2.
 */
using UnityEngine;

namespace bounce
{
	public class PredictionResult
    {
		public ePredictedPossession m_iPossession = ePredictedPossession.Uncertain;

		public ePredictedReachability m_iReachability1;
		public ePredictedReachability m_iReachability2;

        public float m_fTime1;
        public float m_fTime2;

        public PlayerEntity m_oPlayer1;
        public PlayerEntity m_oPlayer2;

        public float m_fPredictedTime;

        public Vector3 m_v3BallPosition;

        public void reset()
		{
			// reset leaves the times and the ball position unchanged, so they keep the values from
			// the last set.
			m_iPossession = ePredictedPossession.Uncertain;

			m_oPlayer1 = null;
			m_oPlayer2 = null;

			m_iReachability1 = ePredictedReachability.No;
			m_iReachability2 = ePredictedReachability.No;
		}

		public void set(
			ePredictedPossession _iPossession,
            float _fPredictedTime,
			Vector3 _v3BallPosition,
			PlayerEntity _oPlayer1,
			ePredictedReachability _iReachability1,
			float _fTime1,
			PlayerEntity _oPlayer2,
			ePredictedReachability _iReachability2,
			float _fTime2)
		{
			m_iPossession = _iPossession;

            m_fPredictedTime = _fPredictedTime;
			m_v3BallPosition = _v3BallPosition;

			m_oPlayer1 = _oPlayer1;
			m_oPlayer2 = _oPlayer2;

			m_iReachability1 = _iReachability1;
			m_iReachability2 = _iReachability2;

			m_fTime1 = _fTime1;
			m_fTime2 = _fTime2;
		}

		public void set(PredictionResult _oFrom)
		{
			set(
				_oFrom.m_iPossession,
				_oFrom.m_fPredictedTime,
				_oFrom.m_v3BallPosition,
				_oFrom.m_oPlayer1, _oFrom.m_iReachability1, _oFrom.m_fTime1,
				_oFrom.m_oPlayer2, _oFrom.m_iReachability2, _oFrom.m_fTime2);
		}

		/// <summary>
		/// Copies another result but replaces its possession with _iPossession.
		/// </summary>
		public void set(ePredictedPossession _iPossession, PredictionResult _oFrom)
		{
			set(
				_iPossession,
				_oFrom.m_fPredictedTime,
				_oFrom.m_v3BallPosition,
				_oFrom.m_oPlayer1, _oFrom.m_iReachability1, _oFrom.m_fTime1,
				_oFrom.m_oPlayer2, _oFrom.m_iReachability2, _oFrom.m_fTime2);
		}

        /// <summary>
        /// True only when the player's team is predicted to win possession and the player is the
        /// first stored player.
        /// </summary>
        public bool isFavorableToPlayer(PlayerEntity _oPlayer)
        {
            return isFavorableToPlayersTeam(_oPlayer) && m_oPlayer1 == _oPlayer;
        }

        /// <summary>
        /// Ignores this result's fields: it checks whether the AIManager's expected ball owner is
        /// the player's target rival.
        /// </summary>
        public bool isFavorableToTargetRival(PlayerEntity _oPlayer)
        {
            PlayerEntity pTarget = _oPlayer.GetTargetRival();
            return pTarget != null && pTarget == SceneSingleton<AIManager>.Instance.getExpectedPlayerOwner();
        }

        public bool isFavorableToPlayersTeam(PlayerEntity _oPlayer)
        {
            return _oPlayer.m_oMyTeam.m_iTeamIndex == 0
				? m_iPossession == ePredictedPossession.Team1
				: m_iPossession == ePredictedPossession.Team2;
        }

        public bool isFavorableToRivalTeam(PlayerEntity _oPlayer)
        {
            return _oPlayer.m_oMyTeam.m_iTeamIndex == 0
				? m_iPossession == ePredictedPossession.Team2
				: m_iPossession == ePredictedPossession.Team1;
        }

        /// <summary>
        /// For Uncertain, or any value other than the two teams, this returns true while
        /// isFavorableToRivalTeam returns false, so the two methods are not negations of each
        /// other.
        /// </summary>
        public bool isNotFavorableToPlayersTeam(PlayerEntity _oPlayer)
        {
            return _oPlayer.m_oMyTeam.m_iTeamIndex == 0
				? m_iPossession != ePredictedPossession.Team1
				: m_iPossession != ePredictedPossession.Team2;
        }
    }
}
