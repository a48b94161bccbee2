/*
 * Declares the attribute the compiler needs in order to mark extension methods.
 */
using System;

namespace System.Runtime.CompilerServices {
	public class ExtensionAttribute : Attribute {}
}
