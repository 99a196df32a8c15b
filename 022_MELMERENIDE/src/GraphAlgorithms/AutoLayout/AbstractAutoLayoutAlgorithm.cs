using System;
using System.Drawing;

namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{
	/// <summary>
	/// Base of the placement algorithms: it keeps the graph and the settings derived from it, and
	/// raises the iteration and completion events. Placing without a provider moves the graph's
	/// nodes themselves.
	/// </summary>
	public abstract class AbstractAutoLayoutAlgorithm : IAutoLayoutAlgorithm
	{
		private IGraph graph;
		private AutoLayoutAlgorithmSettings settings;

		public event AutoLayoutEventHandler IterationCompleted;

		public event AutoLayoutEventHandler LayoutCompleted;

		protected AbstractAutoLayoutAlgorithm(IGraph graph)
		{
			if (graph == null)
			{
				throw new ArgumentNullException("graph");
			}
			this.graph = graph;
			this.settings = new AutoLayoutAlgorithmSettings(graph);
		}

		public IGraph Graph
		{
			get
			{
				return graph;
			}
		}

		public AutoLayoutAlgorithmSettings Settings
		{
			get
			{
				return settings;
			}
		}

		public abstract void CalculatePlacement(IGraphNodePlacementProvider provider);

		/// <summary>
		/// Places the nodes by setting their own positions.
		/// </summary>
		public void CalculatePlacement()
		{
			CalculatePlacement(new NodePositionProvider(graph));
		}

		protected virtual void OnIterationCompleted(AutoLayoutEventArgs e)
		{
			if (IterationCompleted != null)
			{
				IterationCompleted(this, e);
			}
		}

		protected virtual void OnLayoutCompleted(AutoLayoutEventArgs e)
		{
			if (LayoutCompleted != null)
			{
				LayoutCompleted(this, e);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			IterationCompleted = null;
			LayoutCompleted = null;
		}

		/// <summary>
		/// Reads and writes the nodes' own positions.
		/// </summary>
		private sealed class NodePositionProvider : IGraphNodePlacementProvider
		{
			private readonly IGraph graph;

			public NodePositionProvider(IGraph graph)
			{
				this.graph = graph;
			}

			public PointF this[IGraphNode node]
			{
				get
				{
					return node.Position;
				}
				set
				{
					node.Position = value;
				}
			}

			public IGraph Graph
			{
				get
				{
					return graph;
				}
			}
		}
	}
}
