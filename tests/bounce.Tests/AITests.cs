using System;
using System.Collections.Generic;
using bounce;
using UnityEngine;
using Xunit;

namespace bounce.Tests
{
    public class AITests
    {
        // ================================================================ //
        // RULES AS THE ASSETS HOLD THEM
        // ================================================================ //

        /// <summary>A condition of fixed truth that counts its evaluations and computations.</summary>
        class FixedStatement : AIRuleStatement
        {
            public float m_fValue;
            public int m_iEvaluations, m_iComputes;
            public override Truth onEvaluate(AIRulesAgent _agent) { m_iEvaluations++; return new Truth(m_fValue); }
            public override void onCompute(AIRulesAgent _agent) { m_iComputes++; }
        }

        /// <summary>An action that notes the time of its starts and counts its cancels.</summary>
        class CountingAction : AIRuleAction
        {
            public List<float> m_afStarts = new List<float>();
            public int m_iCancels;
            public override void onStart(AIRulesAgent _agent) { m_afStarts.Add(Time.time); }
            public override void onCancel(AIRulesAgent _agent) { m_iCancels++; }
        }

        static T asset<T>(Action<T> _oSetup = null) where T : ScriptableObject
        {
            T o = ScriptableObject.CreateInstance<T>();
            _oSetup?.Invoke(o);
            return o;
        }

        static FixedStatement truth(float _fValue) { return asset<FixedStatement>(o => o.m_fValue = _fValue); }

        static AIRule rule(AIRuleAction _oAction, float _fWeight, params AIRuleStatement[] _aoStatements)
        {
            var o = new AIRule();
            o.m_oAction.m_oAction = _oAction;
            o.m_oAction.m_fWeight = _fWeight;
            foreach (AIRuleStatement oStatement in _aoStatements) o.m_aoStatements.Add(new AIRule.Statement { m_oStatement = oStatement });
            return o;
        }

        static AIRuleset ruleset(float _fInterval, AIRuleAction _oDefault, params AIRule[] _aoRules)
        {
            return asset<AIRuleset>(o =>
            {
                o.m_fEvaluationInterval = _fInterval;
                o.m_defaultAction.m_oAction = _oDefault;
                o.m_aoRules.AddRange(_aoRules);
            });
        }

        static AIRuleAction current(AIRulesAgent _oAgent) { return Scene.get<AIRuleAction>(_oAgent, "m_oCurrentAction"); }

        /// <summary>
        /// A match whose team 1 is the computer's (no inputs), at the hard tier (the last of
        /// MatchScene's two), with the given ruleset on the agents of the players named.
        /// </summary>
        static MatchScene cpuMatch(AIRuleset _oRuleset, params int[] _aiPlayers)
        {
            var oMatch = new MatchScene();
            oMatch.settings.m_aoPlayerInputsForTeam1 = new BasketMatchSettings.PlayerInput[0];
            oMatch.settings.m_iDifficulty = 1;
            foreach (int i in _aiPlayers) Scene.add<AIRulesAgent>(oMatch.m_aoPlayers[i].gameObject, o => o.m_oRuleset = _oRuleset);
            return oMatch;
        }

        static AIDifficulty[] tiers(MatchScene _oMatch)
        {
            AIDifficultyManager o = _oMatch.m_oScene.GetComponentInChildren<AIDifficultyManager>(true);
            return new[] { o.m_oCurrentAIDifficulty, o.m_aoDifficultyTiers[0], o.m_aoDifficultyTiers[1] };
        }

        // ================================================================ //
        // THE CPU PLAYS
        // ================================================================ //

