/*
 * Tracks one object's timed restriction records in two interval trees, one for affairs and one for
 * actions, each record carrying type bits, masks of types it squeezes or respects, and an active
 * flag. An attach is refused when a respected record overlaps it; otherwise a record that started
 * in the past may be shortened by blockers, and active records at the current time that it
 * squeezes are removed and returned in caller lists. The caller then hands those lists, with the
 * same time, to AttachSqueezedAffairs or AttachSqueezedActions, which put them back inactive and
 * truncated. Queries and tests look only at active records.
 */
using System;
using System.Collections.Generic;

namespace ComponentEngine
{
    // 限制单位时间内轻量级事件YarnData的数量
    // 只考虑一个对象本身的行为，不考虑和外部对象的交互（比如碰撞）
    // 用两个IntervalTree表示，affairs表示对该对象产生限制的YarnData，actions表示该对象产生行为限制的YarnData
    public class YarnFabric
    {
        /// <summary>
        /// Finished records stay in the tree with active cleared, so every query below filters on
        /// active instead of relying on removal.
        /// </summary>
        public IntervalTree<uint, YarnData> affairs_;

        public IntervalTree<uint, YarnData> actions_;

        public YarnFabric()
        {
            affairs_ = new IntervalTree<uint, YarnData>();
            actions_ = new IntervalTree<uint, YarnData>();
        }

        public uint GetAffairStateBits(uint when)
        {
            return GetYarnStateBits(affairs_, when);
        }

        public uint GetActionStateBits(uint when)
        {
            return GetYarnStateBits(actions_, when);
        }

        public bool DetachAffair(uint low)
        {
            return DetachYarn(affairs_, low);
        }

        public bool DetachAction(uint low)
        {
            return DetachYarn(actions_, low);
        }

        /// <summary>
        /// Returns 0 and leaves both trees untouched when a respected affair overlaps spec;
        /// otherwise returns the status bits, with kAttachSqueeze added when the new affair was cut
        /// short. Both lists must be non-null whenever something can be squeezed, because matches
        /// are appended to them.
        /// </summary>
        public uint AttachAffair(ref List<KeyValuePair<Interval<uint>, YarnData>> squeezed_affairs, ref List<KeyValuePair<Interval<uint>, YarnData>> squeezed_actions, uint now, Interval<uint> spec, YarnMeta meta, int respect_group, int squeeze_group, AffairBase affair)
        {
            if (TestAffairRespects(spec, meta, respect_group))
                return 0;

            bool squeeze = false;
            EYarnAttachStatus ret = EYarnAttachStatus.kAttachSuccess;

            // 发动时已经开始, 则需要挤掉之后的事务，一切事务在起始时间都同时存在，因此只需要查看本身的行为限制状态
            if (spec.Start < now)
            {
                uint end = spec.End;
                // The query starts at 0 so blockers that began before spec.Start are found as
                // well.
                Interval<uint> interval = new Interval<uint>(0, end);
                IEnumerable<KeyValuePair<Interval<uint>, YarnData>> result = affairs_.GetIntervalsOverlappingWith(interval);
                if (result != null)
                {
                    foreach (KeyValuePair<Interval<uint>, YarnData> iter in result)
                    {
                        if (iter.Value.active && 0 != (meta.base_type & iter.Value.meta.squeeze_affairs))
                        {
                            squeeze = true;
                            // end only shrinks, capped at each blocker's start but never below
                            // spec.Start: spec [10,50] with a blocker starting at 20 gives max(10,
                            // min(20,50)) = 20, while a blocker starting at 5 gives 10, a
                            // zero-length span.
                            end = Math.Max(spec.Start, Math.Min(iter.Key.Start, end));
                        }
                    }
                }
                if (squeeze)
                {
                    ret |= EYarnAttachStatus.kAttachSqueeze;
                    spec.End = end;
                }
            }

            // 事务发动时间小于spec的结束时间，必定会挤掉现在的事务
            if (spec.End >= now)
            {
                // Squeezing is tested only at the instant now, so records that merely overlap spec
                // elsewhere are left alone.
                Interval<uint> now_interval = new Interval<uint>(now, now);
                // Keys are collected and deleted after each loop so the tree is not changed while
                // its overlap result is being enumerated.
                List<Interval<uint>> iterators = new List<Interval<uint>>();
                IEnumerable<KeyValuePair<Interval<uint>, YarnData>> result = affairs_.GetIntervalsOverlappingWith(now_interval);
                if (result != null)
                {
                    foreach (KeyValuePair<Interval<uint>, YarnData> iter in result)
                    {
                        if (iter.Value.active)
                        {
                            // A positive squeeze_group also squeezes affairs of the same group,
                            // even without a matching mask bit.
                            if (0 != (meta.squeeze_affairs & iter.Value.meta.base_type) ||
                                (squeeze_group > 0 && squeeze_group == iter.Value.squeeze_group))
                            {
                                // AttachSqueezedAffairs later re-adds such pairs as inactive
                                // records ending at now; until then they are absent from the tree.
                                squeezed_affairs.Add(iter);
                                iterators.Add(iter.Key);

                            }
                        }
                    }
                    foreach (Interval<uint> i in iterators)
                        affairs_.Delete(i);
                    iterators.Clear();
                }
                // Actions are squeezed by the squeeze_actions mask alone; group numbers play no
                // part for them.
                result = actions_.GetIntervalsOverlappingWith(now_interval);
                if (result != null)
                {
                    foreach (KeyValuePair<Interval<uint>, YarnData> iter in result)
                    {
                        if (iter.Value.active && 0 != (meta.squeeze_actions & iter.Value.meta.base_type))
                        {
                            squeezed_actions.Add(iter);
                            iterators.Add(iter.Key);
                        }
                    }
                    foreach (Interval<uint> i in iterators)
                        actions_.Delete(i);
                    iterators.Clear();
                }

            }

            // The record stays active only if it was not cut short and still reaches now;
            // otherwise it is stored inactive, kept in the tree but ignored by state bits, respect
            // tests and later squeezes.
            if (!squeeze && spec.End >= now)
            {
                affairs_.Add(spec.Start, spec.End, new YarnData(meta, respect_group, squeeze_group, affair));
            }
            else
            {
                affairs_.Add(spec.Start, spec.End, new YarnData(meta, respect_group, squeeze_group, affair, false));
            }

            return (uint)ret;
        }

