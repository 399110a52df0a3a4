/*
 * Sealed attribute class whose only content is two public boolean flags.
 */
using System;

namespace Android.Runtime {
	public sealed class PreserveAttribute : Attribute {

		public bool AllMembers;
		public bool Conditional;
	}
}
