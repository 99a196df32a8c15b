/*
 * Rotates a quaternion property from a start value to an end value. Each tick blends the pair by
 * frameRelativeTime and writes the result through SetValue. Both ends are written under SyncRoot.
 * SetStartValueToCurrent can take the start from the property's present value.
 */
using System;
using System.ComponentModel;
using Microsoft.DirectX;
using MELMEREN.XSpace.Design;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// 指定した開始値から終了値へとクォータニオンのプロパティーの値を遷移させるアニメーターです。
	/// </summary>
	/// <remarks>
	/// このクラスはクォータニオンのプロパティーの値を指定した開始値から終了値へと遷移させる場合に使います。
	/// </remarks>
	public class XQuaternionAnimator : XSpritePropertyAnimator
	{
		internal Quaternion startValue;
		internal Quaternion endValue;
		Quaternion value = new Quaternion();

		/// <summary>
		/// アニメーターが担当するプロパティーの値の型を取得します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public override Type ValueType
		{
			get
			{
				return typeof(Quaternion);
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
			// Slerp moves at a constant angular speed along the arc, so 0.5 gives the halfway
			// rotation rather than a straight average of the components.
			value = Quaternion.Slerp(startValue, endValue, (float)frameRelativeTime);
			SetValue(value);
		}

		/// <summary>
		/// アニメーションの開始値を取得または設定します。
		/// </summary>
		[TypeConverter(typeof(QuaternionConverter))]
		public Quaternion StartValue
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
		[TypeConverter(typeof(QuaternionConverter))]
		public Quaternion EndValue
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
		public void Set(Quaternion from, Quaternion to)
		{
			lock (SyncRoot)
			{
				// One lock around both writes keeps other holders of SyncRoot from seeing a new
				// start paired with an old end. The setters re-enter that lock, which C# allows on
				// the same thread.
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
				// Unboxing throws an InvalidCastException if the property does not hold a
				// Quaternion.
				StartValue = (Quaternion)GetValue();
			}
		}
	}
}
