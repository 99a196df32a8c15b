/*
 * Holds fog settings and a shared material registry, and each setter locks the instance itself.
 * XFog keeps color, mode, start, end and density. SetRenderFog copies these into the Direct3D
 * render state. It compares each value with the screen's DeviceStateCache and writes only the
 * values that differ, so repeated calls with unchanged settings make no device calls.
 * XDefaultMaterialManager maps material names to materials in a Hashtable, hands out numbered
 * names and keeps defaults for filtering, culling, mipmap generation and a fallback material.
 */
using System;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	public class XFog
	{
		/// <summary>
		/// Default fog color; the three-argument FromArgb overload makes it fully opaque.
		/// </summary>
		private System.Drawing.Color color			= System.Drawing.Color.FromArgb(0xEC, 0xFF, 0xFF);

		private Microsoft.DirectX.Direct3D.FogMode mode;
		private float start							= 20;
		private float end = 500;
		private float density						= 0.5f;

		public System.Drawing.Color Color
		{
			set
			{
				lock(SyncRoot)
				{
					this.color = value;
				}
			}
			get
			{
				return this.color;
			}
		}

		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		public Microsoft.DirectX.Direct3D.FogMode Mode
		{
			set
			{
				lock(SyncRoot)
				{
					this.mode = value;
				}
			}
			get
			{
				return mode;
			}
		}

		public float Start
		{
			set
			{
				lock(SyncRoot)
				{
					this.start = value;
				}
			}
			get
			{
				return start;
			}
		}

		public float End
		{
			set
			{
				lock(SyncRoot)
				{
					this.end = value;
				}
			}
			get
			{
				return end;
			}
		}

		public float Density
		{
			set
			{
				// Checked before the lock is taken, so a rejected value leaves density unchanged;
				// both 0 and 1 are accepted.
				if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("value", value, string.Empty);
				}

				lock(SyncRoot)
				{
					this.density = value;
				}
			}
			get
			{
				return density;
			}
		}

		/// <summary>
		/// Turns fog off through the cache: table mode becomes None and FogEnable becomes false,
		/// each written only if the cache shows it is not already so. SetRenderFog calls this when
		/// mode is None; vertex fog mode is not touched here.
		/// </summary>
		public static void SetRenderFogDisable(XScreen screen, XDeviceCaps caps)
		{
			if (screen == null)
			{
				throw new ArgumentNullException("screen");
			}

			Microsoft.DirectX.Direct3D.Device device = screen.Device;
			Microsoft.DirectX.Direct3D.RenderStateManager rsm = device.RenderState;

			XScreen.DeviceStateCache cache = screen.DeviceState;

			if (cache.LastFogTableMode != Microsoft.DirectX.Direct3D.FogMode.None)
			{
				cache.LastFogTableMode = Microsoft.DirectX.Direct3D.FogMode.None;
				rsm.FogTableMode = Microsoft.DirectX.Direct3D.FogMode.None;
			}

			if (cache.LastFogEnable)
			{
				cache.LastFogEnable = false;
				rsm.FogEnable = false;
			}
		}

		public void SetRenderFog(XScreen screen, XDeviceCaps caps)
		{
			if (screen == null)
			{
				throw new ArgumentNullException("screen");
			}

			// The whole update runs under the lock, so a setter on another thread cannot mix old
			// and new values within one device pass.
			lock (SyncRoot)
			{
				Microsoft.DirectX.Direct3D.Device device = screen.Device;

				if (mode == Microsoft.DirectX.Direct3D.FogMode.None)
				{
					SetRenderFogDisable(screen, caps);
				}
				else
				{
					Microsoft.DirectX.Direct3D.RenderStateManager rsm = device.RenderState;

					XScreen.DeviceStateCache cache = screen.DeviceState;

					if (!cache.LastFogEnable)
					{
						cache.LastFogEnable = true;
						rsm.FogEnable = true;
					}

					// This path always uses table fog, so vertex fog is forced to None before the
					// table mode is applied.
					if (cache.LastFogVertexMode != Microsoft.DirectX.Direct3D.FogMode.None)
					{
						cache.LastFogVertexMode = Microsoft.DirectX.Direct3D.FogMode.None;
						rsm.FogVertexMode = Microsoft.DirectX.Direct3D.FogMode.None;
					}

					if (cache.LastFogTableMode != this.mode)
					{
						cache.LastFogTableMode = this.mode;
						rsm.FogTableMode = this.mode;
					}

					// The remaining values follow the same pattern of updating cache and device
					// only on change, which is correct only while the cache mirrors the device.
					if (cache.LastFogColor != this.color)
					{
						cache.LastFogColor = this.color;
						rsm.FogColor = this.color;
					}

					if (cache.LastFogStart != this.start)
					{
						cache.LastFogStart = this.start;
						rsm.FogStart = this.start;
					}

					if (cache.LastFogEnd != this.end)
					{
						cache.LastFogEnd = this.end;
						rsm.FogEnd = this.end;
					}

					if (cache.LastFogDensity != this.density)
					{
						cache.LastFogDensity = this.density;
						rsm.FogDensity = this.density;
					}
				}
			}
		}
	}

	public class XDefaultMaterialManager : IXMaterialManager
	{
		private static XDefaultMaterialManager				instance;

		private static object								createLock = new object();

		/// <summary>
		/// Lazy creation uses a check, a lock and a second check, so two threads racing on first
		/// access still end up with one instance.
		/// </summary>
		public static XDefaultMaterialManager Instance
		{
			get
			{
				if (instance == null)
				{
					lock (createLock)
					{
						if (instance == null)
						{
							instance = new XDefaultMaterialManager();
						}
					}
				}
				return instance;
			}
		}

		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		private int						materialNumber;

		private System.Collections.Hashtable materials;

		private XTextureFiltering		defaultFiltering	= XTextureFiltering.Linear;
		private XMaterialCullMode		defaultCull			= XMaterialCullMode.CounterClockwise;

		private bool					autoGenerateMipMap	= true;

		private XMaterial				defaultMaterial;

		public XDefaultMaterialManager()
		{
			materials		= new System.Collections.Hashtable();
			// The default material is built with this manager as its owner and the fixed name
			// "<default>".
			defaultMaterial = new XMaterial(this, "<default>");
		}

		public void AddMaterial(XMaterial material)
		{
			if (material == null)
			{
				throw new ArgumentNullException("material");
			}

			lock(SyncRoot)
			{
				// Hashtable.Add throws on a duplicate or null name, so material names must be
				// unique and non-null.
				materials.Add(material.Name, material);
			}
		}

		public XMaterial FindMaterial(string name)
		{
			XMaterial ret;

			lock(SyncRoot)
			{
				// The indexer yields null when no material has that name.
				ret = (XMaterial)materials[name];
			}
			return ret;
		}

		public string GenerateNextMaterialName()
		{
			string ret;

			lock(SyncRoot)
			{
				// The counter starts at zero, so the first name is "XMaterial 1" and the next is
				// "XMaterial 2"; invariant culture keeps the digits independent of locale.
				materialNumber++;

				ret = string.Format(System.Globalization.CultureInfo.InvariantCulture, "XMaterial {0}", materialNumber);
			}
			return ret;
		}

		public XTextureFiltering DefaultTextureFiltering
		{
			set
			{
				lock(SyncRoot)
				{
					defaultFiltering	= value;
				}
			}
			get
			{
				return defaultFiltering;
			}
		}

		public XMaterialCullMode DefaultCullMode
		{
			set
			{
				lock(SyncRoot)
				{
					defaultCull			= value;
				}
			}
			get
			{
				return defaultCull;
			}
		}

		public XMaterial DefaultMaterial
		{
			set
			{
				lock(SyncRoot)
				{
					defaultMaterial		= value;
				}
			}
			get
			{
				return defaultMaterial;
			}
		}

		public bool AutoGenerateMipMap
		{
			set
			{
				lock(SyncRoot)
				{
					autoGenerateMipMap	= value;
				}
			}
			get
			{
				return autoGenerateMipMap;
			}
		}
	}
}
