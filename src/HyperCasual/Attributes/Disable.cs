/*
 * Empty Unity property attribute with no data, so applying it only marks a field.
 */
using UnityEngine;

namespace HyperCasual.Attributes
{
	public class Disable : PropertyAttribute
	{
		public Disable() { }
	}
}
