/*
 * Turns a shot's charge level and distance into a success probability and shoot behaviour, and
 * generates AI charge levels, from inspector-tuned data held on one scene singleton. Shot tiers
 * live in m_aoShotProbability. Each charging bar, set for a distance from the hoop, splits the
 * 0..1 charge range into chunks that point at those tiers, which OnValidate lays out as a
 * symmetric run such as 0,1,2,1,0. For a distance, getChargingBarIndices finds the two bracketing
 * bars and a blend factor, which getChargingBar and getChunkProbabilites use to interpolate chunk
 * bounds and AI chunk weights. A charge is resolved to a tier by getProbabilityAndShootBehaviour,
 * and getShootProbabilityByUsedChunk scales that tier's probability between its max and min by
 * where the charge falls in its chunks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace bounce
{
    public class HitsManager : SceneSingleton<HitsManager> {
        #region Public class
        /// <summary>
        /// Inspector-tuned hoop adjustments exposed read-only; the ranges keep the added radius
        /// between 0 and 0.5, the subtracted radius between 0 and -0.5 (so it is stored as a
        /// non-positive number) and the added height between 0 and 0.2.
        /// </summary>
        [Serializable]
        public class YellowShootSettings {
            [Range(0f, 0.5f)]
            [SerializeField] private float m_fAddedHoopRadius;
            [Range(0f, -0.5f)]
            [SerializeField] private float m_fSubtractedHoopRadius;
            [Range(0f, 0.2f)]
            [SerializeField] private float m_fAddedHoopHeight;

            public float AddedHoopRadius {
                get { return m_fAddedHoopRadius; }
            }

            public float SubtractedHoopRadius {
                get { return m_fSubtractedHoopRadius; }
            }
            public float AddedHoopHeight {
                get { return m_fAddedHoopHeight; }
            }
        }

        /// <summary>
        /// Read-only board reductions given as percentages; the inspector range keeps each between
        /// 1 and 100, with a default of 1.
        /// </summary>
        [Serializable]
        public class RedShootSettings {
            public float SubtractedBoardHeightPercent {
                get { return m_fSubtractedBoardHeightPercent; }
            }


            public float SubtractedBoardWeightPercent {
                get { return m_fSubtractedBoardWeightPercent; }
            }


            [Range(1f, 100f)] [SerializeField] private float m_fSubtractedBoardHeightPercent = 1;
            [Range(1f, 100f)] [SerializeField] private float m_fSubtractedBoardWeightPercent = 1;
        }

        [Serializable]
        public class DarkRedShootSettings
        {
            [SerializeField]
            private float m_fAddedBoardHeight;

            [SerializeField]
            private float m_fSubtractedBoardHeight;

            public float AddedBoardHeight {
                get { return m_fAddedBoardHeight; }
            }


            public float SubtractedBoardHeight {
                get { return m_fSubtractedBoardHeight; }
            }
        }

        /// <summary>
        /// One shot tier. m_fProbability is the key getShootProbabilityByUsedChunk matches
        /// approximately to find a tier, while m_fMinProbability and m_fMaxProbability bound the
        /// probability evaluateChunks returns for it.
        /// </summary>
        [Serializable]
		public class ShotProbability {
			[SerializeField]
			public Color m_cColor;//(0,1,0) for green ; (1,0,0) for red ; (1,1,0) for yellow
			public float m_fProbability;
			public float m_fMinProbability;
			public float m_fMaxProbability;
			/// <summary>
			/// Values serialized under the name m_oShootBehaviour still load into this field.
			/// </summary>
			[FormerlySerializedAs("m_oShootBehaviour")]
			public ShootBehaviour mOShootBehaviourBehaviour;
		}
		/// <summary>
		/// A slice of a charging bar: charges between m_fPercentageStart and m_fPercentageEnd,
		/// fractions of the bar whose last chunk ends at 1.0, fall into the tier at index
		/// m_iShotProbability of m_aoShotProbability.
		/// </summary>
		[Serializable]
		public class ChargingBarChunk {
			/// <summary>
			/// Hidden because OnValidate assigns it from the chunk's position in the bar.
			/// </summary>
			[SerializeField][HideInInspector]
			public int m_iShotProbability;
			/// <summary>
			/// Not saved; OnValidate refills it from the tier each time it runs.
			/// </summary>
			[NonSerialized]
			public Color m_cColor; //(0,1,0) for green ; (1,0,0) for red ; (1,1,0) for yellow
			public float m_fPercentageStart;
			public float m_fPercentageEnd;

			/// <summary>
			/// Zero-width chunks fail this test and are skipped by the chunk searches in
			/// getProbabilityAndShootBehaviour and getShootProbabilityByUsedChunk.
			/// </summary>
			public bool IsChunkMarginPositive() {
				return m_fPercentageEnd - m_fPercentageStart > 0;
			}
		}

		[Serializable]
        public class ChargingBar {
			/// <summary>
			/// Distancia respecto al aro
			/// </summary>
			public float m_fRadius;
			
			/// <summary>
			/// Order matters: lookups walk chunks first to last, and getChargingBar pairs chunks of
			/// two bars by index, so bars need equal counts, which OnValidate enforces.
			/// </summary>
			[NonReorderable]
			public List<ChargingBarChunk> m_aoChunks = new List<ChargingBarChunk>();

			/// <summary>
			/// Returns the tier of the first non-empty chunk whose end is at or past fCharge; since
			/// OnValidate makes chunks contiguous and ascending, that is the chunk holding the
			/// charge. A charge past every end falls back to the last chunk. The tier's behaviour
			/// comes back through the out parameter.
			/// </summary>
			public ShotProbability getProbabilityAndShootBehaviour(float fCharge, out IShootBehaviour oShootBehaviour) {
				foreach (ChargingBarChunk chunk in m_aoChunks.Where(t => fCharge <= t.m_fPercentageEnd && t.IsChunkMarginPositive())) {
					oShootBehaviour = SceneSingleton<HitsManager>.Instance.m_aoShotProbability[chunk.m_iShotProbability].mOShootBehaviourBehaviour;
					return SceneSingleton<HitsManager>.Instance.m_aoShotProbability[chunk.m_iShotProbability];
				}

				oShootBehaviour = SceneSingleton<HitsManager>.Instance.m_aoShotProbability[this.m_aoChunks.Last().m_iShotProbability].mOShootBehaviourBehaviour;
				return SceneSingleton<HitsManager>.Instance.m_aoShotProbability[this.m_aoChunks.Last().m_iShotProbability];
			}

			/// <summary>
			/// Collects every non-empty chunk pointing at the tier whose m_fProbability
			/// approximately equals fProbability; with the symmetric layout that is one chunk for
			/// the middle tier and two for the others. fShootValue gets the signed offset from
			/// evaluateChunks, and the return is the tier probability scaled by it.
			/// </summary>
			public float getShootProbabilityByUsedChunk(float fProbability, float fCharge, out float fShootValue) {
				fShootValue = 0f;

				ShotProbability foundObject = SceneSingleton<HitsManager>.Instance.m_aoShotProbability.FirstOrDefault(t => Mathf.Approximately(t.m_fProbability, fProbability));
				int index = SceneSingleton<HitsManager>.Instance.m_aoShotProbability.IndexOf(foundObject);
				
				List<ChargingBarChunk> aoFoundBar = m_aoChunks.Where(chunk => chunk.m_iShotProbability == index && chunk.IsChunkMarginPositive())
																		.ToList();


				if (index != 3 && aoFoundBar.Count == 1 && m_aoChunks.Where(chunk => chunk.m_iShotProbability == index + 1 && chunk.IsChunkMarginPositive())
																		.ToList().Count >= 1)
					DebugManager.log("Chunk encontrado con un valor mayor al actual, siendo el valor de lanzamiento de un solo chunk", eLogFlags.TALREFEN);
				
				if (aoFoundBar.Count == 0)
					Debug.LogError("No se ha encontrado un valor mayor al actual, la cantidad de un 0 chunks");

				return evaluateChunks(aoFoundBar, fCharge, out fShootValue);
			}

			/// <summary>
			/// Finds the chunk holding fCharge, where a later match or a chunk collapsed at 0..0
			/// overrides an earlier one and no match falls back to the first chunk, then measures
			/// how far the charge sits from the tier's best point as a signed percentage in
			/// fShootValue.
			/// </summary>
			private float evaluateChunks(List<ChargingBarChunk> oBars, float fCharge, out float fShootValue) {
				fShootValue = 0f;

				float fRangeChunks = 0;
				ChargingBarChunk oRange = null;

				foreach (var chunk in oBars) {
					fRangeChunks += chunk.m_fPercentageEnd - chunk.m_fPercentageStart;
					if (fCharge >= chunk.m_fPercentageStart && fCharge <= chunk.m_fPercentageEnd)
						oRange = chunk;
					else if (chunk.m_fPercentageStart == 0 && chunk.m_fPercentageEnd == 0)
						oRange = chunk;
				}

				if(oRange == null)
					oRange = oBars[0];
				
				switch (oBars.Count) {
					case 1: {
						// One chunk: distance from its middle over half its width. Chunk 0.4..0.6
						// with charge 0.55 gives middle 0.5 and offset 0.05 over 0.1, so +50;
						// charge 0.45 gives -50.
						float fMiddle = (oRange.m_fPercentageStart + oRange.m_fPercentageEnd) / 2;		
						float shootValue = fCharge <= fMiddle ? (fMiddle - fCharge) : (fCharge - fMiddle);
						float mValue = fCharge <= fMiddle ? (-1) : (1);
						fShootValue = (shootValue / (fRangeChunks / 2) * 100) * mValue;
						break;
					}
					// Two chunks on either side of the inner tiers: the offset runs from the inner
					// edge, the first chunk's end or the second's start, as a percentage of that
					// chunk's width, negative in the first. Chunks 0.1..0.3 and 0.7..0.9 with
					// charge 0.2 give -(0.1 / 0.2) × 100 = -50.
					case 2: {
						float fRange1 = oBars[0].m_fPercentageEnd - oBars[0].m_fPercentageStart;
						float fRange2 = oBars[1].m_fPercentageEnd - oBars[1].m_fPercentageStart;
						float fCorrect= oRange == oBars[0] ? oBars[0].m_fPercentageEnd - fCharge : fCharge - oBars[1].m_fPercentageStart;
						float mValue = oRange == oBars[0] ? (-1) : 1;
						fShootValue = oRange == oBars[0] ? (fCorrect / fRange1 * 100) : (fCorrect / fRange2 * 100);
						fShootValue *= mValue;
						break;
					}
				}

				// Probability falls linearly from max at offset 0 to min at ±100; for any other
				// chunk count the offset stays 0 and max is returned. With max 0.8, min 0.4 and
				// offset -50: 0.8 - 0.5 × 0.4 = 0.6.
				if (oRange != null) {
					ShotProbability probability = SceneSingleton<HitsManager>.Instance.m_aoShotProbability[oRange.m_iShotProbability];
					return probability.m_fMaxProbability -
					       (Math.Abs(fShootValue) / 100f) *
					       (probability.m_fMaxProbability - probability.m_fMinProbability);
				}
					
				DebugManager.logError("No se ha podido encontrar en que barra exacta ha tirado el jugador", eLogFlags.TALREFEN);
				return 0;
			}
        }
        #endregion


        #region Public methods
        /// <summary>
        /// Takes the first bar whose radius exceeds the distance, so bars are expected in ascending
        /// radius. With radii 2, 5, 9: distance 3 gives (0, 1, 0.333) from (3-2)/(5-2); distance 1
        /// gives (0, 0, 0); distance 9 or more gives (2, 2, 0). An empty list yields (-1, -1, 0).
        /// </summary>
        public (int, int, float) getChargingBarIndices(float _fDistance)
        {
	        int iIndex1 = 0;
	        int iIndex2 = 0;
	        float fBalance = 0.0f;

	        bool bFound = false;
	        for (int i = 0; i < m_aoChargingBars.Count && !bFound; ++i)
	        {
	            ChargingBar oChargingBar = m_aoChargingBars[i];

	            if (_fDistance < oChargingBar.m_fRadius)
	            {
                    bFound = true;

	                if (i > 0)
	                {
	                    iIndex1 = i - 1;
	                    iIndex2 = i;

	                    ChargingBar oPrevChargingBar = m_aoChargingBars[i - 1];
	                    fBalance = (_fDistance - oPrevChargingBar.m_fRadius) / (oChargingBar.m_fRadius - oPrevChargingBar.m_fRadius);
	                }
		        }
	        }

	        if (!bFound)
	        {
		        iIndex1 = m_aoChargingBars.Count - 1;
		        iIndex2 = iIndex1;
	        }

	        return (iIndex1, iIndex2, fBalance);
        }

        /// <summary>
        /// With equal indices the stored bar itself is returned, so changes to it alter the
        /// configuration. Otherwise a new bar is built whose chunk bounds are lerped index by index
        /// by _fBalance; its radius stays 0 and chunk colours are left unset.
        /// </summary>
        public ChargingBar getChargingBar(int _iBarIndex1, int _iBarIndex2, float _fBalance) {
	        ChargingBar oChargingBarResult;
	        if (_iBarIndex1 == _iBarIndex2) {
		        oChargingBarResult = m_aoChargingBars[_iBarIndex1];
	        } else {
		        oChargingBarResult = new ChargingBar();
		        ChargingBar oChargingBar1 = m_aoChargingBars[_iBarIndex1];
		        ChargingBar oChargingBar2 = m_aoChargingBars[_iBarIndex2];
		        
		        for(int i = 0; i < oChargingBar1.m_aoChunks.Count; ++i) {
					ChargingBarChunk oResultChunk = new ChargingBarChunk();
					oResultChunk.m_iShotProbability = oChargingBar1.m_aoChunks[i].m_iShotProbability;
					oResultChunk.m_fPercentageStart = Mathf.Lerp(oChargingBar1.m_aoChunks[i].m_fPercentageStart, oChargingBar2.m_aoChunks[i].m_fPercentageStart, _fBalance);
					oResultChunk.m_fPercentageEnd = Mathf.Lerp(oChargingBar1.m_aoChunks[i].m_fPercentageEnd, oChargingBar2.m_aoChunks[i].m_fPercentageEnd, _fBalance);
					oChargingBarResult.m_aoChunks.Add(oResultChunk);
		        }
	        }

			return oChargingBarResult;
        }

        /// <summary>
        /// Picks a chunk by weight, then a point inside it; weights line up with the bar's chunks
        /// by index. Weights 1, 2, 1 (sum 4) and a draw of 0.5 give threshold 2; subtracting 1
        /// leaves 1, subtracting 2 leaves -1, so chunk 1 is used, and a second draw of 0.25 on a
        /// 0.3..0.7 chunk gives 0.4. A non-positive weight sum returns 0.
        /// </summary>
        public static float getRandomChargeLevel(ChargingBar _oChargingBar, List<AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability> _aoChunckProbabilities
			, ChargingBarPercentages _oChargingBarPercentages = null) {
			float fResult = 0f;
			
			float fSumaProbabilidades = 0;
			foreach(AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability fProbability in _aoChunckProbabilities) {
				fSumaProbabilidades += fProbability.m_fValue;
			}

			int i = 0;
			if (fSumaProbabilidades > 0) {
				// A ChargingBarPercentages object fixes both draws so the same charge comes out
				// again; without one, fresh random values are used.
				float fTotalProbabilityPercent = _oChargingBarPercentages != null ? _oChargingBarPercentages.m_fTotalProvabilityPercent : RandomUtils.value();
				float fTotalProbability = fSumaProbabilidades * fTotalProbabilityPercent;

				do {
					fTotalProbability -= _aoChunckProbabilities[i].m_fValue;
					++i;
				} while (fTotalProbability > 0f && i < _aoChunckProbabilities.Count);

				ChargingBarChunk oUsedChunk = _oChargingBar.m_aoChunks[i - 1];
				float fChunkPercent = _oChargingBarPercentages != null ? _oChargingBarPercentages.m_fChunkPercent : RandomUtils.value();
				fResult = oUsedChunk.m_fPercentageStart + fChunkPercent * ((oUsedChunk.m_fPercentageEnd - oUsedChunk.m_fPercentageStart));
			}
        	
			return fResult;
        }

        /// <summary>
        /// Same blending as getChargingBar, applied to the difficulty's per-chunk weights for the
        /// two bars; equal indices return the difficulty's own list rather than a copy. The second
        /// list needs at least as many entries as the first.
        /// </summary>
        public static List<AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability> getChunkProbabilites(AIDifficulty _oAIDifficulty, int _iChargingBarIndex1, int _iChargingBarIndex2, float _fChargingBarBalance) {
			List<AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability> oResult;

			List<AIDifficulty.ChargingBarChunkProbabilities> oGlobalChanceList = _oAIDifficulty.m_aoChargingBarChunksProbabilities;
			
	        if (_iChargingBarIndex1 == _iChargingBarIndex2) {
		        oResult = oGlobalChanceList[_iChargingBarIndex1].m_afChunkProbabilities;
	        } else {
		        List<AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability> aoChunkProbabilities1 = oGlobalChanceList[_iChargingBarIndex1].m_afChunkProbabilities;
		        List<AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability> aoChunkProbabilities2 = oGlobalChanceList[_iChargingBarIndex2].m_afChunkProbabilities;

		        oResult = new List<AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability>(aoChunkProbabilities1.Count);
		        
		        for(int i = 0; i < aoChunkProbabilities1.Count; ++i) {
			        oResult.Add(new AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability(Mathf.Lerp(aoChunkProbabilities1[i].m_fValue, aoChunkProbabilities2[i].m_fValue, _fChargingBarBalance)));
		        }
	        }

			return oResult;
        }
        
        #endregion
        #region Public variables		
		/// <summary>
		/// Tier list indexed by each chunk's m_iShotProbability; OnValidate resizes every bar
		/// whenever its count changes.
		/// </summary>
		public List<ShotProbability> m_aoShotProbability = new List<ShotProbability>();
		public List<ChargingBar> m_aoChargingBars = new List<ChargingBar>();
        #endregion
        
        #region Private variables
        [SerializeField] private YellowShootSettings m_oYellowShootSettings;
        
        [SerializeField]
        private RedShootSettings m_oRedShootSettings;

		[SerializeField]
		private DarkRedShootSettings m_oDarkRedShootSettings;
	    #endregion

	    #region Private variables
	    // Sumar tiempo por lanzamiento
	    [SerializeField]
	    private float m_fCatchUpPerFailedShot = 0.1f;
	    // Tiempo máximo ganado por cada fallo
	    [SerializeField]
	    private float m_fCatchUpMax = 0.5F;

	    [SerializeField]
	    private float m_fShotMalusPerFrontMolesters = 0.1f;

	    [SerializeField]
	    private float m_fShotMalusPerOtherMolesters = 0.05f;

	    [SerializeField]
	    private float m_fMolestersDistance = 1.5f;

        #endregion
		#region Public methods
		/// <summary>
		/// The bonus grows by m_fCatchUpPerFailedShot per failure and is capped at m_fCatchUpMax:
		/// with the defaults 3 failures give 0.3, and 7 give 0.5 rather than 0.7.
		/// </summary>
		public float getCatchUp(int _iFailedShots)
		{
			return MathF.Min(m_fCatchUpMax, m_fCatchUpPerFailedShot * _iFailedShots);
		}

		/// <summary>
		/// Adds a malus for each rival within m_fMolestersDistance on the XZ plane; a rival whose
		/// direction is under 75 from the direction to the rival team's hoop, as
		/// Utils.unsignedAngle measures it, counts as in front. With the defaults, one rival in
		/// front and one beside give 0.1 + 0.05 = 0.15; the sum has no cap.
		/// </summary>
		public float getMolestersFactor(PlayerEntity _oPlayer)
		{
			float fMalusDisparo = 0f;

			Vector2 oPosPlayer = GameUtils.posXZ(_oPlayer);
			Vector2 oVectorHacia = Utils.posXZ(_oPlayer.m_oMyTeam.getRivalTeam().getHoopTransform()) - oPosPlayer;

			for (int i = 0; i < _oPlayer.m_oMyTeam.getRivalTeam().m_aoPlayers.Length; i++) {
				PlayerEntity oDef = _oPlayer.m_oMyTeam.getRivalTeam().m_aoPlayers[i];
				float fDistancia = Utils.distance(GameUtils.posXZ(oDef), oPosPlayer);

				if (fDistancia <= m_fMolestersDistance) {
					Vector2 oVectorDefensor = GameUtils.posXZ(oDef) - oPosPlayer;
					bool bFrente = Utils.unsignedAngle(oVectorHacia, oVectorDefensor) < 75;
					fMalusDisparo += bFrente ? m_fShotMalusPerFrontMolesters : m_fShotMalusPerOtherMolesters;
				}
			}

			return fMalusDisparo;
		}

		#endregion
		#region Private methods

		/// <summary>
		/// Rebuilds each bar to 2N-1 chunks for N tiers, mapped symmetrically: with 3 tiers the 5
		/// chunks point at 0, 1, 2, 1, 0. A bar with the wrong count is replaced and loses its
		/// bounds. Each chunk then starts where the previous ends, its end is raised to at least
		/// its start, and the last end is set to 1.0. Nothing happens while no singleton instance
		/// is set.
		/// </summary>
		private void OnValidate()
		{
			if (SceneSingleton<HitsManager>.Instance == null)
				return; 
			
			foreach (ChargingBar b in m_aoChargingBars)
			{
				int iTamanyo = SceneSingleton<HitsManager>.Instance.m_aoShotProbability.Count * 2 - 1;
				if (b.m_aoChunks.Count != iTamanyo)
				{
					b.m_aoChunks = new List<ChargingBarChunk>();
					for(int i = 0; i < iTamanyo; i++) {
						ChargingBarChunk newChunk = new ChargingBarChunk();
						newChunk.m_iShotProbability = i < SceneSingleton<HitsManager>.Instance.m_aoShotProbability.Count ? i : iTamanyo-i-1;
						b.m_aoChunks.Add(newChunk);
					}
				}
				
					for (int i = 0; i < iTamanyo; i++) {
						ChargingBarChunk chunk = b.m_aoChunks[i];
						chunk.m_iShotProbability = i < SceneSingleton<HitsManager>.Instance.m_aoShotProbability.Count ? i : iTamanyo - i - 1;
						chunk.m_cColor = SceneSingleton<HitsManager>.Instance.m_aoShotProbability[chunk.m_iShotProbability].m_cColor;
						if (i > 0) {
							chunk.m_fPercentageStart = b.m_aoChunks[i - 1].m_fPercentageEnd;
						}
						chunk.m_fPercentageEnd = Mathf.Max(chunk.m_fPercentageEnd, chunk.m_fPercentageStart);
					}

					b.m_aoChunks[iTamanyo - 1].m_fPercentageEnd = 1.0f;
				
			}
		}
		#endregion

		/// <summary>
		/// Both random values are drawn once at construction, so passing the same object to
		/// getRandomChargeLevel repeats the same chunk choice and position for equal weights.
		/// </summary>
		public class ChargingBarPercentages {
			public readonly float m_fTotalProvabilityPercent;
			public readonly float m_fChunkPercent;

			public ChargingBarPercentages() {
				m_fTotalProvabilityPercent = RandomUtils.value();
				m_fChunkPercent = RandomUtils.value();
			}
		}
	}
}
