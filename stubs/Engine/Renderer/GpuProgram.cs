// Engine stand-in: Engine.Renderer GPU programs as data. The stand-in compiles nothing: a program
// is its name, type, source file and entry point; the cache manager adds the programs whose source
// file is there, and the program manager finds them by name. Parameters keep what they are given.
using System;
using System.Collections.Generic;
using Engine.FileSystem;
using Engine.MathEx;

namespace Engine.Renderer
{
	public enum GpuProgramType
	{
		Vertex,
		Fragment,
	}

	public class GpuProgram
	{
		internal GpuProgram( string name, GpuProgramType programType, string sourceFile, string entryPoint )
		{
			Name = name;
			ProgramType = programType;
			SourceFile = sourceFile;
			EntryPoint = entryPoint;
		}

		public string Name { get; private set; }
		public GpuProgramType ProgramType { get; private set; }
		public string SourceFile { get; private set; }
		public string EntryPoint { get; private set; }
	}

	public class GpuProgramManager
	{
		static GpuProgramManager instance = new GpuProgramManager();
		internal Dictionary<string, GpuProgram> programs = new Dictionary<string, GpuProgram>();

		public static GpuProgramManager Instance { get { return instance; } }

		public GpuProgram GetByName( string name )
		{
			GpuProgram program;
			programs.TryGetValue( name, out program );
			return program;
		}
	}

	public class GpuProgramCacheManager
	{
		static GpuProgramCacheManager instance = new GpuProgramCacheManager();

		public static GpuProgramCacheManager Instance { get { return instance; } }

		/// <summary>The program of this name, added when its source file is there; null and the error otherwise.</summary>
		public GpuProgram AddProgram( string name, GpuProgramType programType, string sourceFile, string entryPoint, out string error )
		{
			error = null;
			GpuProgram program = GpuProgramManager.Instance.GetByName( name );
			if( program != null )
				return program;
			if( !VirtualFile.Exists( sourceFile ) )
			{
				error = string.Format( "GPU program \"{0}\": file \"{1}\" not found.", name, sourceFile );
				return null;
			}
			program = new GpuProgram( name, programType, sourceFile, entryPoint );
			GpuProgramManager.Instance.programs.Add( name, program );
			return program;
		}

		public void RemoveFromCache( GpuProgram program )
		{
			GpuProgramManager.Instance.programs.Remove( program.Name );
		}
	}

	public class GpuProgramParameters
	{
		public enum AutoConstantType
		{
			WorldMatrix,
			InverseViewMatrix,
			CameraPositionObjectSpace,
			FogParams,
			SceneDepthRange,
			Time_0_X,
		}

		Dictionary<string, object> values = new Dictionary<string, object>();

		public void SetNamedAutoConstant( string name, AutoConstantType type )
		{
			values[ name ] = type;
		}

		public void SetNamedAutoConstantFloat( string name, AutoConstantType type, float extraInfo )
		{
			values[ name ] = type;
		}

		public void SetNamedConstant( string name, Vec4 value )
		{
			values[ name ] = value;
		}
	}
}
