/*
 * Provides the shared base for scene lights. Each light keeps a Direct3D light record holding its
 * colors and type, and subclasses write in position or direction in world space when it is drawn.
 * A queued light goes to the light group. Rendering then takes the next free device light slot
 * from the context, copies the stored record into it, lets the subclass adjust it, and enables and
 * updates it. The nested collection presents only the lights among a root sprite's children as a
 * list, and TRACE is defined so that the Trace calls in the failure log are compiled.
 */
#define TRACE

namespace MELMEREN.XSpace
{
	public abstract class XLight : XSprite, IXMaterial, IXRenderable, IXRenderableMaterial, IXRenderableTransform, IXRenderablePrimitive
	{
		#region Construction
		/// <summary>
		/// Defaults are white diffuse and specular with an empty ambient color. Subclass
		/// constructors set the light type and any further values after this runs.
		/// </summary>
		protected XLight()
		{
			this.DiffuseColor = System.Drawing.Color.White;
			this.AmbientColor = System.Drawing.Color.Empty;
			this.SpecularColor = System.Drawing.Color.White;
		}
		#endregion

		#region Enclosed types
		/// <summary>
		/// A live view rather than a copy: it stores only the root sprite and answers each call by
		/// walking the root's children and counting XLight entries, so an index here is a position
		/// among lights alone. For children [mesh, lightA, mesh, lightB], index 0 is lightA and
		/// index 1 is lightB at child position 3.
		/// </summary>
		public class XLightCollection :
			System.Collections.IList,
			System.Collections.ICollection,
			System.Collections.IEnumerable
		{
			private class XLightEnumeratorDecorator : System.Collections.IEnumerator
			{
				private System.Collections.IEnumerator baseEnumerator;

				public XLightEnumeratorDecorator( System.Collections.IEnumerator baseEnumerator )
				{
					this.baseEnumerator = baseEnumerator;
				}
				public void Reset()
				{
					this.baseEnumerator.Reset();
				}
				public object Current
				{
					get
					{
						return this.baseEnumerator.Current;
					}
				}
				/// <summary>
				/// Steps the underlying enumerator past every child that is not a light and returns
				/// false once the children run out. Current then reads whatever child the
				/// underlying enumerator stopped on.
				/// </summary>
				public bool MoveNext()
				{
					while( this.baseEnumerator.MoveNext() )
					{
						if( this.baseEnumerator.Current is XLight )
							return true;
					}
					return false;
				}
			}

			private XSprite rootSprite;

			#region Construction
			public XLightCollection( XSprite rootSprite )
			{
				if( rootSprite == null )
					throw new System.ArgumentNullException( "rootSprite" );

				this.rootSprite = rootSprite;
			}
			#endregion

			#region IXSynchronized implementation
			/// <summary>
			/// Uses the children collection's lock, so locking this view and locking the children
			/// lock the same object.
			/// </summary>
			public object SyncRoot
			{
				get
				{
					return this.rootSprite.Sprites.SyncRoot;
				}
			}
			#endregion

			#region ICollection implementation
			public bool IsSynchronized
			{
				get
				{
					return this.rootSprite.Sprites.IsSynchronized;
				}
			}
			public XLight[] ToArray()
			{
				// The children lock is held while the array is built, so writers that take the
				// same lock cannot add or remove lights partway through.
				lock( this.SyncRoot )
					return (XLight[])MELMEREN.XUtility.XCollectionUtility.ToArray( this, typeof( XLight ) );
			}
			public XLight this[ int index ]
			{
				get
				{
					// count starts at -1 so that the first light found brings it to 0 and matches
					// index 0. A negative index, or one past the last light, returns null instead
					// of throwing.
					int count= -1;
					// The root's lock is taken before the children's lock, the same order used by
					// every member here that takes both. The NoLock accessors are only called
					// while the children lock is held.
					lock( this.rootSprite.SyncRoot )
					{
						lock( this.rootSprite.Sprites.SyncRoot )
						{
							for( int i = 0; i < this.rootSprite.Sprites.NoLock_Count; i++ )
							{
								if( this.rootSprite.Sprites.NoLock_GetAt( i ) is XLight )
								{
									count++;
									if( index == count )
									{
										return this.rootSprite.Sprites.NoLock_GetAt( i ) as XLight;
									}
								}
							}
						}
					}
					return null;
				}
				set
				{
					int count= -1;

					lock( this.rootSprite.SyncRoot )
					{
						lock( this.rootSprite.Sprites.SyncRoot )
						{
							for( int i = 0; i < this.rootSprite.Sprites.NoLock_Count; i++ )
							{
								if( this.rootSprite.Sprites.NoLock_GetAt( i ) is XLight )
								{
									count++;
									if( index == count )
									{
										// Replaces the child at the matching child position, so
										// the new value takes the old light's place among all
										// children. An index with no matching light changes
										// nothing.
										this.rootSprite.Sprites[ i ]= value;
										return ;
									}
								}
							}
						}
					}
				}
			}
			public int Count
			{
				get
				{
					int result= 0;

					lock( this.rootSprite.SyncRoot )
					{
						lock( this.rootSprite.Sprites.SyncRoot )
						{
							for( int i = 0; i < this.rootSprite.Sprites.NoLock_Count; i++ )
							{
								if( this.rootSprite.Sprites.NoLock_GetAt( i ) is XLight )
									result++;
							}
						}
					}
					return result;
				}
			}
			/// <summary>
			/// Takes only the children lock, not the root's. Lights are written from index onward
			/// in child order, so the array needs room for Count entries starting at index.
			/// </summary>
			public void CopyTo( System.Array array, int index )
			{
				lock( this.rootSprite.Sprites.SyncRoot )
				{
					for( int i = 0; i < this.rootSprite.Sprites.NoLock_Count; i++ )
					{
						if( this.rootSprite.Sprites.NoLock_GetAt( i ) is XLight )
							array.SetValue( this.rootSprite.Sprites.NoLock_GetAt( i ), index++ );
					}
				}
			}
			#endregion

			#region IList implementation
			public bool IsReadOnly
			{
				get
				{
					return this.rootSprite.Sprites.IsReadOnly;
				}
			}
			/// <summary>
			/// Removes the child at the position of the index-th light. An index with no matching
			/// light is ignored without error.
			/// </summary>
			public void RemoveAt( int index )
			{
				int count= -1;
				lock( this.rootSprite.SyncRoot )
				{
					lock( this.rootSprite.Sprites.SyncRoot )
					{
						for( int i = 0; i < this.rootSprite.Sprites.NoLock_Count; i++ )
						{
							if( this.rootSprite.Sprites.NoLock_GetAt( i ) is XLight )
							{
								count++;
								if( index == count )
								{
									this.rootSprite.Sprites.RemoveAt( i );
									return ;
								}
							}
						}
					}
				}
			}
			/// <summary>
			/// Inserts at the child position of the index-th light, so the new light takes that
			/// index. An index equal to Count or higher finds no light and inserts nothing, so
			/// appending goes through Add.
			/// </summary>
			public void Insert( int index, XLight value )
			{
				int count= -1;
				lock( this.rootSprite.SyncRoot )
				{
					lock( this.rootSprite.Sprites.SyncRoot )
					{
						for( int i = 0; i < this.rootSprite.Sprites.NoLock_Count; i++ )
						{
							if( this.rootSprite.Sprites.NoLock_GetAt( i ) is XLight )
							{
								count++;
								if( index == count )
								{
									this.rootSprite.Sprites.Insert( i, value );
									return ;
								}
							}
						}
					}
				}
			}
			/// <summary>
			/// Removes by reference from the children collection, with no check that the value is a
			/// light child.
			/// </summary>
			public void Remove( XLight value )
			{
				this.rootSprite.Sprites.Remove( value );
			}
			
			/// <summary>
			/// These object overloads convert with as, so an argument that is not a light reaches
			/// the typed members as null.
			/// </summary>
			bool System.Collections.IList.Contains( object value )
			{
				return this.Contains( value as XLight );
			}
			object System.Collections.IList.this[ int index ]
			{
				get
				{
					return this[ index ];
				}
				set
				{
					this[ index ]= value as XLight;
				}
			}
			void System.Collections.IList.Remove( object value )
			{
				this.Remove( value as XLight );
			}
			int System.Collections.IList.IndexOf( object value )
			{
				return this.IndexOf( value as XLight );
			}
			void System.Collections.IList.Insert( int index, object value )
			{
				this.Insert( index, value as XLight );
			}
			int System.Collections.IList.Add( object value )
			{
				return this.Add( value as XLight );
			}
			#endregion

			#region Public methods
			public bool Contains( XLight value )
			{
				return this.rootSprite.Sprites.Contains( value );
			}
			public void Clear()
			{
				// i is not advanced after a removal because the next child shifts into position i;
				// children that are not lights stay and are stepped over. For [lightA, lightB,
				// mesh], lightA and lightB are both removed at i 0 and mesh remains.
				lock( this.rootSprite.SyncRoot )
				{
					lock( this.rootSprite.Sprites.SyncRoot )
					{
						int i= 0;
						while( i < this.rootSprite.Sprites.NoLock_Count )
						{
							if( this.rootSprite.Sprites.NoLock_GetAt( i ) is XLight )
							{
								this.rootSprite.Sprites.RemoveAt( i );
							}
							else
							{
								i++;
							}
						}
					}
				}
			}
			/// <summary>
			/// Counts lights the same way as the indexer and compares by reference. A result of -1
			/// means the value is not a light child of the root.
			/// </summary>
			public int IndexOf( XLight value )
			{
				int count= -1;
				lock( this.rootSprite.SyncRoot )
				{
					lock( this.rootSprite.Sprites.SyncRoot )
					{
						for( int i= 0; i < this.rootSprite.Sprites.NoLock_Count; i++ )
						{
							if( this.rootSprite.Sprites.NoLock_GetAt( i ) is XLight )
							{
								count++;
								if( this.rootSprite.Sprites.NoLock_GetAt( i ) == value )
								{
									return count;
								}
							}
						}
					}
				}
				return -1;
			}
			/// <summary>
			/// Each AddSpotLight overload builds a spot light with the given direction and sets
			/// only the values it was passed, keeping the constructor defaults for the rest. It
			/// then appends the light to the root's children and returns it.
			/// </summary>
			public XSpotLight AddSpotLight( float x, float y, float z, float falloff )
			{
				return this.AddSpotLight( new Microsoft.DirectX.Vector3( x, y, z ), falloff );
			}
			public XSpotLight AddSpotLight( Microsoft.DirectX.Vector3 direction, float falloff )
			{
				XSpotLight xSpotLight= new XSpotLight( direction );
				xSpotLight.Falloff= falloff;
				rootSprite.Sprites.Add( xSpotLight );
				return xSpotLight;
			}
			public XSpotLight AddSpotLight( float x, float y, float z, float innerConeAngleDgr, float outerConeAngleDgr )
			{
				return this.AddSpotLight( new Microsoft.DirectX.Vector3( x, y, z ), innerConeAngleDgr, outerConeAngleDgr );
			}
			public XSpotLight AddSpotLight( Microsoft.DirectX.Vector3 direction, float innerConeAngleDgr, float outerConeAngleDgr )
			{
				// Inner is set before outer here, and the inner setter clamps to the current outer
				// angle, which is still the constructor default of 30 degrees. Asking for 40 and
				// 60 therefore gives an inner angle of 30 and an outer angle of 60.
				XSpotLight xSpotLight= new XSpotLight( direction );
				xSpotLight.InnerConeAngleDgr= innerConeAngleDgr;
				xSpotLight.OuterConeAngleDgr= outerConeAngleDgr;
				rootSprite.Sprites.Add( xSpotLight );
				return xSpotLight;
			}
			public XSpotLight AddSpotLight( float x, float y, float z, float innerConeAngleDgr, float outerConeAngleDgr, float falloff )
			{
				return this.AddSpotLight( new Microsoft.DirectX.Vector3( x, y, z ), innerConeAngleDgr, outerConeAngleDgr, falloff );
			}
			public XSpotLight AddSpotLight( Microsoft.DirectX.Vector3 direction, float innerConeAngleDgr, float outerConeAngleDgr, float falloff )
			{
				XSpotLight xSpotLight= new XSpotLight( direction );
				xSpotLight.InnerConeAngleDgr= innerConeAngleDgr;
				xSpotLight.OuterConeAngleDgr= outerConeAngleDgr;
				xSpotLight.Falloff= falloff;
				rootSprite.Sprites.Add( xSpotLight );
				return xSpotLight;
			}
			public XSpotLight AddSpotLight( float x, float y, float z )
			{
				return this.AddSpotLight( new Microsoft.DirectX.Vector3( x, y, z ) );
			}
			public XSpotLight AddSpotLight( Microsoft.DirectX.Vector3 direction )
			{
				XSpotLight xSpotLight= new XSpotLight( direction );
				rootSprite.Sprites.Add( xSpotLight );
				return xSpotLight;
			}
			public XDirectionalLight AddDirectionalLight( float x, float y, float z )
			{
				return this.AddDirectionalLight( new Microsoft.DirectX.Vector3( x, y, z ) );
			}
			public XDirectionalLight AddDirectionalLight( Microsoft.DirectX.Vector3 direction )
			{
				XDirectionalLight xDirectionalLight= new XDirectionalLight( direction );
				rootSprite.Sprites.Add( xDirectionalLight );
				return xDirectionalLight;
			}
			/// <summary>
			/// DefaultValue on a parameter is only metadata, so C# callers still pass every
			/// argument. Values not passed keep the point light defaults: range 1000 and
			/// attenuation 0, 1, 0.
			/// </summary>
			public XPointLight AddPointLight( Microsoft.DirectX.Vector3 vector, [System.ComponentModel.DefaultValue( 1000 )] float range )
			{
				XPointLight xPointLight= new XPointLight();
				xPointLight.Position= vector;
				xPointLight.Range= range;
				rootSprite.Sprites.Add( xPointLight );
				return xPointLight;
			}
			public XPointLight AddPointLight( Microsoft.DirectX.Vector3 vector,
				[System.ComponentModel.DefaultValue( 0 )] float attenuation0,
				[System.ComponentModel.DefaultValue( 1 )] float attenuation1,
				[System.ComponentModel.DefaultValue( 0 )] float attenuation2 )
			{
				// Attenuation values go through the point light setters, which turn negative
				// values into zero.
				XPointLight xPointLight= new XPointLight();
				xPointLight.Attenuation0= attenuation0;
				xPointLight.Attenuation1= attenuation1;
				xPointLight.Position= vector;
				xPointLight.Attenuation2= attenuation2;
				rootSprite.Sprites.Add( xPointLight );
				return xPointLight;
			}
			public XPointLight AddPointLight( Microsoft.DirectX.Vector3 vector,
				[System.ComponentModel.DefaultValue( 0 )] float attenuation0,
				[System.ComponentModel.DefaultValue( 1 )] float attenuation1,
				[System.ComponentModel.DefaultValue( 0 )] float attenuation2,
				[System.ComponentModel.DefaultValue( 1000 )] float range )
			{
				XPointLight xPointLight= new XPointLight();
				xPointLight.Attenuation0= attenuation0;
				xPointLight.Attenuation1= attenuation1;
				xPointLight.Position= vector;
				xPointLight.Attenuation2= attenuation2;
				xPointLight.Range= range;
				rootSprite.Sprites.Add( xPointLight );
				return xPointLight;
			}
			public XPointLight AddPointLight( Microsoft.DirectX.Vector3 vector )
			{
				XPointLight xPointLight= new XPointLight();
				xPointLight.Position= vector;
				rootSprite.Sprites.Add( xPointLight );
				return xPointLight;
			}
			public XPointLight AddPointLight( float x, float y, float z, [System.ComponentModel.DefaultValue( 1000 )] float range )
			{
				XPointLight xPointLight= new XPointLight();
				xPointLight.Position= new Microsoft.DirectX.Vector3( x, y, z );
				xPointLight.Range= range;
				rootSprite.Sprites.Add( xPointLight );
				return xPointLight;
			}
			public XPointLight AddPointLight( float x, float y, float z,
				[System.ComponentModel.DefaultValue( 0 )] float attenuation0,
				[System.ComponentModel.DefaultValue( 1 )] float attenuation1,
				[System.ComponentModel.DefaultValue( 0 )] float attenuation2 )
			{
				XPointLight xPointLight= new XPointLight();
				xPointLight.Attenuation0= attenuation0;
				xPointLight.Attenuation1= attenuation1;
				xPointLight.Position= new Microsoft.DirectX.Vector3( x, y, z );
				xPointLight.Attenuation2= attenuation2;
				rootSprite.Sprites.Add( xPointLight );
				return xPointLight;
			}
			public XPointLight AddPointLight( float x, float y, float z,
				[System.ComponentModel.DefaultValue( 0 )] float attenuation0,
				[System.ComponentModel.DefaultValue( 1 )] float attenuation1,
				[System.ComponentModel.DefaultValue( 0 )] float attenuation2,
				[System.ComponentModel.DefaultValue( 1000 )] float range )
			{
				XPointLight xPointLight= new XPointLight();
				xPointLight.Attenuation0= attenuation0;
				xPointLight.Attenuation1= attenuation1;
				xPointLight.Position= new Microsoft.DirectX.Vector3( x, y, z );
				xPointLight.Attenuation2= attenuation2;
				xPointLight.Range= range;
				rootSprite.Sprites.Add( xPointLight );
				return xPointLight;
			}
			public XPointLight AddPointLight( float x, float y, float z )
			{
				XPointLight xPointLight= new XPointLight();
				xPointLight.Position= new Microsoft.DirectX.Vector3( x, y, z );
				rootSprite.Sprites.Add( xPointLight );
				return xPointLight;
			}
			public XPointLight AddPointLight( [System.ComponentModel.DefaultValue( 1000 )] float range )
			{
				XPointLight xPointLight= new XPointLight();
				xPointLight.Range= range;
				rootSprite.Sprites.Add( xPointLight );
				return xPointLight;
			}
			public XPointLight AddPointLight()
			{
				XPointLight xPointLight= new XPointLight();
				rootSprite.Sprites.Add( xPointLight );
				return xPointLight;
			}
			/// <summary>
			/// Appends the light, then finds its index among lights by scanning. Holding both locks
			/// keeps callers that take the same locks from changing the list in between, and
			/// IndexOf can take them again because Monitor locks are reentrant.
			/// </summary>
			public int Add( XLight value )
			{
				int result;
				lock( this.rootSprite.SyncRoot )
				{
					lock( this.rootSprite.Sprites.SyncRoot )
					{
						rootSprite.Sprites.Add( value );
						result= this.IndexOf( value );
					}
				}
				return result;
			}
			#endregion

			#region IFixedSize implementation
			public bool IsFixedSize
			{
				get
				{
					return this.rootSprite.Sprites.IsFixedSize;
				}
			}
			#endregion

			#region IEnumerable implementation
			public System.Collections.IEnumerator GetEnumerator()
			{
				return new XLight.XLightCollection.XLightEnumeratorDecorator( this.rootSprite.Sprites.GetEnumerator() );
			}
			#endregion
		}
		#endregion

