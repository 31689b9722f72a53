/*
 * Composite condition that holds when at least one non-null child holds. Enumerable.Any stops at
 * the first true child, so later children are not asked, and an empty list is never satisfied.
 */
using System.Collections.Generic;
using System.Linq;

namespace HyperCasual.Conditions
{
    public class AnyCondition : Condition
    {
        private List<Condition> conditions = new List<Condition>();

        public AnyCondition(params Condition[] conditions)
        {
            this.conditions = new List<Condition>(conditions)
                .Where(c => c != null)
                .ToList();
        }

        public override bool IsSatisfied()
        {
            return conditions.Any(c => c.IsSatisfied());
        }

        public override string ToString()
        {
            List<string> conditionStr = new List<string>();
            foreach (var condition in conditions)
            {
                conditionStr.Add(condition.ToString());
            }
            // Produces text such as [AnyCondition(x,y)] from each child's ToString.
            return string.Format("[{0}({1})]", "AnyCondition", string.Join(",", conditionStr.ToArray()));
        }
    }
}
