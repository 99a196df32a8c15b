using System;
using System.ComponentModel;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// 指定した開始値から終了値へと整数型プロパティーの値を遷移させるアニメーターです。
	/// </summary>
	/// <remarks>
	/// このクラスは整数型のプロパティーの値を指定した開始値から終了値へと遷移させる場合に使います。
	/// </remarks>
	public class XInt32ValueAnimator : XSpritePropertyAnimator
	{
		internal int startValue;
		internal int endValue;
		int value;

		/// <summary>
		/// アニメーターが担当するプロパティーの値の型を取得します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public override Type ValueType
		{
			get
			{
				return typeof(Int32);
			}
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
			// The difference is scaled in double and cast back to int, which truncates toward
			// zero. For start 0, end 10 and a relative time of 0.25 it gives 2, not 3; for start
			// 10, end 0 it gives 8. The end value is reached only at exactly 1.
			value = startValue + (int)((endValue - startValue) * frameRelativeTime);
			SetValue(value);
		}

		/// <summary>
		/// アニメーションの開始値を取得または設定します。
		/// </summary>
		public int StartValue
		{
			get
			{
				return startValue;
			}
			set
			{
				lock (SyncRoot)
				{
					// Reads of the fields are not locked, so a concurrent reader may see the old
					// value until the write completes.
					startValue = value;
				}
			}
		}

		/// <summary>
		/// アニメーションの終了値を取得または設定します。
		/// </summary>
		public int EndValue
		{
			get
			{
				return endValue;
			}
			set
			{
				lock (SyncRoot)
				{
					endValue = value;
				}
			}
		}

		/// <summary>
		/// 開始値と終了値を座標で設定します。
		/// </summary>
		/// <param name="from">開始値</param>
		/// <param name="to">終了値</param>
		public void Set(int from, int to)
		{
			lock (SyncRoot)
			{
				// The setters take SyncRoot again; C# locks are re-entrant on the same thread, so
				// this nested lock does not deadlock.
				StartValue = from;
				EndValue = to;
			}
		}

		/// <summary>
		/// 現在のプロパティーの値を、アニメーションの開始値に設定します。
		/// </summary>
		public void SetStartValueToCurrent()
		{
			lock (SyncRoot)
			{
				// The cast fails if the property's boxed value is not an Int32, so the target
				// property must match ValueType.
				StartValue = (int)GetValue();
			}
		}
	}
}
