/*
 * Abstract base whose IsSatisfied result AllCondition and AnyCondition combine.
 */
namespace HyperCasual.Conditions
{
    public abstract class Condition
    {
        protected Condition()
        {
        }

        public abstract bool IsSatisfied();
    }
}
