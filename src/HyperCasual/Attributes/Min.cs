/*
 * Unity property attribute holding one float, min, which the parameterless constructor sets to 0
 * and the other constructor takes from its argument.
 */
using UnityEngine;

namespace HyperCasual.Attributes
{
    public class Min : PropertyAttribute
    {
        public float min;

        public Min()
        {
            min = 0;
        }

        public Min(float min)
        {
            this.min = min;
        }
    }
}
