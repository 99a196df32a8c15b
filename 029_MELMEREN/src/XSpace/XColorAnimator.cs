using System;
using System.ComponentModel;
using System.Drawing;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// 指定した開始値から終了値へと Color 構造体のプロパティーの値を遷移させるアニメーターです。
	/// </summary>
	/// <remarks>
	/// このクラスは Color 構造体のプロパティーの値を指定した開始値から終了値へと遷移させる場合に使います。
	/// </remarks>
	public class XColorAnimator : XSpritePropertyAnimator
	{
		internal Color startValue;
		internal Color endValue;
		Color value = new Color();

		/// <summary>
		/// アニメーターが担当するプロパティーの値の型を取得します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public override Type ValueType
		{
			get
			{
				return typeof(Color);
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
			// All four channels, alpha included, are blended by the same factor, so fading between
			// colours also fades their transparency.
			value = Microsoft.DirectX.Direct3D.ColorOperator.Lerp(startValue, endValue, (float) frameRelativeTime);
			SetValue(value);
		}

		/// <summary>
		/// アニメーションの開始値を取得または設定します。
		/// </summary>
		public Color StartValue
		{
			get
			{
				return startValue;
			}
			set
			{
				lock (SyncRoot)
				{
					// Set after construction; the default is an all-zero Color.
					startValue = value;
				}
			}
		}

		/// <summary>
		/// アニメーションの終了値を取得または設定します。
		/// </summary>
		public Color EndValue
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
		public void Set(Color from, Color to)
		{
			lock (SyncRoot)
			{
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
				// The property must hold a boxed Color.
				StartValue = (Color)GetValue();
			}
		}
	}
}
