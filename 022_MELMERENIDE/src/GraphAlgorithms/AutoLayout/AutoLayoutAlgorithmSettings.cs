using System;
using System.ComponentModel;

namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{
	public class AutoLayoutAlgorithmSettings
	{
		private IGraph graph;

		private float _minimalTemperature;
		private float _temperature;
		private float _d = 20.0f;
		private float _re = 1.0f;
		private float _rc = 1.0f;
		private float _ae = 2.0f;
		private float _ac = 1.0f;
		private int _iterationCount = 100;

		public AutoLayoutAlgorithmSettings(IGraph graph)
		{
			if (graph == null)
			{
				throw new ArgumentNullException("graph");
			}

			this.graph = graph;
		}

		#region Defaulted properties

		/// <summary>See http://jgraphlayout.dev.java.net/ for information.</summary>
		[DefaultValue(20)]
		public float D
		{
			get
			{
				return _d;
			}

			set
			{
				_d = value;
			}
		}

		/// <summary>See http://jgraphlayout.dev.java.net/ for information.</summary>
		public float L
		{
			get
			{
				// Grows in step with the node count; for example, 5 nodes with D = 20 gives L =
				// 100.
				return D * NodeCount;
			}
		}

		/// <summary>See http://jgraphlayout.dev.java.net/ for information.</summary>
		public float K
		{
			get
			{
				// Integer division by zero cannot happen here because AreaSize is a float. On an
				// empty graph this gives NaN instead of throwing. For example, 5 nodes with D = 20
				// gives K = sqrt(10000 / 5), which is about 44.7.
				return (float)Math.Sqrt(AreaSize / NodeCount);
			}
		}

		/// <summary>See http://jgraphlayout.dev.java.net/ for information.</summary>
		public float AreaSize
		{
			get
			{
				return L * L;
			}
		}

		/// <summary>See http://jgraphlayout.dev.java.net/ for information.</summary>
		public int NodeCount
		{
			get
			{
				// This is read from the graph each time, so L, K and AreaSize follow changes to
				// the graph.
				return graph.Nodes.Count;
			}
		}

		/// <summary>See http://jgraphlayout.dev.java.net/ for information.</summary>
		[DefaultValue(1)]
		public float Re
		{
			get
			{
				return _re;
			}

			set
			{
				_re = value;
			}
		}

		/// <summary>See http://jgraphlayout.dev.java.net/ for information.</summary>
		[DefaultValue(1)]
		public float Rc
		{
			get
			{
				return _rc;
			}

			set
			{
				_rc = value;
			}
		}

		/// <summary>See http://jgraphlayout.dev.java.net/ for information.</summary>
		[DefaultValue(2)]
		public float Ae
		{
			get
			{
				return _ae;
			}

			set
			{
				_ae = value;
			}
		}

		/// <summary>See http://jgraphlayout.dev.java.net/ for information.</summary>
		[DefaultValue(1)]
		public float Ac
		{
			get
			{
				return _ac;
			}

			set
			{
				_ac = value;
			}
		}

		/// <summary>The preferred number of iterations for the algorithm.</summary>
		[DefaultValue(100)]
		public int IterationCount
		{
			get
			{
				return _iterationCount;
			}

			set
			{
				_iterationCount = value;
			}
		}

		/// <summary>The minimum temperature at which the algorithm may run.</summary>
		[DefaultValue(0)]
		public float MinimalTemperature
		{
			get
			{
				return _minimalTemperature;
			}

			set
			{
				_minimalTemperature = value;
			}
		}

		/// <summary>The temperature at which the algorithm starts running.</summary>
		[DefaultValue(0)]
		public float Temperature
		{
			get
			{
				return _temperature;
			}

			set
			{
				_temperature = value;
			}
		}
		#endregion
	}
}
