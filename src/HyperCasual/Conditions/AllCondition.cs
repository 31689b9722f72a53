/*
 * Composite condition that holds only when every non-null child holds. Enumerable.All stops at the
 * first false child, and an empty list counts as satisfied.
 */
using System.Collections.Generic;
using System.Linq;

namespace HyperCasual.Conditions
{
    public class AllCondition : Condition
    {
        private List<Condition> conditions = new List<Condition>();

        /// <summary>
        /// Null entries are filtered out, so AllCondition(a, null) behaves like AllCondition(a).
        /// Passing a null array throws in the List constructor.
        /// </summary>
        public AllCondition(params Condition[] conditions)
        {
            this.conditions = new List<Condition>(conditions)
            .Where(c => c != null)
            .ToList();
        }

        public override bool IsSatisfied()
        {
            return conditions.All(c => c.IsSatisfied());
        }

        public override string ToString()
        {
            List<string> conditionStr=new List<string>();
            foreach (var condition in conditions)
            {
                conditionStr.Add(condition.ToString());
            }
            return string.Format("[{0}({1})]","AllCondition",string.Join(",", conditionStr.ToArray()));
        }
    }
}
