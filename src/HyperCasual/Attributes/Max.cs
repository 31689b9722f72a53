/*
 * Unity property attribute holding one float, max, which the parameterless constructor sets to 0
 * and the other constructor takes from its argument.
 */
using UnityEngine;

namespace HyperCasual.Attributes
{
    public class Max : PropertyAttribute
    {
        public float max;

        public Max()
        {
            max = 0;
        }

        public Max(float max)
        {
            this.max = max;
        }
    }
}
