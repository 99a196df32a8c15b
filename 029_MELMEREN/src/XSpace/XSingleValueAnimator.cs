using System;
using System.ComponentModel;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// 指定した開始値から終了値へと単精度浮動小数点型プロパティーの値を遷移させるアニメーターです。
	/// </summary>
	/// <remarks>
	/// このクラスは浮動小数点型のプロパティーの値を指定した開始値から終了値へと遷移させる場合に使います。
	/// </remarks>
	public class XSingleValueAnimator : XSpritePropertyAnimator
	{
		internal float startValue;
		internal float endValue;
		float value;

		/// <summary>
		/// アニメーターが担当するプロパティーの値の型を取得します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public override Type ValueType
		{
			get
			{
				return typeof(Single);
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
			// Linear interpolation in double, then narrowed to float. For start 1, end 3 and a
			// relative time of 0.5 it gives 2.
			value = (float)(startValue + (endValue - startValue) * frameRelativeTime);
			SetValue(value);
		}

		/// <summary>
		/// アニメーションの開始値を取得または設定します。
		/// </summary>
		public float StartValue
		{
			get
			{
				return startValue;
			}
			set
			{
				lock (SyncRoot)
				{
					startValue = value;
				}
			}
		}

		/// <summary>
		/// アニメーションの終了値を取得または設定します。
		/// </summary>
		public float EndValue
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
		public void Set(float from, float to)
		{
			lock (SyncRoot)
			{
				// Both ends are written under one lock, so OnAnimate never sees a new start paired
				// with an old end if it holds the same lock.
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
				// The property must hold a boxed Single; unboxing any other numeric type throws.
				StartValue = (float)GetValue();
			}
		}
	}
}
