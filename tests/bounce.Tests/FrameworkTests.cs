/*
 * Builds small state machines, each a root with a GameStateManager and states made by the Scene
 * helpers, switches them on and steps the EngineLoop frame by frame. A change asked of a state is
 * queued and carried out at the start of the machine's next update, so most checks follow an
 * EngineLoop.Run. Stacking and popping take effect without a frame, whereas queued changes wait
 * for one. The timings rest on a frame of 0.02 s: the counter test gains 0.2 over ten frames.
 * Timed transitions and delayed events are therefore checked at frame counts just short of and
 * just past their times.
 */
using bounce;
using UnityEngine;
using Xunit;

namespace bounce.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void TimedTransitionEntersNextStateAndPlaysItsEvents()
        {
            GameObject oRoot = Scene.root("game");
            GameStateManager oManager = Scene.gameStateManager(oRoot);
            State oFirst = Scene.state(oRoot, "first");
            State oSecond = Scene.state(oRoot, "second");
            // The timed transition takes first to second after 0.5 s.
            Scene.add<TransitionTimed>(oFirst.gameObject, o => { o.m_fTime = 0.5f; o.m_oTargetState = oSecond; });
            GameObject oMarker = new GameObject("marker");
            // The marker starts inactive, so only ActivateObject, run on entering second, can turn
            // it on.
            oMarker.SetActive(false);
            Scene.add<ActivateObject>(oSecond.gameObject, o => o.m_oObject = oMarker);
            // With m_fTime set to 0.3, this event is delayed rather than played on entry.
            CountingEvent oDelayed = Scene.add<CountingEvent>(oSecond.gameObject, o => o.m_fTime = 0.3f);
            // An OR transition starts its timed child, kept off the state, when its state is entered.
            State oThird = Scene.state(oRoot, "third");
            TransitionTimed oChild = Scene.add<TransitionTimed>(new GameObject("timer"), o => o.m_fTime = 0.5f);
            // Once second is entered, the OR transition takes the machine to third when its child
            // fires, 0.5 s later.
            Scene.add<TransitionOnOtherTransitionsOR>(oSecond.gameObject, o => { o.m_aoOthers = new StateTransition[] { oChild }; o.m_oTargetState = oThird; });
            oRoot.SetActive(true);

            // Twenty frames are 0.4 s, short of the transition's 0.5 s; the ten that follow bring
            // it to 0.6 s, past it.
            EngineLoop.Run(20);
            Assert.True(oFirst.isActiveAndEnabled);
            Assert.False(oSecond.isActiveAndEnabled);
            Assert.False(oMarker.activeSelf);

            EngineLoop.Run(10);
            Assert.Same(oSecond, oManager.getActiveChildState());
            Assert.False(oFirst.isActiveAndEnabled);
            Assert.True(oMarker.activeSelf);

            // The delayed event waits its 0.3 s in GameStateManager, then plays once.
            Assert.Equal(0, oDelayed.m_iPlays);
            // Ten frames are 0.2 s, short of the 0.3 s delay; twenty are 0.4 s, past it.
            EngineLoop.Run(10);
            Assert.Equal(0, oDelayed.m_iPlays);
            EngineLoop.Run(10);
            Assert.Equal(1, oDelayed.m_iPlays);
            EngineLoop.Run(50);
            Assert.Equal(1, oDelayed.m_iPlays);
            // Once it has played, the event leaves the delayed list; second has run well over the
            // child's 0.5 s by now, so third is active.
            Assert.Empty(oManager.m_aoDelayedEvents);
            Assert.Same(oThird, oManager.getActiveChildState());
        }

        [Fact]
        public void InterruptPriorityRefusesLowerTargetsUnlessForced()
        {
            GameObject oRoot = Scene.root("game");
            GameStateManager oManager = Scene.gameStateManager(oRoot);
            State oIdle = Scene.state(oRoot, "idle");
            // Busy and stun share priority 20; idle, created with the helper's default, is lower,
            // as the refusal below shows.
            State oBusy = Scene.state(oRoot, "busy", 20);
            State oStun = Scene.state(oRoot, "stun", 20);
            oRoot.SetActive(true);
            // One frame lets the machine enter its starting state before any change is asked.
            EngineLoop.Run(1);

            oBusy.changeToMe();
            EngineLoop.Run(1);
            Assert.Same(oBusy, oManager.getActiveChildState());

            // Idle is lower than busy, so this change is refused.
            oIdle.changeToMe();
            EngineLoop.Run(1);
            Assert.Same(oBusy, oManager.getActiveChildState());

            // An equal priority interrupts.
            oStun.changeToMe();
            EngineLoop.Run(1);
            Assert.Same(oStun, oManager.getActiveChildState());

            // The true argument forces the change past stun's priority.
            oIdle.changeToMe(true);
            EngineLoop.Run(1);
            Assert.Same(oIdle, oManager.getActiveChildState());

            // A validator on the target refuses, forced or not.
            oBusy.setTransitionFromValidator(_oFrom => _oFrom != oIdle);
            // Even forced, the change is refused, because busy's validator returns false when idle
            // is the source.
            oIdle.changeState(oBusy, null, true);
            EngineLoop.Run(1);
            Assert.Same(oIdle, oManager.getActiveChildState());
        }

        [Fact]
        public void QueuedChangesWaitForTheMachineAndDropWhenTheirSourceIsLeft()
        {
            GameObject oRoot = Scene.root("game");
            GameStateManager oManager = Scene.gameStateManager(oRoot);
            State oA = Scene.state(oRoot, "a");
            State oB = Scene.state(oRoot, "b");
            State oC = Scene.state(oRoot, "c");
            oRoot.SetActive(true);
            EngineLoop.Run(1);

            // Both asked from a: the first leaves a, so the second is dropped.
            oA.changeState(oC);
            oA.changeState(oB);
            // Nothing has changed yet: both requests are still waiting for the machine's update.
            Assert.Same(oA, oManager.getActiveChildState());
            EngineLoop.Run(1);
            Assert.Same(oC, oManager.getActiveChildState());

            oC.changeState(oA);
            // cleanOnTransition clears the change queued from c before the frame runs, so c stays
            // active.
            oManager.cleanOnTransition();
            EngineLoop.Run(1);
            Assert.Same(oC, oManager.getActiveChildState());
        }

        [Fact]
        public void BehaviorUpdatesOnlyWhileItsStateRuns()
        {
            GameObject oRoot = Scene.root("game");
            GameStateManager oManager = Scene.gameStateManager(oRoot);
            State oA = Scene.state(oRoot, "a");
            State oB = Scene.state(oRoot, "b");
            // The counter is shared with UpdateCounter and grows by 0.02 each time b's behaviour
            // updates, as the numbers below show.
            var oCounter = new FENVERIXFloat();
            UpdateCounter oBehavior = Scene.add<UpdateCounter>(oB.gameObject, o => o.m_fCounter = oCounter);
            oRoot.SetActive(true);

            EngineLoop.Run(10);
            Assert.Equal(0f, oCounter.get());
            // In ten frames spent in a, b's behaviour never updated.
            Assert.False(oBehavior.isEnabledAndRunning());

            // The change is carried out at the start of the machine's update, which then updates b.
            oB.changeToMe();
            EngineLoop.Run(10);
            Assert.True(oBehavior.isEnabledAndRunning());
            // Ten frames give 0.2, so every one of them updated b, including the frame that
            // carried out the change.
            Assert.Equal(0.2f, oCounter.get(), 3);

            // Disabled for five frames, the behaviour adds nothing; enabled again for five, it
            // adds 0.1, bringing the counter to 0.3.
            oBehavior.enabled = false;
            EngineLoop.Run(5);
            Assert.Equal(0.2f, oCounter.get(), 3);
            oBehavior.enabled = true;
            EngineLoop.Run(5);
            Assert.Equal(0.3f, oCounter.get(), 3);

            // Leaving b stops its updates, and the counter holds at 0.3.
            oA.changeToMe();
            EngineLoop.Run(5);
            Assert.False(oBehavior.isEnabledAndRunning());
            Assert.Equal(0.3f, oCounter.get(), 3);
        }

        [Fact]
        public void LinkedSceneStatesJoinTheRootAndLeaveIt()
        {
            GameObject oRoot = Scene.root("game");
            GameStateManager oManager = Scene.gameStateManager(oRoot);
            State oBoot = Scene.state(oRoot, "boot");
            GameObject oContainer = new GameObject("scene states");
            oContainer.tag = "statesContainer";
            // The container is filled while inactive and switched on before the root, so its
            // states are there when the boot state links them.
            oContainer.SetActive(false);
            State oMenu = Scene.state(oContainer, "menu");
            State oOptions = Scene.state(oContainer, "options");
            Scene.add<TransitionAutomatic>(oMenu.gameObject, o => o.m_oTargetState = oOptions);
            oContainer.SetActive(true);
            oRoot.SetActive(true);
            EngineLoop.Run(1);

            // Playing LinkStates from the boot state makes menu the root's active child, and
            // menu's machine is now the root's manager.
            Scene.add<LinkStates>(oBoot.gameObject).play();
            EngineLoop.Run(1);
            Assert.Same(oMenu, oManager.getActiveChildState());
            Assert.Same(oManager, oMenu.m_oStateMachine);

            // The linked states change among themselves through the root's queue.
            EngineLoop.Run(2);
            Assert.Same(oOptions, oManager.getActiveChildState());

            // Unlinking returns the root to boot and switches the linked states off.
            oManager.unlinkSceneStates();
            EngineLoop.Run(1);
            Assert.Same(oBoot, oManager.getActiveChildState());
            Assert.False(oOptions.isActiveAndEnabled);
        }

        [Fact]
        public void StackedStateRunsOnTopUntilItsBaseIsPopped()
        {
            GameObject oRoot = Scene.root("game");
            GameStateManager oManager = Scene.gameStateManager(oRoot);
            State oIdle = Scene.state(oRoot, "idle");
            State oCover = Scene.state(oRoot, "cover");
            State oRush = Scene.state(oRoot, "rush");
            oRoot.SetActive(true);
            EngineLoop.Run(1);
            oCover.changeToMe();
            EngineLoop.Run(1);

            // No frame runs between the call and the checks: rush is active at once while cover
            // stays enabled beneath it.
            oCover.stackState(oRush, true);
            Assert.Same(oRush, oManager.getActiveChildState());
            Assert.True(oCover.isActiveAndEnabled);

            // Popping the base closes rush along with cover, and the machine falls back to idle,
            // again without a frame.
            oCover.popState();
            Assert.False(oRush.isActiveAndEnabled);
            Assert.False(oCover.isActiveAndEnabled);
            Assert.Same(oIdle, oManager.getActiveChildState());
        }

        [Fact]
        public void PlayEventsCancelsTheDelayedPlaysOfAnEarlierPlay()
        {
            GameObject oRoot = Scene.root("game");
            GameStateManager oManager = Scene.gameStateManager(oRoot);
            oRoot.SetActive(true);
            GameObject oEvents = new GameObject("events");
            CountingEvent oNow = Scene.add<CountingEvent>(oEvents);
            CountingEvent oLater = Scene.add<CountingEvent>(oEvents, o => o.m_fTime = 0.1f);

            // The immediate event plays on each call, but the second call cancels the first call's
            // delayed play, so only one delayed play lands in the 0.2 s that follow.
            FENVERIXUtils.playEvents(oEvents);
            FENVERIXUtils.playEvents(oEvents);
            Assert.Equal(2, oNow.m_iPlays);
            EngineLoop.Run(10);
            Assert.Equal(1, oLater.m_iPlays);

            // With notCancel, both delayed plays survive: 1 + 2 = 3.
            FENVERIXUtils.playEvents(oEvents, notCancel: true);
            FENVERIXUtils.playEvents(oEvents, notCancel: true);
            EngineLoop.Run(10);
            Assert.Equal(3, oLater.m_iPlays);

            FENVERIXUtils.playEvents(oEvents);
            // cancelEvents drops the delayed play still pending, so the count stays at 3.
            FENVERIXUtils.cancelEvents(oEvents);
            EngineLoop.Run(10);
            Assert.Equal(3, oLater.m_iPlays);
        }
    }
}
