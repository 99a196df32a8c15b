/*
 * Moves a Vector3 property in a straight line from a start value to an end value. Each setter
 * refreshes the cached difference of end minus start. This leaves OnAnimate only one multiply and
 * one add per tick before it hands the result to SetValue.
 */
using System;
using System.ComponentModel;
using Microsoft.DirectX;
using MELMEREN.XSpace.Design;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// 指定した開始値から終了値へとベクターのプロパティーの値を遷移させるアニメーターです。
	/// </summary>
	/// <remarks>
	/// このクラスはベクトルのプロパティーの値を指定した開始値から終了値へと遷移させる場合に使います。
	/// </remarks>
	public class XVector3Animator : XSpritePropertyAnimator
	{
		internal Vector3 startValue;
		internal Vector3 endValue;
		Vector3 value = new Vector3();
		/// <summary>
		/// Stays equal to endValue minus startValue only while both ends are changed through the
		/// setters.
		/// </summary>
		Vector3 deltaValue = new Vector3();

		/// <summary>
		/// アニメーターが担当するプロパティーの値の型を取得します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public override Type ValueType
		{
			get
			{
				return typeof(Vector3);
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
			// Example: a start of (0,0,0), an end of (10,4,0) and a time of 0.25 give (2.5,1,0).
			value = startValue + deltaValue * (float)frameRelativeTime;
			SetValue(value);
		}

		/// <summary>
		/// アニメーションの開始値を取得または設定します。
		/// </summary>
		[TypeConverter(typeof(Vector3Converter))]
		public Vector3 StartValue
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
					deltaValue = endValue - startValue;
				}
			}
		}

		/// <summary>
		/// アニメーションの終了値を取得または設定します。
		/// </summary>
		[TypeConverter(typeof(Vector3Converter))]
		public Vector3 EndValue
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
					deltaValue = endValue - startValue;
				}
			}
		}

		/// <summary>
		/// 開始値と終了値を座標で設定します。
		/// </summary>
		/// <param name="from">開始値</param>
		/// <param name="to">終了値</param>
		public void Set(Vector3 from, Vector3 to)
		{
			lock (SyncRoot)
			{
				// Between these two calls, the difference briefly uses the old end. The second
				// setter corrects it, and the outer lock hides that in-between state from other
				// holders of SyncRoot.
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
				// Unboxing throws an InvalidCastException if the property does not hold a Vector3.
				StartValue = (Vector3)GetValue();
			}
		}
	}
}
