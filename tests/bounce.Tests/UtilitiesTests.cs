/*
 * Checks several shared helpers through their public results: a parabola solved for a flight time
 * lands on its target, polygon winding and ear-style triangulation of a concave shape,
 * string-keyed events on a scene singleton, and typed signals whose subscriptions end with a
 * composite disposable. The event and signal tests go through static access points, so each one
 * resets or disposes what it set up.
 */
using System.Collections.Generic;
using System.Linq;
using bounce;
using UnityEngine;
using Xunit;

namespace bounce.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void ParabolaLaunchVelocityReachesTheTargetInTheGivenTime()
        {
            Vector3 vOrigin = new Vector3(0f, 2f, 0f), vTarget = new Vector3(6f, 3.05f, 1f), vEffect = new Vector3(0.3f, 0f, 0f);
            // The same gravity, effect vector and final argument are passed to every later call,
            // so the solved velocity is checked under identical conditions.
            Vector3 vVelocity = ParabolaUtils.getInitialVelocity(vOrigin, vTarget, 1.2f, -9.8f, vEffect, 0.4f);

            Assert.True((ParabolaUtils.updateTime(vOrigin, vVelocity, 1.2f, -9.8f, vEffect, 0.4f) - vTarget).magnitude < 1e-3f);
            // At time zero the position must equal the origin, whatever the velocity.
            Assert.True((ParabolaUtils.updateTime(vOrigin, vVelocity, 0f, -9.8f, vEffect, 0.4f) - vOrigin).magnitude < 1e-4f);

            var avPoints = new Vector3[7];
            // Six steps of 0.2 make the 1.2 flight time, so the last of seven points is expected
            // on the target.
            ParabolaUtils.getTrajectory(ref avPoints, 0.2f, vOrigin, vVelocity, -9.8f, vEffect, 1f, 0f, 0.4f);
            Assert.True((avPoints[6] - vTarget).magnitude < 1e-3f);
        }

        [Fact]
        public void PolygonWindingAndConcaveTriangulation()
        {
            // An L shape, counter-clockwise, with its notch at (1.5, 1.5).
            var avShape = new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) };
            Assert.False(PolygonUtils.isClockwise(avShape));
            // Reversing the vertex order flips the winding.
            Assert.True(PolygonUtils.isClockwise(avShape.Reverse().ToArray()));

            foreach (Vector2[] avWinding in new[] { avShape, avShape.Reverse().ToArray() })
            {
                List<Triangle> aoTriangles = TriangulationUtils.getTriangulation(avWinding);
                // Six vertices give 6 − 2 = 4 triangles, and the L's area is 2×2 − 1×1 = 3,
                // checked to four decimals.
                Assert.Equal(4, aoTriangles.Count);
                Assert.Equal(3f, aoTriangles.Sum(t => t.Area), 4);
                // No triangle may cover the notch, which lies outside the shape.
                Assert.DoesNotContain(aoTriangles, t => t.isInside(new Vector2(1.5f, 1.5f)));
            }
        }

        [Fact]
        public void StringEventReachesItsListenersUntilTheyStop()
        {
            EngineLoop.Reset();
            EventManager oEvents = new GameObject("events").AddComponent<EventManager>();
            int iHeard = 0;
            UnityEngine.Events.UnityAction oListener = () => iHeard++;
            oEvents.StartListening("SelectSide", oListener);

            // The singleton is expected to resolve to the component created above, since the count
            // rises to 1.
            SceneSingleton<EventManager>.Instance.TriggerEvent("SelectSide");
            // No listener is registered for this key, so the count stays at 1.
            SceneSingleton<EventManager>.Instance.TriggerEvent("accept");
            Assert.Equal(1, iHeard);

            oEvents.StopListening("SelectSide", oListener);
            oEvents.TriggerEvent("SelectSide");
            Assert.Equal(1, iHeard);
        }

        class BaseSignal { }
        /// <summary>
        /// One instance matches three subscription types: exact, interface and base class.
        /// </summary>
        class Signal : BaseSignal, System.IDisposable { public void Dispose() { } }

        [Fact]
        public void SignalSubscriptionsEndWithTheirCompositeDisposable()
        {
            var oDisposables = new CompositeDisposable();
            int iExact = 0, iInterface = 0, iBase = 0;
            SignalBus.Subscribe<Signal>(o => iExact++).AddTo(oDisposables);
            SignalBus.Subscribe<System.IDisposable>(o => iInterface++).AddTo(oDisposables);
            SignalBus.Subscribe<BaseSignal>(o => iBase++).AddTo(oDisposables);

            SignalBus.FireWithArgs(new Signal());
            // Plain firing reaches only exact-type subscribers.
            Assert.Equal((1, 0, 0), (iExact, iInterface, iBase));
            SignalBus.AbstractFire(new Signal(), true);
            // With the flag set, the interface and base-class subscribers are reached as well.
            Assert.Equal((2, 1, 1), (iExact, iInterface, iBase));

            oDisposables.Dispose();
            SignalBus.AbstractFire(new Signal());
            Assert.Equal((2, 1, 1), (iExact, iInterface, iBase));

            // The composite takes new subscriptions after it was disposed.
            SignalBus.Subscribe<Signal>(o => iExact++).AddTo(oDisposables);
            SignalBus.FireWithArgs(new Signal());
            Assert.Equal(3, iExact);
            // The bus is reached statically, so this second dispose keeps the new subscription out
            // of later tests.
            oDisposables.Dispose();
        }
    }
}