		#region Private fields
		/// <summary>
		/// Holds this light's settings between renders. Subclasses write type, range, attenuation,
		/// cone and colors into it, and rendering copies it into a device slot.
		/// </summary>
		internal Microsoft.DirectX.Direct3D.Light light= new Microsoft.DirectX.Direct3D.Light();
		/// <summary>
		/// Device light slot taken during the most recent render. It is reassigned on every render
		/// from the context's free slot counter.
		/// </summary>
		internal int index;
		#endregion

		#region Public properties
		public Microsoft.DirectX.Direct3D.LightType Type
		{
			get
			{
				lock( this.SyncRoot )
					return this.light.Type;
			}
		}
		public System.Drawing.Color DiffuseColor
		{
			get
			{
				return light.Diffuse;
			}
			set
			{
				lock( this.SyncRoot )
					light.Diffuse= value;
			}
		}
		public System.Drawing.Color AmbientColor
		{
			get
			{
				return light.Ambient;
			}
			set
			{
				lock( this.SyncRoot )
					light.Ambient= value;
			}
		}
		public System.Drawing.Color SpecularColor
		{
			get
			{
				return light.Specular;
			}
			set
			{
				lock( this.SyncRoot )
					light.Specular= value;
			}
		}
		/// <summary>
		/// The light serves as its own material object, while the renderable material lookup below
		/// returns null.
		/// </summary>
		public IXMaterial Material
		{
			get
			{
				return this;
			}
		}
		#endregion

