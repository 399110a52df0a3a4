/*
 * Declares an internal sealed attribute that can be placed on classes, constructors, delegates,
 * enums, events, fields, interfaces, methods, properties and structs. It is excluded from code
 * coverage and carries two public boolean flags, AllMembers and Conditional, with no behavior of
 * its own.
 */
using System;
namespace DALSALIA.RefitInternalGenerated {
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Collections.Concurrent;
    using Newtonsoft.Json;
    using Refit;
    
    
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage()]
    [System.AttributeUsageAttribute(((System.AttributeTargets)((((((((((System.AttributeTargets.Class | System.AttributeTargets.Constructor) 
                    | System.AttributeTargets.Delegate) 
                    | System.AttributeTargets.Enum) 
                    | System.AttributeTargets.Event) 
                    | System.AttributeTargets.Field) 
                    | System.AttributeTargets.Interface) 
                    | System.AttributeTargets.Method) 
                    | System.AttributeTargets.Property) 
                    | System.AttributeTargets.Struct))))]
    internal sealed class PreserveAttribute : System.Attribute {
        
        public bool AllMembers;
        
        public bool Conditional;
    }
}
