/*
 * A trap variant of the physics drop: one frame after spawn, a Trap is set to fire on its synced
 * timer after exactly Duration seconds, then activated.
 */
using System.Collections;

namespace com.github.valrovia.TwitchTrolling.MEvents.BaseEvents
{
    public abstract class MEventPhysTrapDrop : MEventPhysObjectDrop
    {
        protected override IEnumerator PhysObjectCoroutine(PhysGrabObject physGrabObject)
        {
            yield return null;

            if (!physGrabObject.TryGetComponent(out Trap trap))
            {
                yield break;
            }

            // Reads Duration without a check, so trap drops need HasDuration left true.
            var duration = Duration.Value;

            trap.triggerOnTimer = true;

            if (trap.TryGetComponent(out SyncedEventTimer timer))
            {
                timer.timerMin = duration;
                timer.timerMax = duration;
            }

            trap.TrapActivateSync();
        }
    }
}
