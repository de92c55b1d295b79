/*
 * Keeps one shared cache of loaded physics models keyed by normalized file name. Initialize
 * creates the registry and asserts that none exists yet, and GetInstance returns it. Shutdown
 * disposes every cached model and clears the registry. LoadModel returns a cached model or a newly
 * loaded one, and Unload disposes and drops one entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Engine.MathEx;
using Engine.PhysicsSystem;
using Engine.Utils;

namespace ModelCache
{
	class ModelRegistry
	{
		static ModelRegistry instance;

		//models cache
		Dictionary<string, PhysicsModel> cachedModels = new Dictionary<string, PhysicsModel>();

		public ModelRegistry()
		{
		}

		public static void Initialize()
		{
			Trace.Assert( instance == null );
			instance = new ModelRegistry();
		}

		public static void Shutdown()
		{
			if( instance != null )
			{
				instance.ReleaseAll();
				instance = null;
			}
		}

		public static ModelRegistry GetInstance()
		{
			return instance;
		}

		public PhysicsModel LoadModel( string name )
		{
			// Lower-casing and turning '/' into '\\' makes "Models/A.txt" and "models\\a.txt"
			// share one cache key, so Unload must normalize the same way.
			name = name.ToLower().Replace( '/', '\\' );

			//find cached
			PhysicsModel cachedModel;
			if( cachedModels.TryGetValue( name, out cachedModel ) )
				return cachedModel;

			//load
			TextBlock block = TextBlockUtils.LoadFromVirtualFile( name );
			if( block == null )
				return null;
			cachedModel = new PhysicsModel();
			// A model that fails to load is disposed and never cached, so a later call tries to
			// load it again.
			if( !cachedModel.Load( block, name ) )
			{
				cachedModel.Dispose();
				return null;
			}

			cachedModels.Add( name, cachedModel );
			return cachedModel;
		}

		public void ReleaseAll()
		{
			foreach( PhysicsModel cachedResource in cachedModels.Values )
				cachedResource.Dispose();
			cachedModels.Clear();
		}

		public void Unload( string name )
		{
			name = name.ToLower().Replace( '/', '\\' );

			//find cached
			PhysicsModel cachedModel;
			if( !cachedModels.TryGetValue( name, out cachedModel ) )
				return;

			cachedModel.Dispose();
			cachedModels.Remove( name );
		}
	}
}