        [Fact]
        public void CpuTeamShootsAtTheRulesetsIntervalWithTheTiersChargeAndKeepsFormation()
        {
            // Every player carries an agent; the ruleset sends whoever holds the ball to shoot and
            // everyone else to his formation spot, every half second.
            var oFormation = asset<Action_ChangeBehavior>(o => o.m_iBehavior = Action_ChangeBehavior.ePlayerBehavior.FollowFormation);
            var oHasBall = asset<Statement_BallPossession>(o => o.m_iPossession = Statement_BallPossession.ePossession.Me);
            AIRuleset oRuleset = ruleset(0.5f, oFormation, rule(asset<Action_Shot>(), 1f, oHasBall));
            using MatchScene oMatch = cpuMatch(oRuleset, 0, 1, 2, 3, 4, 5);
            // The charging bar in two halves, both scoring: the working profile and the easy tier
            // charge into the first, the hard tier into the second.
            List<HitsManager.ChargingBarChunk> aoChunks = oMatch.m_oHits.m_aoChargingBars[0].m_aoChunks;
            aoChunks[0].m_fPercentageEnd = 0.5f;
            aoChunks.Add(new HitsManager.ChargingBarChunk { m_fPercentageStart = 0.5f, m_fPercentageEnd = 1f });
            float[][] aafWeights = { new[] { 1f, 0f }, new[] { 1f, 0f }, new[] { 0f, 1f } };
            AIDifficulty[] aoTiers = tiers(oMatch);
            for (int i = 0; i < 3; i++)
            {
                var aoWeights = aoTiers[i].m_aoChargingBarChunksProbabilities[0].m_afChunkProbabilities;
                aoWeights.Clear();
                foreach (float f in aafWeights[i]) aoWeights.Add(new AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability(f));
                aoTiers[i].m_v2JumpBallOffsetFromBestTime = new Vector2(-0.3f, -0.3f);
            }
            oMatch.start();

            // The computer's team wins the jump ball, though it jumps 0.3 s early, as the user
            // does not jump at all; half a second into play, the first evaluation sends its
            // holder to shoot and his team-mates to their spots.
            TeamEntity oCpu = oMatch.m_aoTeams[1];
            Assert.True(oMatch.runUntil(() => oMatch.m_oGameplay.BallInPlay, 15f));
            PlayerEntity oHolder = oMatch.m_oBall.PlayerOwner;
            Assert.Same(oCpu, oHolder.m_oMyTeam);
            Assert.False(oMatch.runUntil(() => oHolder.isInShoot(), 0.45f));
            Assert.True(oMatch.runUntil(() => oHolder.isInShoot(), 0.1f));
            Assert.IsType<Action_Shot>(current(oHolder.GetComponent<AIRulesAgent>()));
            Assert.InRange(Scene.get<float>(oHolder.m_oPlayerShoot, "m_fAICharge"), 0.5f, 1f);

            foreach (PlayerEntity oPlayer in oCpu.m_aoPlayers)
            {
                if (oPlayer != oHolder) Assert.Same(oFormation, current(oPlayer.GetComponent<AIRulesAgent>()));
            }
            Assert.True(oMatch.runUntil(() => oMatch.state.m_aiScore[1] > 0, 5f));
            Assert.Equal(new[] { 0, 2 }, oMatch.state.m_aiScore);

            // Out of play the agents drop their actions.
            Assert.True(oMatch.runUntil(() => !oMatch.m_oGameplay.BallInPlay, 5f));
            EngineLoop.Frame();
            Assert.Null(current(oHolder.GetComponent<AIRulesAgent>()));

            // The rivals throw in and hold the ball; the computer's players, pushed 5 m off their
            // formation spots, go back to them.
            Assert.True(oMatch.runUntil(() => oMatch.m_oGameplay.BallInPlay && oMatch.m_oBall.PlayerOwner?.m_oMyTeam == oMatch.m_aoTeams[0], 15f));
            EngineLoop.Run(25);
            foreach (PlayerEntity oPlayer in oCpu.m_aoPlayers) oPlayer.setPosition(oPlayer.GetFormationPosition() + (oPlayer.transform.position.x > 0f ? Vector3.left : Vector3.right) * 5f);
            // On his way back, where a player will be a tenth of a second ahead lies on that way.
            EngineLoop.Run(5);
            PlayerEntity oWalker = oCpu.m_aoPlayers[0];
            Assert.InRange(Vector2.Distance(oWalker.getPositionInTimeFormationAware(0.1f), oWalker.m_vPosXZ), 0.01f, 1f);
            EngineLoop.Run(145);
            foreach (PlayerEntity oPlayer in oCpu.m_aoPlayers)
            {
                Assert.True(oPlayer.isInFollowFormation());
                Assert.InRange(Vector3.Distance(oPlayer.transform.position, oPlayer.GetFormationPosition()), 0f, 2.5f);
            }
            Assert.Equal("", oMatch.errors);
        }

        [Fact]
        public void CooldownHoldsARuleBackForTheTiersTime()
        {
            // The rule fires when the player's pass cooldown has run out, and restarts it.
            var oAction = asset<CountingAction>();
            var oCooldown = asset<Statement_Cooldown>(o => Scene.set(o, "m_eAction", eAIAction.PASS));
            AIRule oRule = rule(oAction, 1f, oCooldown);
            oRule.m_aoStatements.Add(new AIRule.Statement { m_oStatement = oCooldown, m_eOperation = AIRule.Statement.eOperation.Compute });
            using MatchScene oMatch = cpuMatch(ruleset(0f, null, oRule), 3);
            // A pass cooldown of 1 s at the hard tier, 20 s otherwise.
            AIDifficulty[] aoTiers = tiers(oMatch);
            foreach (AIDifficulty o in aoTiers) o.m_v2PassCooldown = new Vector2(20f, 20f);
            aoTiers[2].m_v2PassCooldown = Vector2.one;
            oMatch.start();

            // Evaluated every frame, the rule starts its action once a second: in between, the
            // cooldown holds it back and the agent drops the action.
            Assert.True(oMatch.runUntil(() => oMatch.m_oGameplay.BallInPlay, 15f));
            EngineLoop.Run((int)(3.5f / EngineLoop.frameTime));
            Assert.Equal(4, oAction.m_afStarts.Count);
            for (int i = 1; i < 4; i++) Assert.InRange(oAction.m_afStarts[i] - oAction.m_afStarts[i - 1], 1f, 1.05f);
            Assert.Equal(4, oAction.m_iCancels);
            Assert.Equal("", oMatch.errors);
        }