		#region Protected internal methods
		protected abstract void RenderLight( Microsoft.DirectX.Direct3D.Light light );
		#endregion

		#region Overrides
		public override XSprite Clone()
		{
			lock( this.SyncRoot )
			{
				// Light is a reference type, as the null check in Render shows, so the copy gets a
				// fresh record filled from this one and the two lights' settings stay apart.
				XLight xLight= (XLight)base.Clone();
				xLight.light= new Microsoft.DirectX.Direct3D.Light();
				xLight.light.FromLight( this.light );
				return xLight;
			}
		}
		protected override void PutRenderable( XRenderQueue queue, XRenderContext context )
		{
			// Queues the light in the light group instead of by material or depth.
			queue.Add( this, XRenderGroup.Light );
		}
		#endregion

		#region IXRenderableMaterial implementation
		/// <summary>
		/// Returns no material. Together with the transform members below, which report solid fill,
		/// zero depth, no matrices, identity and no software processing, the light presents itself
		/// as a renderable with nothing to transform.
		/// </summary>
		XMaterial IXRenderableMaterial.GetMaterial()
		{
			return null;
		}
		#endregion

		#region IXRenderableTransform implementation
		Microsoft.DirectX.Direct3D.FillMode IXRenderableTransform.GetDetailMode()
		{
			return Microsoft.DirectX.Direct3D.FillMode.Solid;
		}
		float IXRenderableTransform.GetViewDepthSq( XCamera camera )
		{
			return 0f;
		}
		int IXRenderableTransform.GetTransformMatrixCount()
		{
			return 0;
		}
		Microsoft.DirectX.Matrix IXRenderableTransform.GetTransformMatrix( XRenderContext context, int index )
		{
			return Microsoft.DirectX.Matrix.Identity;
		}
		bool IXRenderableTransform.GetSoftwareVertexProcessing()
		{
			return false;
		}
		#endregion

