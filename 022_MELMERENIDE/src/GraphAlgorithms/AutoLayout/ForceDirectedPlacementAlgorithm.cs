/*
 * Lays out graph nodes by repeated force simulation. In each of Settings.IterationCount rounds,
 * nodes push away from neighbours within three times K, and edges pull their two ends together.
 * Each node then moves by at most a temperature that falls as the rounds go on. Moved positions
 * are written to the placement provider, with an event after each round and another when the
 * layout finishes.
 */
namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout {
    using System;
    using System.Collections;
    using System.Drawing;

    public class ForceDirectedPlacementAlgorithm : ForceBasedPlacementAlgorithm {
        public ForceDirectedPlacementAlgorithm( IGraph graph ) : base( graph ) {
        }
        /// <summary>
        /// Each round recomputes every node's displacement from zero. Displacements must be
        /// complete before any node moves, which is why the movement loop comes last.
        /// </summary>
        public override void CalculatePlacement( IGraphNodePlacementProvider provider ) {
            for( int n = 0; n < Settings.IterationCount; n++ ) {
                float K = Settings.K;
                NodeInfo c;

                IEnumerator fi = NodeInfos.GetEnumerator();

                while( fi.MoveNext() ) {
                    c   = ( NodeInfo ) fi.Current;
                    c.Displacement  = PointF.Empty;

                    IEnumerator fj = NodeInfos.GetEnumerator();
                    while( fj.MoveNext() ) {
                        NodeInfo other  = ( NodeInfo ) fj.Current;
                        if( other != c ) {
                            float distance  = c.CalcDistance( other );
                            // Repulsion is skipped for pairs farther apart than 3K, so only nearby
                            // nodes push. Two nodes at the same point get DefaultMinDistance,
                            // which avoids dividing by zero.
                            if( distance <= 3 * K ) {
                                if( distance == 0 ) {
                                    distance    = DefaultMinDistance;
                                }
                                c.ApplyForce( other, ( 1 / distance ) * fr( distance ) );
                            }
                        }
                    }
                }

                EdgeInfo ei;
                NodeInfo u, v;

                // Each edge adds the same attractive force to both of its ends. Ends that are
                // closer than 0.00001 are skipped, so 1/distance cannot blow up.
                foreach( DictionaryEntry kvp in edgeTable ) {
                    ei   = ( EdgeInfo ) kvp.Value;
                    u    = ei.Start;
                    v    = ei.End;

                    float distance  = u.CalcDistance( v );
                    if( distance > 0.00001f ) {
                        float force     = -( 1 / distance ) * fa( distance );

                        u.ApplyForce( v, force );
                        v.ApplyForce( u, force );
                    }
                }
                {
                    // MinimalTemperature is added so nodes can still move in late rounds, when
                    // CalcTemp approaches zero.
                    float temperature	= CalcTemp(n ) + Settings.MinimalTemperature;
                    Settings.Temperature        = temperature;
                    foreach( NodeInfo x in NodeInfos ) {
                        float delta = x.DeltaForce();
                        if( delta >= 0.00001f ) {
                            // The displacement length is capped at the temperature. Nodes with
                            // almost no displacement are neither moved nor written to the
                            // provider.
                            x.InteractForce( ( 1 / delta ) * ( float ) Math.Min( delta, temperature ) );
                            provider[ x.Node ]  = x.Position;
                        }
                    }

                    OnIterationCompleted( new AutoLayoutEventArgs( new PositionEnumerator() ) );
                }
            }
            OnLayoutCompleted( new AutoLayoutEventArgs( new PositionEnumerator() ) );
        }
        /// <summary>
        /// Attraction is Ac times distance to the power Ae, divided by K, so it grows with distance
        /// when Ae is positive.
        /// </summary>
        private float fa( double distance ) {
            return ( Settings.Ac*( float ) Math.Pow( distance, Settings.Ae ) )/Settings.K;
        }
        /// <summary>
        /// Repulsion is Rc times K squared, divided by distance to the power Re, so it shrinks with
        /// distance when Re is positive.
        /// </summary>
        private float fr( double distance ) {
            return ( Settings.Rc*( Settings.K * Settings.K ) )/ ( float ) Math.Pow( distance, Settings.Re );
        }
        /// <summary>
        /// The argument is the round number. The value falls along a logistic curve from L/(2D): at
        /// round 0, e^-5 is about 0.0067, giving about 0.993 of L/(2D). At round 40, e^0 is 1,
        /// giving half of it.
        /// </summary>
        private float CalcTemp( double temperature ) {
            return ( Settings.L/( 2 * Settings.D ) )/( 1 + ( float ) Math.Exp( temperature/8 - 5 ) );
        }
    }
}
