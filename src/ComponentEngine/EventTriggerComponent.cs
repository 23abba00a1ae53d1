/*
 * Fires an event when a matching unit comes within a horizontal radius of the event's position.
 * Init parses a camp, type and small-type filter and fills a unit-to-GameObject map with matching
 * units already in the scene. Scene callbacks for added, removed and dead units keep that map
 * current. On each fixed update, while the event is active, ground-plane distances are checked and
 * Trigger is called on the first unit in range.
 */
namespace ComponentEngine
{
    using System.Collections.Generic;
    using UnityEngine;

    public sealed class EventTriggerComponent : DomeComponent, DomeInterface,
        DomeSceneUnitAddedEvent, DomeSceneUnitRemovedEvent, DomeSceneUnitDiedEvent, DomeSceneFixedUpdateEvent,
        DomeUnitAddedEvent, DomeUnitRemovedEvent, DomeUnitDiedEvent
    {
        /// <summary>
        /// Holds matching units and their root objects; only this map is scanned for proximity.
        /// </summary>
        private Dictionary<DomeUnitCore, GameObject> Trigger = new Dictionary<DomeUnitCore, GameObject>();
        /// <summary>
        /// A value of -1 matches any small type.
        /// </summary>
        private int triggerSType = -1;
        private float triggerRadius;
        private EUnitType triggerType;
        /// <summary>
        /// Stays 0 when no filter is given.
        /// </summary>
        private byte triggerCamp;
        private EventCore eventCore;
        public EventTriggerComponent()
        {
        }

        /// <summary>
        /// The filter reads "camp|type|smallType", and later fields are optional; "2|3" matches
        /// camp 2 units of type 3 with any small type. Empty or "-1" keeps the radius but skips
        /// parsing and seeding, and a non-numeric field makes Parse throw.
        /// </summary>
        public void Init(string parm, float radius)
        {
            triggerRadius = radius;
            if (parm == string.Empty || parm == "-1")
                return;
            string[] strParm = parm.Split('|');

            if (strParm == null || strParm.Length < 1)
                return;

            triggerCamp = byte.Parse(strParm[0]);
            if (strParm.Length > 1)
            {
                triggerType = (EUnitType)int.Parse(strParm[1]);
            }
            if (strParm.Length > 2)
            {
                triggerSType = int.Parse(strParm[2]);
            }
            // Seeds the map from units already present, skipping the event's own entity; units
            // that arrive later come in through UnitAdded.
            Dictionary<int, DomeComponentManager>.ValueCollection allUnits = DomeSceneCore.Instance.GetAllUnits();
            if (allUnits != null && allUnits.Count > 0)
            {
                foreach (DomeComponentManager data in allUnits)
                {
                    if (data == Entity)
                        continue;
                    if (data is DomeUnitCore)
                    {
                        AddUnit((DomeUnitCore)data);
                    }
                }
            }
        }

        public override void Activated()
        {
            // Entity has to be an EventCore, or this cast throws.
            eventCore = (EventCore)Entity;
            DomeComponentMeta.RegistryObject(this);
        }

        public override void Deactivated()
        {
            DomeComponentMeta.UnRegistryObject(this);
        }

        private void AddUnit(DomeUnitCore unit)
        {
            if (unit.bCamp != triggerCamp)
                return;
            // A type of EUT_NONE means any type, and a small type of -1 means any small type.
            if (triggerType != EUnitType.EUT_NONE && unit.uType != triggerType)
                return;
            if (triggerSType != -1 && unit.iSmallType != triggerSType)
                return;
            // Adding a unit again only updates the stored GameObject.
            if (!Trigger.ContainsKey(unit))
            {
                Trigger.Add(unit, unit.BaseGameObject);
            }
            else
            {
                Trigger[unit] = unit.BaseGameObject;
            }
        }

        private void RemoveUnit(DomeUnitCore unit)
        {
            if (Trigger.ContainsKey(unit))
            {
                Trigger.Remove(unit);
            }
        }

        public void UnitRemoved(DomeUnitCore unit, DomeSceneCore scene)
        {
            if (unit == null)
            {
                return;
            }
            RemoveUnit(unit);
        }

        public void UnitAdded(DomeUnitCore unit, DomeSceneCore scene)
        {
            AddUnit(unit);
        }

        public void UnitDied(DomeUnitCore unit, DomeSceneCore scene)
        {
            if (unit == null)
            {
                return;
            }
            RemoveUnit(unit);
        }

        public void FixedUpdated(DomeSceneCore scene)
        {
            // Checks only while the event is active and has a transform.
            if (eventCore.Transform == null || eventCore.iState != EEventStatus.EActive)
                return;
            Vector3 eventPos = eventCore.Transform.position;

            Vector3 offset;
            foreach (KeyValuePair<DomeUnitCore, GameObject> unit in Trigger)
            {
                // Units whose object is gone are skipped but remain in the map.
                if (unit.Value == null)
                    continue;
                offset = eventPos - unit.Value.transform.position;
                // Height is ignored: offsets of 3 and 4 on x and z give 25, which is inside a
                // radius of 5 because 25 <= 25.
                offset.y = 0;
                if (offset.sqrMagnitude <= triggerRadius * triggerRadius)
                {
                    eventCore.Trigger();
                    // Stops at the first hit, so Trigger runs at most once per fixed step.
                    break;
                }
            }
        }
    }
}
