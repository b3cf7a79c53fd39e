/*
 * Chooses among an agent's weighted options by scoring each as score minus risk, times its
 * probability, plus a random bonus fixed at activation, and runs the winner. A winner with a
 * response time waits that long while the previously run option keeps updating; execution can be
 * forced immediately. OnValidate keeps the probabilities normalized in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce {
public class AIOptionGroup : MonoBehaviour {
    [SerializeField] private bool m_bDebugLogs;
    [SerializeField] private List<AIOptionProbability> m_aoOptions = new List<AIOptionProbability>();
    [SerializeField] private AIOption m_oDefault;

    private AIOption m_oOptionDelayed;
    private float m_fOptionDelayedTime;
    private AIOption m_oPreviousOption;
    private List<float> m_fResult = new List<float>();

    public void activate() 
    {
        m_oOptionDelayed = null;
        // A non-positive delay means the first update scores the options right away.
        m_fOptionDelayedTime = -1;
        PlayerEntity player = GetComponentInParent<PlayerEntity>();
        for (int i = 0; i < m_aoOptions.Count; i++) 
        {
            m_aoOptions[i].m_oAIOption.activate();
            // Bonus is drawn once per activation from m_vAddedRandomScore, scaled by the
            // difficulty multiplier.
            m_aoOptions[i].m_fAddedRandomScore = RandomUtils.range(m_aoOptions[i].m_vAddedRandomScore) * player.DifficultyStats.m_fOptionRandomMultiplier;
        }
        // Previous option starts as the default, so something runs during the first delay.
        m_oPreviousOption = m_oDefault;
    }

    public void updateDefault() 
    {
        m_oDefault?.updateScoreAndRisk();
        m_oDefault?.update();
    }

    public void update(bool _bExecuteImmediately = false) 
    {
        // While a delay is pending, no option is rescored.
        if (m_fOptionDelayedTime > 0) 
        {
            updateDelayedOption();
            return;
        }
        
        m_fResult = new List<float>();
        int iBestOption = -1;
        float fBestResult = float.MinValue;

        for (int i = 0; i < m_aoOptions.Count; i++) 
        {
            var vScores = m_aoOptions[i].m_oAIOption.updateScoreAndRisk();
            float fScore = vScores.Item1;
            float fRisk = vScores.Item2;
            
            // e.g. score 80, risk 20, probability 0.5 and bonus 5 give 35. The strict comparison
            // keeps the earlier option on ties; an empty list leaves -1 and runs nothing.
            float fResult = (fScore - fRisk) * m_aoOptions[i].m_fProbability + m_aoOptions[i].m_fAddedRandomScore;
            m_fResult.Add(fResult);
            if (fResult > fBestResult) {
                fBestResult = fResult;
                iBestOption = i;
            }
        }

        debugCalculatedScoreRisk();
        
        if (iBestOption != -1) 
        {
            // Response times at or below 0.01 s count as instant.
            if (_bExecuteImmediately || m_aoOptions[iBestOption].m_oAIOption.m_fBaseResponseTime <= 0.01f) 
            {
                m_aoOptions[iBestOption].m_oAIOption.update();
                m_oPreviousOption = m_aoOptions[iBestOption].m_oAIOption;
                return;
            }
            m_oOptionDelayed = m_aoOptions[iBestOption].m_oAIOption;
            m_fOptionDelayedTime = m_oOptionDelayed.m_fBaseResponseTime;
            if (m_oPreviousOption != null) 
            {
                m_oPreviousOption.update();
            }
        }
    }

    private void updateDelayedOption() 
    {
        // Counts down in Unity frame time; at zero the delayed option runs once, and the next
        // update scores again.
        m_fOptionDelayedTime -= Time.deltaTime;
        if (m_fOptionDelayedTime <= 0) 
        {
            m_oOptionDelayed.update();
            m_oPreviousOption = m_oOptionDelayed;
            return;
        }
        if (m_oPreviousOption != null) 
        {
            m_oPreviousOption.update();
        }
    }

    private void OnValidate() 
    {
        ProbabilityThingHelper.normalizeProbabilities(m_aoOptions);
    }

    private void debugCalculatedScoreRisk() 
    {
        if (m_bDebugLogs) 
        {
        }
    }

    private void debugRealScoreRisk() 
    {
        if (m_bDebugLogs) 
        {
        }
    }

}
}