		#region IXRenderablePrimitive implementation
		void IXRenderablePrimitive.Render( XRenderContext context )
		{
			// Each rendered light takes the next slot and bumps the counter, so the lights in one
			// pass get consecutive slots. If the context holds no light in that slot, the light is
			// skipped, but the counter has still moved on.
			this.index= context.FreeLightIndex++;
			Microsoft.DirectX.Direct3D.Light light= context.Lights[ this.index ];
			if( light != null )
			{
				// The order matters: the stored settings are copied first, then the subclass
				// writes world position or direction on top, and only then is the light enabled
				// and pushed to the device.
				light.FromLight( this.light );
				this.RenderLight( light );
				try
				{
					light.Enabled= true;
					light.Update();
				}
				catch( MELMEREN.XUtility.XThreadAbortException )
				{
					throw ;
				}
				catch( System.Threading.ThreadAbortException )
				{
					throw ;
				}
				catch( System.Threading.ThreadInterruptedException )
				{
					throw ;
				}
				catch( System.Exception exc )
				{
					MELMEREN.XUtility.ErrorReportingLogger.ReportNonfatalException( exc );
					System.Diagnostics.Trace.WriteLine( "Invalid light settings" );
					System.Diagnostics.Trace.Indent();
					System.Diagnostics.Trace.WriteLine( string.Format( "Ambient = {0}", light.Ambient.Name ) );
					System.Diagnostics.Trace.WriteLine( string.Format( "Attenuation0 = {0}", light.Attenuation0 ) );
					System.Diagnostics.Trace.WriteLine( string.Format( "Attenuation1 = {0}", light.Attenuation1 ) );
					System.Diagnostics.Trace.WriteLine( string.Format( "Attenuation2 = {0}", light.Attenuation2 ) );
					System.Diagnostics.Trace.WriteLine( string.Format( "Diffuse = {0}", light.Diffuse.Name ) );
					System.Diagnostics.Trace.WriteLine( string.Format( "Direction = {0}", light.Direction.ToString() ) );
					System.Diagnostics.Trace.WriteLine( string.Format( "Enabled = {0}", light.Enabled ) );
					System.Diagnostics.Trace.WriteLine( string.Format( "Falloff = {0}", light.Falloff ) );
					System.Diagnostics.Trace.WriteLine( string.Format( "InnerConeAngle = {0}", light.InnerConeAngle ) );
					System.Diagnostics.Trace.WriteLine( string.Format( "OuterConeAngle = {0}", light.OuterConeAngle ) );
					System.Diagnostics.Trace.WriteLine( string.Format( "Position = {0}", light.Position.ToString() ) );
					System.Diagnostics.Trace.WriteLine( string.Format( "Range = {0}", light.Range ) );
					System.Diagnostics.Trace.WriteLine( string.Format( "Specular = {0}", light.Specular.Name ) );
					System.Diagnostics.Trace.WriteLine( string.Format( "Type = {0}", light.Type ) );
					System.Diagnostics.Trace.Unindent();
					throw ;
				}
			}
		}
		/// <summary>
		/// The render lock is the light's SyncRoot, the same object its property setters lock.
		/// </summary>
		object IXRenderablePrimitive.RenderLock
		{
			get
			{
				return this.SyncRoot;
			}
		}
		#endregion
	}
}
