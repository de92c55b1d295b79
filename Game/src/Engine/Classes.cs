/*
 * Builds a registry of the types found in the managed files next to the running executable and
 * exposes filtered views of it. Init scans each matching file through reflection-only loading and
 * records every type. It also notes which modules hold UI templates or entity types, and collects
 * the public parameterless constructors of types carrying the given attribute. It then rewrites
 * two text files so a marked line is repeated once per noted module, and finally stores the types
 * sorted by full name. The GetByBase methods only read that stored list, so Init must run before
 * any of them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.IO;
using System.Diagnostics;

namespace Engine
{
	public static class Classes
	{
		/// <summary>
		/// Sorted read-only list of every scanned type, held as object and cast on each use; it
		/// stays null until Init assigns it.
		/// </summary>
		static object allTypes;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static Classes()
		{
		}

		/// <summary>
		/// Gets a list of types by their base class.
		/// </summary>
		/// <param name="baseClass">The base class.</param>
		/// <returns>The list of types.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ReadOnlyCollection<Type> GetByBase(Type baseClass)
		{
			return GetByBaseInternal(baseClass, false, false);
		}

		/// <summary>
		/// Gets a list of types by including their base class.
		/// </summary>
		/// <param name="baseClass">The base class.</param>
		/// <returns>The list of types.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ReadOnlyCollection<Type> GetByBaseIncludeBaseClass(Type baseClass)
		{
			return GetByBaseInternal(baseClass, true, false);
		}

		/// <summary>
		/// Gets a list of types by including the abstract class.
		/// </summary>
		/// <param name="baseClass">The base class.</param>
		/// <returns>The list of types.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ReadOnlyCollection<Type> GetByBaseIncludeAbstract(Type baseClass)
		{
			return GetByBaseInternal(baseClass, false, true);
		}

		/// <summary>
		/// Gets a list of types by including their base class and abstract class.
		/// </summary>
		/// <param name="baseClass">The base class.</param>
		/// <returns>The list of types.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ReadOnlyCollection<Type> GetByBaseIncludeBaseClassAndAbstract(Type baseClass)
		{
			return GetByBaseInternal(baseClass, true, true);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static ReadOnlyCollection<Type> GetByBaseInternal(Type baseClass, bool includeBaseClass, bool includeAbstract)
		{
			// Shortcut: with no real base class and both flags set, nothing would be filtered out,
			// so the whole stored list is returned.
			if ((baseClass == null || baseClass == typeof(Object)) && (includeBaseClass == true && includeAbstract == true))
				return (ReadOnlyCollection<Type>)allTypes;

			List<Type> result = new List<Type>();
			foreach (Type type in (ReadOnlyCollection<Type>)allTypes)
			{
				// Example: for baseClass Entity with both flags false, Entity itself and abstract
				// subclasses are dropped and only concrete subclasses remain.
				if (type.IsSubclassOf(baseClass) || (type == baseClass && includeBaseClass != false))
				{
					if (type.IsAbstract == false || includeAbstract != false)
						result.Add(type);
				}
			}
			return result.AsReadOnly();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static Assembly OnReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
		{
			return (Assembly)LoadAssemblyByName(GetResolveName(args));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<ConstructorInfo> Init(Type initializableAttribute)
		{
			// Dependencies of reflection-only assemblies are not found automatically, so this
			// handler loads them by name while the scan runs; it is removed again before
			// returning.
			AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(OnReflectionOnlyAssemblyResolve);

			List<Type> types = new List<Type>();
			List<string> templateModules = new List<string>();
			List<string> entityModules = new List<string>();
			List<ConstructorInfo> constructors = new List<ConstructorInfo>();
			Assembly loadedAssembly = null;

			string[] searchPatterns = new string[] { StringCodec.DecodeBase64Unicode(""), StringCodec.DecodeBase64Unicode("") };
			foreach (string pattern in searchPatterns)
			{
				// Only the top level of the executable's own directory is searched.
				string[] files = Directory.GetFiles(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), pattern, SearchOption.TopDirectoryOnly);
				foreach (string file in files)
				{
					// A failure anywhere in a file, such as a non-managed file, is swallowed and
					// the rest of that file is skipped, but types already added from it stay in
					// the list.
					try
					{
						if (!file.EndsWith(StringCodec.DecodeBase64Unicode("")))
						{
							foreach (Module module in Assembly.ReflectionOnlyLoadFrom(file).GetModules(false))
							{
								Module loadedModule = null;
								bool hasTemplates = false;
								bool hasEntities = false;

								foreach (Type type in module.GetTypes())
								{
									types.Add(type);

									// Once a module is known to hold templates, its remaining
									// types skip this attribute check.
									if (!hasTemplates)
									{
										foreach (CustomAttributeData attribute in CustomAttributeData.GetCustomAttributes(type))
										{
											// Reflection-only attributes cannot be compared as
											// types, so their text form is matched against the
											// attribute type name wrapped in a decoded prefix and
											// suffix.
											if (attribute.ToString() == StringCodec.DecodeBase64Unicode("WwA=") + typeof(Engine.UISystem.BaseTemplateAttribute).ToString() + StringCodec.DecodeBase64Unicode("KAApAF0A"))
											{
												hasTemplates = true;
												break;
											}
										}
									}

									if (!hasEntities)
									{
										// Walks the whole base chain, comparing names because
										// reflection-only types never equal the runtime Entity
										// types.
										for (Type baseType = type.BaseType; baseType != typeof(object) && baseType != null; baseType = baseType.BaseType)
										{
											if (baseType.ToString() == typeof(Engine.EntitySystem.Entity).ToString() || baseType.ToString() == typeof(Engine.EntitySystem.EntityExtendedProperties).ToString())
											{
												hasEntities = true;
												break;
											}
										}
									}

									if (initializableAttribute != null)
									{
										foreach (CustomAttributeData attribute in CustomAttributeData.GetCustomAttributes(type))
										{
											if (attribute.ToString() == StringCodec.DecodeBase64Unicode("WwA=") + initializableAttribute.ToString() + StringCodec.DecodeBase64Unicode("KAApAF0A"))
											{
												// Reflection-only types cannot be instantiated, so
												// the file is also loaded for execution; the loaded
												// assembly and module are reused while consecutive
												// matches come from the same ones.
												if (loadedAssembly == null || type.Assembly.ToString() != loadedAssembly.ToString())
													loadedAssembly = Assembly.LoadFile(file);
												if (loadedModule == null || module.ToString() != loadedModule.ToString())
													loadedModule = loadedAssembly.GetModule(module.Name);

												ConstructorInfo constructor = loadedModule.GetType(type.FullName).GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
												if (constructor != null)
													constructors.Add(constructor);
												// Only the first matching attribute counts for each
												// type.
												break;
											}
										}
									}
								}

								if (hasTemplates)
									templateModules.Add(module.Name);
								if (hasEntities)
									entityModules.Add(module.Name);
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}

			// Each noted module list is paired with the path of the text file it is written into.
			KeyValuePair<List<string>, string>[] moduleLists = new KeyValuePair<List<string>, string>[]
			{
				new KeyValuePair<List<string>, string>(templateModules, StringCodec.DecodeBase64Unicode("")),
				new KeyValuePair<List<string>, string>(entityModules, StringCodec.DecodeBase64Unicode(""))
			};
			foreach (KeyValuePair<List<string>, string> pair in moduleLists)
			{
				string text = null;
				using (Stream stream = Engine.FileSystem.VirtualFile.Open(pair.Value.Replace(StringCodec.DecodeBase64Unicode(""), StringCodec.DecodeBase64Unicode(""))))
				{
					using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.Default))
					{
						text = reader.ReadToEnd();
					}
				}

				// The text is expected to contain the marker on a line that both a carriage return
				// and a line feed follow.
				int index = text.IndexOf(StringCodec.DecodeBase64Unicode("ewBNAG8AZAB1AGwAZQBzAH0A"));
				// Cuts out the whole marker line: it ends at the nearer following CR or LF and
				// starts after the later preceding one; with no preceding break, the -1 plus 1
				// starts it at index 0.
				string line = text.Substring(0, Math.Min(text.IndexOf('\r', index), text.IndexOf('\n', index))).Substring(Math.Max(text.LastIndexOf('\r', index), text.LastIndexOf('\n', index)) + 1);

				string lines = "";
				// Each module name gets its own copy of the line with the marker replaced; an
				// empty list leaves lines empty, which removes the marker line.
				foreach (string moduleName in pair.Key)
					lines = lines + line.Replace(StringCodec.DecodeBase64Unicode("ewBNAG8AZAB1AGwAZQBzAH0A"), moduleName) + StringCodec.DecodeBase64Unicode("DQAKAA==");

				// Trimming the separator characters from both ends keeps the last copy from adding
				// a second line break after the original one.
				text = text.Replace(line, lines.Trim(StringCodec.DecodeBase64Unicode("DQAKAA==").ToCharArray()));
				// The result is written under the unmodified path, not the adjusted one used for
				// reading.
				global::RamArchive.RamArchive.Write(pair.Value, text);
			}

			// Sorting uses string.CompareTo on full names, which is culture-sensitive.
			types.Sort(CompareTypesByName);
			allTypes = types.AsReadOnly();

			AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= new ResolveEventHandler(OnReflectionOnlyAssemblyResolve);
			return constructors;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static int CompareTypesByName(Type first, Type second)
		{
			// Types are ordered by their namespace-qualified names.
			return CompareNames(first.FullName, second.FullName);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetResolveName(object args)
		{
			// Extracts the requested assembly name from the resolve event arguments.
			return ((ResolveEventArgs)args).Name;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object LoadAssemblyByName(object name)
		{
			// Loads the named assembly for inspection only, matching how the scanned files were
			// loaded.
			return Assembly.ReflectionOnlyLoad((string)name);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int CompareNames(object first, object second)
		{
			// Both arguments must be strings; the cast fails otherwise.
			return ((string)first).CompareTo((string)second);
		}
	}
}