        /// <summary>
        /// Same flow as AttachAffair, except respects and past-start blockers are checked in both
        /// trees, only actions are removed at now, and both group numbers are stored as 0.
        /// </summary>
        public uint AttachAction(ref List<KeyValuePair<Interval<uint>, YarnData>> squeezed_actions, uint now, Interval<uint> spec, YarnMeta meta, ActionBase action)
        {
            if (TestActionRespects(spec, meta))
                return 0;

            bool squeeze = false;
            EYarnAttachStatus ret = EYarnAttachStatus.kAttachSuccess;

            // 发动时已经开始, 则需要挤掉之后的事务，一切事务在起始时间都已经存在，因此只需要查看本身的行为限制状态
            if (spec.Start < now)
            {
                uint end = spec.End;
                Interval<uint> interval = new Interval<uint>(0, end);
                IEnumerable<KeyValuePair<Interval<uint>, YarnData>> result = affairs_.GetIntervalsOverlappingWith(interval);
                if (result != null)
                {
                    foreach (KeyValuePair<Interval<uint>, YarnData> iter in result)
                    {
                        if (iter.Value.active && 0 != (meta.base_type & iter.Value.meta.squeeze_affairs))
                        {
                            squeeze = true;
                            end = Math.Max(spec.Start, Math.Min(iter.Key.Start, end));
                        }
                    }
                }

                // A past-start action is also shortened by active actions whose squeeze_actions
                // mask covers its type, with the same capping rule as for affairs.
                result = actions_.GetIntervalsOverlappingWith(interval);
                if (result != null)
                {
                    foreach (KeyValuePair<Interval<uint>, YarnData> iter in result)
                    {
                        if (iter.Value.active && 0 != (meta.base_type & iter.Value.meta.squeeze_actions))
                        {
                            squeeze = true;
                            end = Math.Max(spec.Start, Math.Min(iter.Key.Start, end));
                        }
                    }
                }
                if (squeeze)
                {
                    ret |= EYarnAttachStatus.kAttachSqueeze;
                    spec.End = end;
                }
            }

            // 事务发动时间小于spec的结束时间，必定会挤掉现在的事务
            if (spec.End >= now)
            {
                Interval<uint> now_interval = new Interval<uint>(now, now);
                List<Interval<uint>> iterators = new List<Interval<uint>>();
                //查询actions
                IEnumerable<KeyValuePair<Interval<uint>, YarnData>> result = actions_.GetIntervalsOverlappingWith(now_interval);
                if (result != null)
                {
                    foreach (KeyValuePair<Interval<uint>, YarnData> iter in result)
                    {
                        if (iter.Value.active && 0 != (meta.squeeze_actions & iter.Value.meta.base_type))
                        {
                            squeezed_actions.Add(iter);
                            iterators.Add(iter.Key);
                        }

                    }
                }
                foreach (Interval<uint> i in iterators)
                {
                    actions_.Delete(i);
                }
                iterators.Clear();
            }

            // 是否需要添加这个YarnData
            if (!squeeze && spec.End >= now)
            {
                actions_.Add(spec.Start, spec.End, new YarnData(meta, 0, 0, action));
            }
            else
            {
                actions_.Add(spec.Start, spec.End, new YarnData(meta, 0, 0, action, false));
            }
            return (uint)ret;
        }

