/*
 * Marks a class as a UI template; Classes.Init matches this attribute's name to record modules
 * containing templates.
 */
using System;

namespace Engine.UISystem
{
	/// <summary>
	/// Defines the <see cref="BaseTemplate"/>.
	/// </summary>
	[AttributeUsage( AttributeTargets.Class )]
	public class BaseTemplateAttribute : Attribute
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BaseTemplateAttribute()
		{
		}
	}
}
