/*
 * Declares an internal stand-alone SupportedOSPlatformAttribute so platform annotations can be
 * written in this assembly.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;
using Android.Runtime;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace System.Runtime.Versioning {
	/// <summary>
	/// Conditional on a symbol named NEVER, so uses of the attribute are dropped unless that symbol
	/// is defined; multiple uses are allowed on each target, and it is not inherited.
	/// </summary>
	[System.Diagnostics.ConditionalAttribute ("NEVER")]
	[System.AttributeUsageAttribute ((System.AttributeTargets) (System.AttributeTargets.Assembly | System.AttributeTargets.Module | System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Constructor | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Event), Inherited=false, AllowMultiple=true)]
	sealed class SupportedOSPlatformAttribute : Attribute {
		public SupportedOSPlatformAttribute (string platformName) {}
	}
}
