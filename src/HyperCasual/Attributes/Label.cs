/*
 * Unity property attribute that holds one string, taken from its constructor argument.
 */
using UnityEngine;

namespace HyperCasual.Attributes
{
	public class Label : PropertyAttribute
	{
		public string label;
		public Label(string label) {
			this.label = label;
		}
	}
}