        /// <summary>
        /// True when any active affair overlapping spec has a base_type bit in
        /// meta.respect_affairs, or shares a negative respect_group: -2 matches a record stored
        /// with -2, while a group of 0 or above never matches by group.
        /// </summary>
        public bool TestAffairRespects(Interval<uint> spec, YarnMeta meta, int respect_group)
        {
            Interval<uint> interval = new Interval<uint>(spec.Start, spec.End);
            IEnumerable<KeyValuePair<Interval<uint>, YarnData>> result = affairs_.GetIntervalsOverlappingWith(interval);
            if (result != null)
            {
                foreach (KeyValuePair<Interval<uint>, YarnData> iter in result)
                {
                    if (iter.Value.active)
                    {
                        if (0 != (meta.respect_affairs & iter.Value.meta.base_type) ||
                            (respect_group < 0 && respect_group == iter.Value.respect_group))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same test without groups: affairs are checked against respect_affairs and actions
        /// against respect_actions, and any single hit blocks the attach.
        /// </summary>
        public bool TestActionRespects(Interval<uint> spec, YarnMeta meta)
        {
            Interval<uint> interval = new Interval<uint>(spec.Start, spec.End);
            IEnumerable<KeyValuePair<Interval<uint>, YarnData>> result = affairs_.GetIntervalsOverlappingWith(interval);
            if (result != null)
            {
                foreach (KeyValuePair<Interval<uint>, YarnData> iter in result)
                {
                    if (iter.Value.active)
                    {
                        if (0 != (meta.respect_affairs & iter.Value.meta.base_type))
                            return true;
                    }
                }
            }

            result = actions_.GetIntervalsOverlappingWith(interval);
            if (result != null)
            {
                foreach (KeyValuePair<Interval<uint>, YarnData> iter in result)
                {
                    if (iter.Value.active)
                    {
                        if (0 != (meta.respect_actions & iter.Value.meta.base_type))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each squeezed record is marked inactive and re-added from its original start to now, so
        /// [20,80] squeezed at 35 becomes an inactive [20,35]; now should be the time given to the
        /// attach that filled the list, since it becomes the new end. The list is cleared
        /// afterwards so it can be reused.
        /// </summary>
        public void AttachSqueezedAffairs(List<KeyValuePair<Interval<uint>, YarnData>> squeezed_affairs, uint now)
        {
            if (squeezed_affairs == null)
                return;

            foreach (KeyValuePair<Interval<uint>, YarnData> squeezed in squeezed_affairs)
            {
                squeezed.Value.active = false;
                affairs_.Add(squeezed.Key.Start, now, squeezed.Value);
            }
            squeezed_affairs.Clear();
        }

        /// <summary>
        /// Counterpart of AttachSqueezedAffairs for the actions tree.
        /// </summary>
        public void AttachSqueezedActions(List<KeyValuePair<Interval<uint>, YarnData>> squeezed_actions, uint now)
        {
            if (squeezed_actions == null)
                return;

            foreach (KeyValuePair<Interval<uint>, YarnData> squeezed in squeezed_actions)
            {
                squeezed.Value.active = false;
                actions_.Add(squeezed.Key.Start, now, squeezed.Value);
            }
            squeezed_actions.Clear();
        }

        /// <summary>
        /// Finds the record whose userdata is the same object as affair among records overlapping
        /// [low, uint.MaxValue] and ends it early: an active one is replaced by an inactive copy
        /// over [low, min(end, now)], so [10,50] at now 30 becomes [10,30] and at now 60 stays
        /// [10,50]. Only the first match in enumeration order is examined; if it is already
        /// inactive the result is false.
        /// </summary>
        public bool SqueezeAffair(uint low, uint now, AffairBase affair)
        {
            Interval<uint> interval = new Interval<uint>(low, uint.MaxValue);
            IEnumerable<KeyValuePair<Interval<uint>, YarnData>> result = affairs_.GetIntervalsOverlappingWith(interval);
            if (result != null)
            {
                foreach (KeyValuePair<Interval<uint>, YarnData> iter in result)
                {
                    if (iter.Value.userdata == affair)
                    {
                        if (iter.Value.active)
                        {
                            affairs_.Delete(iter.Key);
                            affairs_.Add(low, Math.Min(iter.Key.End, now), new YarnData(iter.Value.meta, iter.Value.respect_group, iter.Value.squeeze_group, affair, false));
                            // Returning straight after the delete and add avoids enumerating
                            // further over a tree that was just changed.
                            return true;
                        }
                        return false;
                    }
                }
            }
            return false;
        }

        public bool SqueezeAction(uint low, uint now, ActionBase action)
        {
            Interval<uint> interval = new Interval<uint>(low, uint.MaxValue);
            IEnumerable<KeyValuePair<Interval<uint>, YarnData>> result = actions_.GetIntervalsOverlappingWith(interval);
            if (result != null)
            {
                foreach (KeyValuePair<Interval<uint>, YarnData> iter in result)
                {
                    if (iter.Value.userdata == action)
                    {
                        if (iter.Value.active)
                        {
                            actions_.Delete(iter.Key);
                            actions_.Add(low, Math.Min(iter.Key.End, now), new YarnData(iter.Value.meta, iter.Value.respect_group, iter.Value.squeeze_group, action, false));
                            return true;
                        }
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike SqueezeAffair this keeps the interval at full length and only clears active on
        /// the stored object, so the record stops counting without being shortened.
        /// </summary>
        public bool FinishAffair(uint low, AffairBase affair)
        {
            Interval<uint> interval = new Interval<uint>(low, uint.MaxValue);
            IEnumerable<KeyValuePair<Interval<uint>, YarnData>> result = affairs_.GetIntervalsOverlappingWith(interval);
            if (result != null)
            {
                foreach (KeyValuePair<Interval<uint>, YarnData> iter in result)
                {
                    if (iter.Value.userdata == affair)
                    {
                        if (iter.Value.active)
                        {
                            iter.Value.active = false;
                            return true;
                        }
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Action counterpart of FinishAffair, with the same first-match rule.
        /// </summary>
        public bool FinishAction(uint low, ActionBase action)
        {
            Interval<uint> interval = new Interval<uint>(low, uint.MaxValue);
            IEnumerable<KeyValuePair<Interval<uint>, YarnData>> result = actions_.GetIntervalsOverlappingWith(interval);
            if (result != null)
            {
                foreach (KeyValuePair<Interval<uint>, YarnData> iter in result)
                {
                    if (iter.Value.userdata == action)
                    {
                        if (iter.Value.active)
                        {
                            iter.Value.active = false;
                            return true;
                        }
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// ORs base_type over every active record overlapping the instant when: active records of
        /// types 0x1 and 0x4 give 0x5, inactive ones add nothing, and no overlap gives 0.
        /// </summary>
        private uint GetYarnStateBits(IntervalTree<uint, YarnData> tree, uint when)
        {
            uint flags = 0;
            Interval<uint> interval = new Interval<uint>(when, when);
            IEnumerable<KeyValuePair<Interval<uint>, YarnData>> result = tree.GetIntervalsOverlappingWith(interval);
            if (result != null)
            {
                foreach (KeyValuePair<Interval<uint>, YarnData> iter in result)
                {
                    if (iter.Value.active)
                        flags |= iter.Value.meta.base_type;
                }
            }
            return flags;
        }

        /// <summary>
        /// Hands the tree a zero-length interval at low and returns whatever its Delete reports.
        /// </summary>
        private bool DetachYarn(IntervalTree<uint, YarnData> tree, uint low)
        {
            Interval<uint> interval = new Interval<uint>(low, low);
            return tree.Delete(interval);
        }
    }

    /// <summary>
    /// One record in either tree: meta holds the type and mask bits, and userdata the owner that
    /// the squeeze and finish methods match by reference.
    /// </summary>
    public class YarnData
    {
        public YarnMeta meta;
        public bool active;
        public int respect_group;
        public int squeeze_group;
        public object userdata;

        public YarnData(YarnMeta meta, int respect_group, int squeeze_group, object data, bool active = true)
        {
            this.respect_group = respect_group;
            this.squeeze_group = squeeze_group;
            this.meta = meta;
            this.active = active;
            userdata = data;
        }

        /// <summary>
        /// This overload leaves both groups at 0 and userdata null, so the record never matches a
        /// squeeze-group or respect-group rule.
        /// </summary>
        public YarnData(YarnMeta meta, bool active = true)
        {
            this.meta = meta;
            this.active = active;
        }
    }
}