        // ================================================================ //
        // RULES
        // ================================================================ //

        static AIRulesAgent agent(AIRuleset _oRuleset)
        {
            GameObject oRoot = Scene.root("agent");
            AIRulesAgent o = Scene.add<AIRulesAgent>(oRoot, a => a.m_oRuleset = _oRuleset);
            oRoot.SetActive(true);
            return o;
        }

        [Fact]
        public void StatementsMultiplyIntoATruthThatTheWeightAndModulatorScale()
        {
            // 0.5 and not 0.4, weighted 0.5, modulated into [0.2, 0.8] by a full truth: 0.12. The
            // computed statement runs without counting; the disabled one counts for nothing.
            FixedStatement oHalf = truth(0.5f), oCompute = truth(0f);
            AIRule oRule = rule(asset<Action_Dummy>(), 0.5f, oHalf, truth(0.4f), oCompute, truth(0f));
            oRule.m_aoStatements[1].m_eOperation = AIRule.Statement.eOperation.Negate;
            oRule.m_aoStatements[2].m_eOperation = AIRule.Statement.eOperation.Compute;
            oRule.m_aoStatements[3].m_bEnabled = false;
            oRule.m_oModulator = new AIRule.Modulator { m_oModulator = asset<Modulator_Time>(), m_vRange = new Vector2(0.2f, 0.8f), m_bEnabled = true };
            AIRulesAgent oAgent = agent(ruleset(0f, null, oRule));
            Assert.Equal(0.12f, oRule.evaluate(oAgent).Value, 4);
            Assert.Equal(1, oCompute.m_iComputes);

            // Within one evaluation a rule and its statements are worked out once; the next
            // evaluation works them out again.
            oRule.evaluate(oAgent);
            Assert.Equal(1, oHalf.m_iEvaluations);
            oAgent.getCache().clear();
            oRule.evaluate(oAgent);
            Assert.Equal(2, oHalf.m_iEvaluations);

            // A completely false statement ends the rule: later statements do not run, even to
            // compute.
            oAgent.getCache().clear();
            oRule.m_aoStatements.Insert(0, new AIRule.Statement { m_oStatement = truth(0f) });
            Assert.True(oRule.evaluate(oAgent).isCompletelyFalse());
            Assert.Equal(2, oHalf.m_iEvaluations);
            Assert.Equal(2, oCompute.m_iComputes);
        }

        [Fact]
        public void WeightsModulatorsPrioritiesAndDiscardsPickTheActionAndDisabledRulesDoNotCount()
        {
            CountingAction oDefault = asset<CountingAction>(), oA = asset<CountingAction>(), oB = asset<CountingAction>(), oC = asset<CountingAction>();
            AIRuleset oRuleset = ruleset(0f, oDefault, rule(oA, 0.4f, truth(1f)));
            AIRulesAgent oAgent = agent(oRuleset);

            // The default action weighs 0.5: a rule of 0.4 does not replace it; a second rule for
            // the same action adds up to 0.7, which does.
            oAgent.evaluate();
            Assert.Same(oDefault, current(oAgent));
            oRuleset.m_aoRules.Add(rule(oA, 0.3f, truth(1f)));
            oAgent.evaluate();
            Assert.Same(oA, current(oAgent));
            Assert.Equal(1, oDefault.m_iCancels);

            // A full rule modulated down to 0.6 loses to 0.7; the running action is kept, not
            // started again.
            AIRule oModulated = rule(oB, 1f, truth(1f));
            oModulated.m_oModulator = new AIRule.Modulator { m_oModulator = asset<Modulator_Time>(), m_vRange = new Vector2(0f, 0.6f), m_bEnabled = true };
            oRuleset.m_aoRules.Add(oModulated);
            oAgent.evaluate();
            Assert.Same(oA, current(oAgent));
            Assert.Single(oA.m_afStarts);

            // A prioritized action wins whatever its score; disabled, its rule is skipped.
            AIRule oPriority = rule(oC, 0.1f, truth(1f));
            oPriority.m_oAction.m_eOperation = AIRule.Action.eOperation.Prioritize;
            oRuleset.m_aoRules.Add(oPriority);
            oAgent.evaluate();
            Assert.Same(oC, current(oAgent));
            oPriority.m_bEnabled = false;
            oAgent.evaluate();
            Assert.Same(oA, current(oAgent));

            // A discard of any strength takes an action out: the next best is chosen.
            AIRule oDiscard = rule(oA, 1f, truth(0.01f));
            oDiscard.m_oAction.m_eOperation = AIRule.Action.eOperation.Discard;
            oRuleset.m_aoRules.Add(oDiscard);
            oAgent.evaluate();
            Assert.Same(oB, current(oAgent));

            // With every action out or false, the agent runs none.
            oRuleset.m_defaultAction.m_oAction = null;
            foreach (AIRule o in oRuleset.m_aoRules) o.m_oAction.m_fWeight = 0f;
            oAgent.evaluate();
            Assert.Null(current(oAgent));
        }
    }
}
