namespace ComponentEngine
{
    /// <summary>
    /// 副本条件: a dungeon objective (or, with Type + 100, a way to fail). It is met after iCount
    /// checks of its type whose first value reaches fValue: at least fValue for the HP
    /// condition, equal to it (a skill or unit id) for the others; an fValue of 0 takes any
    /// check. Then conditionDone is called, once.
    /// </summary>
    public class BaseCondition
    {
        public EConditionType Type;
        public bool EndFubenWhenDone;
        public ConditionDone conditionDone;
        public double fValue;
        public int iCount = 1;

        private int iCurrCount;
        private bool isDone;

        public void Check(double[] parm)
        {
            if (isDone)
                return;
            if (fValue != 0 && parm != null && parm.Length > 0)
            {
                bool meet = (int)Type % 100 == (int)EConditionType.EHpMoreThan ? parm[0] >= fValue : parm[0] == fValue;
                if (!meet)
                    return;
            }
            if (++iCurrCount < iCount)
                return;
            isDone = true;
            if (conditionDone != null)
                conditionDone(this);
        }

        public void Reset()
        {
            iCurrCount = 0;
            isDone = false;
        }
    }
}
