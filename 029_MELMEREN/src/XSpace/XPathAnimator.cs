using System.ComponentModel;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// パスに沿って動かすアニメーターです。
	/// </summary>
	/// <seealso cref="XPathLinearAnimator"/>
	/// <seealso cref="XPathSplineAnimator"/>
	/// <seealso cref="XPath" />
	public class XPathAnimator : XSpriteAnimator
	{
		internal IXPath path;
		internal bool following;

		/// <summary>
		/// XPath.XPathAnimator クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="path">パス情報</param>
		/// <param name="following">true でスプライトがパスの接線を向く</param>
		public XPathAnimator(IXPath path, bool following)
		{
			this.path = path;
			this.following = following;
		}

		/// <summary>
		/// XPath.XPathAnimator クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="path">パス情報</param>
		public XPathAnimator(IXPath path) : this(path, false)
		{
		}

		/// <summary>
		/// XPath.XPathAnimator クラスのインスタンスを初期化します。
		/// </summary>
		public XPathAnimator() : this(null)
		{			
		}

		/// <summary>
		/// アニメーションが実行される際に発生します。
		/// </summary>
		/// <param name="relativeTime">アニメーション時間に対する相対値。0がアニメーション開始を、1がアニメーションの終了を表します。</param>
		/// <param name="frameRelativeTime">スプライト移動中の InterpolationFrame プロパティーの値に対する相対値。0がアニメーション開始を、1がアニメーションの終了を表します。</param>
		/// <param name="backward">バックワード・アニメーション中であれば true, そうでなければ false を指定します。</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnAnimate(double relativeTime, double frameRelativeTime, bool backward)
		{
			// With no path the animator does nothing, so the parameterless constructor yields an
			// idle animator until Path is set.
			if (path != null)
			{
				// The path is sampled by relativeTime, not frameRelativeTime, so movement follows
				// overall animation time.
				var point = path.GetPoint(relativeTime);
				SetPosition(point.X, point.Y, point.Z);				
				if (following)
				{
					// The tangent is sampled at the same time as the point, so the facing matches
					// the position.
					sprite.PointAtParentLocalDirection(path.GetTangent(relativeTime));
				}
			}
		}

		/// <summary>
		/// 移動に使う XPath.IXPath インターフェイスの情報を取得または設定します。
		/// </summary>
		public IXPath Path
		{
			get
			{
				return path;
			}

			set
			{
				lock (SyncRoot)
				{
					path = value;
					// Derived animation state is rebuilt whenever the path or following flag
					// changes.
					UpdateAnimationInfo();
				}
			}
		}

		/// <summary>
		/// スプライトがパスの接線を向くかどうかを取得または設定します。
		/// </summary>
		public bool IsFollowing
		{
			get
			{
				return following;
			}
			set
			{
				lock (SyncRoot)
				{
					following = value;
					UpdateAnimationInfo();
				}
			}
		}		
	}
}
