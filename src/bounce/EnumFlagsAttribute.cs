/*
 * Empty Unity property attribute used as a marker on fields.
 */
using UnityEngine;

namespace bounce {
	public class EnumFlagsAttribute : PropertyAttribute {
		public EnumFlagsAttribute () {
		}
	}
}
