/*
 * Lets a string file-name property be edited through a modal browse step in a property grid, with
 * the choices limited to the extensions declared on that property. EditValue reads the
 * ExtensionAttribute instances on the edited property and stores them in an ExtensionFilter. It
 * then passes the filter's MatchesExtension as the predicate to
 * ResourceUtils.DoUITypeEditorEditValueDelegate. The filter's attributes field is the only state
 * the two share, and it must be assigned before the predicate runs.
 */
using System;
using System.Reflection;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using Engine.Utils;

namespace System.ComponentModel
{
	public class FileBrowsingEditor : UITypeEditor
	{
		/// <summary>
		/// Marks a property with the extensions its file names may carry; the array given to the
		/// constructor is stored and returned by Extensions without copying.
		/// </summary>
		[AttributeUsage(AttributeTargets.Property)]
		public class ExtensionAttribute : Attribute
		{
			private readonly object extensions;

			public ExtensionAttribute(params string[] extensions)
			{
				this.extensions = extensions;
			}

			public string[] Extensions
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return (string[])this.extensions;
				}
			}
		}

		private sealed class ExtensionFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public ExtensionFilter()
			{
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool MatchesExtension(string fileName)
			{
				// Each attribute contributes all of its extensions; with no attributes the loop
				// never runs and every name is rejected.
				object[] extensionAttributes = (object[])this.attributes;
				for (int i = 0; i < extensionAttributes.Length; i++)
				{
					FileBrowsingEditor.ExtensionAttribute extensionAttribute = (FileBrowsingEditor.ExtensionAttribute)extensionAttributes[i];
					string[] extensions = (string[])GetExtensions(extensionAttribute);
					for (int j = 0; j < extensions.Length; j++)
					{
						string extension = extensions[j];
						// A non-empty name matches when it ends with the decoded text followed by
						// the extension; string.EndsWith here compares with the current culture
						// and is case-sensitive.
						if (NotEqual(fileName, ""))
						{
							if (EndsWithText(fileName, ConcatStrings(TextCodec.DecodeBase64Text("LgA="), extension)))
							{
								return true;
							}
						}
						else if (AreEqual(extension, ""))
						{
							// An empty name is accepted only when some attribute lists an empty
							// extension.
							return true;
						}
					}
				}
				return false;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetExtensions(object attribute)
			{
				return ((FileBrowsingEditor.ExtensionAttribute)attribute).Extensions;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool NotEqual(object first, object second)
			{
				return (string)first != (string)second;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ConcatStrings(object first, object second)
			{
				return string.Concat((string)first, (string)second);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool EndsWithText(object text, object suffix)
			{
				return ((string)text).EndsWith((string)suffix);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool AreEqual(object first, object second)
			{
				return (string)first == (string)second;
			}

			/// <summary>
			/// Holds the object[] from GetCustomAttributes; MatchesExtension casts every element to
			/// ExtensionAttribute, so the array must hold only those.
			/// </summary>
			public object attributes;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FileBrowsingEditor()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			string fileName = string.Empty;
			FileBrowsingEditor.ExtensionFilter extensionFilter = new FileBrowsingEditor.ExtensionFilter();
			// The property is looked up by its name, which a display name may differ from.
			extensionFilter.attributes = FileBrowsingEditor.GetCustomAttributes(FileBrowsingEditor.GetComponentType(FileBrowsingEditor.GetPropertyDescriptor(context)).GetProperty((string)FileBrowsingEditor.GetName(FileBrowsingEditor.GetPropertyDescriptor(context))), FileBrowsingEditor.GetTypeFromHandle(typeof(FileBrowsingEditor.ExtensionAttribute).TypeHandle), false);
			// The incoming value must be a string or null, since it is cast to string; it becomes
			// the starting name for the browse step.
			fileName = (string)value;
			// A false result leaves the property at its original value; otherwise the name written
			// back through the ref argument is returned.
			if (!ResourceUtils.DoUITypeEditorEditValueDelegate("", ref fileName, new Predicate<string>(extensionFilter.MatchesExtension)))
			{
				return value;
			}
			return fileName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Modal makes the property grid show a button that opens the browse step through
			// EditValue.
			return UITypeEditorEditStyle.Modal;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPropertyDescriptor(object context)
		{
			return ((ITypeDescriptorContext)context).PropertyDescriptor;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type GetComponentType(object descriptor)
		{
			return ((PropertyDescriptor)descriptor).ComponentType;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetName(object descriptor)
		{
			return ((MemberDescriptor)descriptor).Name;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
		{
			return Type.GetTypeFromHandle(handle);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCustomAttributes(object member, Type attributeType, bool inherit)
		{
			return ((MemberInfo)member).GetCustomAttributes(attributeType, inherit);
		}
	}
}
