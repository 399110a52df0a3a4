/*
 * Declares a Preserve attribute that carries two flags, AllMembers and Conditional, and can be
 * placed on types and members of nearly every kind; it holds no logic, and compiler warnings are
 * turned off around it.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;


namespace DALSALIA.Droid.RefitInternalGenerated {
    #pragma warning disable
    [AttributeUsage (AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    [ExcludeFromCodeCoverage]
    sealed class PreserveAttribute : Attribute {
      public bool AllMembers;
      public bool Conditional;
    }
    #pragma warning restore
}
