/*
 * Drives several animators as one. Attaching passes the sprite to each child without a frame
 * handler, so only this animator is hooked in, and each tick forwards its times to every child in
 * array order.
 */
using System.ComponentModel;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// 複数のアニメーターの組み合わせです。
	/// </summary>
	public class XCombinedAnimator : XSpriteAnimator
	{
		/// <summary>
		/// Keeps the caller's array itself, so later changes to its elements show up here.
		/// </summary>
		XSpriteAnimator[] animators;

		/// <summary>
		/// 対象とするアニメーターの配列を指定して、XCombinedAnimator クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="animators">アニメーターの配列</param>
		public XCombinedAnimator(params XSpriteAnimator[] animators) 
		{
			// A null argument becomes an empty array, so the loops below simply do nothing.
			if (animators == null) 
			{
				animators = new XSpriteAnimator[0];
			}

			this.animators = animators;
		}

		/// <summary>
		/// アニメーターの対象を変更します。
		/// </summary>
		/// <param name="value">アニメーションのスプライトとなるスプライト</param>
		/// <param name="installHandler">フレーム・ハンドラへの組み込みを行うなら true, そうでなければ false</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal override void Attach(XSprite value, bool installHandler)
		{
			lock (SyncRoot)
			{
				for (int i = 0, count = animators.Length; i < count; i++)
				{
					// Children are passed false so they are not also ticked on their own, in
					// addition to through OnAnimate.
					animators[i].Attach(value, false);
				}

				base.Attach(value, installHandler);
			}
		}

		/// <summary>
		/// アニメーターを倒します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal override void Detach()
		{
			lock (SyncRoot)
			{
				// Detaching runs in the reverse order of attaching: this animator first, then the
				// children.
				base.Detach();

				for (int i = 0, count = animators.Length; i < count; i++)
				{
					animators[i].Detach();
				}
			}
		}

		/// <summary>
		/// アニメーションを実行します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnAnimate(double relativeTime, double frameRelativeTime, bool backward)
		{
			for (int i = 0, count = animators.Length; i < count; i++)
			{
				animators[i].Animate(relativeTime, frameRelativeTime, backward);
			}
		}
	}
}
