/*
 * Steps a billboard sprite through a range of image frames and blends its color filter, on top of
 * the path movement it inherits. UpdateAnimationInfo turns the start and end frames into a
 * direction, a frame count and a slice width. It runs again whenever a frame bound changes.
 * OnAnimate reads those cached values on each tick, after the base class has placed the sprite and
 * after the time has been mapped through the phase loop.
 */
using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.ComponentModel;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// スプライトのアニメーションを管理するアニメーターです。
	/// </summary>
	/// <remarks>
	/// スプライトの移動やフレーム変更などのアニメーションに利用できます。<br/>
	/// </remarks>
	public class XBillboardSpriteAnimator : XSimpleSpriteAnimator
	{
		internal int startFrame;

		internal int endFrame;

		/// <summary>
		/// Frames from start to end inclusive, so a range of 2 to 5 gives 4.
		/// </summary>
		internal int frameCount;

		/// <summary>
		/// True when the frames count down, that is, when the start is above the end.
		/// </summary>
		internal bool frameBack;

		/// <summary>
		/// Share of the phase-mapped time that each frame is shown for, set in UpdateAnimationInfo.
		/// </summary>
		internal double frameTime;

		/// <summary>
		/// Both ends default to White, so the filter stays constant until a color is set.
		/// </summary>
		internal Color startColorFilter = Color.White;
		internal Color endColorFilter = Color.White;

		/// <summary>
		/// MELMEREN.XSpace.XBillboardSpriteAnimator クラスの新しいインスタンスを初期化します。
		/// </summary>
		public XBillboardSpriteAnimator()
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
			// The path movement runs first; the frame and color steps below only add to it.
			base.OnAnimate(relativeTime, frameRelativeTime, backward);
			// From here on, frameRelativeTime is the point in the frame loop, and the phase loop
			// mode may overwrite backward.
			frameRelativeTime = GetPhaseRelativeTime(frameRelativeTime, ref backward);

			XBillboardSprite sprite = BillboardSprite;

			if (sprite != null)
			{
				if (frameCount > 1)
				{
					int frameOffset;

					// The ends are clamped rather than divided, so a time of 1 or more lands
					// exactly on the last frame and not one beyond it.
					if (frameRelativeTime <= 0)
					{
						frameOffset = 0;
					}
					else if (frameRelativeTime >= 1.0)
					{
						frameOffset = frameCount - 1;
					}
					else 
					{
						// Example: frames 2 to 5 without ping-pong give a frameTime of 0.25, so a
						// time of 0.6 gives offset 2 and frame 4.
						frameOffset = (int)(frameRelativeTime / frameTime);

						if (backward)
						{
							// When running backward, the same time of 0.6 gives offset 3 and frame
							// 5, one step further along.
							frameOffset++;
						}
					}
					
					// Offsets are subtracted when the range runs downward, so a range of 5 to 2 at
					// offset 1 shows frame 4.
					sprite.Frame = frameBack ? startFrame - frameOffset : startFrame + frameOffset;
				}
				else 
				{
					sprite.Frame = startFrame;
				}

				// The color uses the same phase-mapped time, so it repeats along with the frame
				// loop.
				sprite.ColorFilter = ColorOperator.Lerp(startColorFilter, endColorFilter, (float)frameRelativeTime);
			}			
		}
		
		/// <summary>
		/// アニメーションの対象となるスプライトを BillboardSprite 構造体で表す設定値を取得または設定します。<br/>
		/// </summary>
		/// <remarks>
		/// このプロパティを設定するか、Sprite プロパティを設定して対象スプライトを指定します。
		/// </remarks>
		public XBillboardSprite BillboardSprite
		{
			get
			{
				// Null when no sprite is attached or the attached sprite is of another type, which
				// is why OnAnimate checks for null.
				return Sprite as XBillboardSprite;
			}
			set
			{
				Sprite = value;
			}
		}

		/// <summary>
		/// スプライトの表示フレームを UseAnimationFrame プロパティーを true にして変更する機能を利用する場合には、現在の表示フレームを表す 0 以上の整数を指定します。<br/>
		/// 対象となるスプライトが、フレーム・アニメーションに対応している場合に有効です。<br/>
		/// </summary>
		/// <remarks>
		/// スプライトは表示する画像フレームを変更できます。<br/>
		/// このクラスで、UseAnimationFrame を true にしてスプライトの画像変更をアニメーションさせるために利用します。
		/// </remarks>
		public override int CurrentFrame
		{
			get
			{
				// Used without a null check, so this property needs an XBillboardSprite to be
				// attached.
				return BillboardSprite.Frame;
			}

			set
			{
				BillboardSprite.Frame = value;
			}
		}

		/// <summary>
		/// アニメーションの対象となるスプライトが変更された際に呼び出されます。<br/>
		/// スプライトの各プロパティに対するアニメーションを初期化する処理を記述します。<br/>
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void UpdateAnimationInfo()
		{
			base.UpdateAnimationInfo();

			frameBack = startFrame > endFrame;
			frameCount = Math.Abs(endFrame - startFrame) + 1;

			// A PhaseLoop other than None takes precedence; when it is None, the inherited
			// phaseLoop value decides.
			if ((phaseLoopType == XAnimationLoop.None ? phaseLoop : phaseLoopType) == XAnimationLoop.PingPong)
			{
				// Ping-pong splits the time into one slice fewer than there are frames, so 4
				// frames give 1/3 and the last frame appears only at the turn.
				frameTime = (frameCount > 1) ? (1 / (double)(frameCount - 1)) : 1.0;
			}
			else 
			{
				// Otherwise each frame gets an equal slice, so 4 frames give 0.25 each.
				frameTime = (frameCount > 1) ? (1 / (double)frameCount) : 1.0;
			}
		}

		/// <summary>
		/// UseAnimationFrame プロパティーの設定を true にしてスプライトの画像の変更に利用する場合には、
		/// アニメーションを開始するフレームを 0 以上の整数で指定します。<br/>
		/// 対象となるスプライトが、フレーム・アニメーションに対応している場合に有効です。<br/>
		/// </summary>
		/// <remarks>
		/// スプライトは表示する画像フレームを変更できます。<br/>
		/// このクラスで、スプライトのアニメーション開始と終了のフレームを設定し、
		/// その間のアニメーションが一連の移動中に実行されます。
		/// </remarks>
		public override int StartFrame
		{
			get
			{
				return startFrame;
			}
			set
			{
				lock (SyncRoot)
				{
					if (value < 0)
					{
						throw new ArgumentOutOfRangeException("value", value, string.Empty);
					}

					XBillboardSprite spr = BillboardSprite;
					// The upper bound is checked only when a billboard sprite is attached; without
					// one, any value of zero or more is kept.
					if (spr != null && value >= spr.FrameCount)
					{
						throw new ArgumentOutOfRangeException("value", value, string.Empty);
					}

					startFrame = value;
					// Recomputes the count, direction and slice width so that the next tick uses
					// the new range.
					UpdateAnimationInfo();
				}
			}
		}

		/// <summary>
		/// UseAnimationFrame プロパティーの設定を true にしてスプライトの画像の変更に利用する場合には、
		/// アニメーションを終了するフレームを 0 以上の整数で指定します。<br/>
		/// 対象となるスプライトが、フレーム・アニメーションに対応している場合に有効です。<br/>
		/// </summary>
		/// <remarks>
		/// スプライトは表示する画像フレームを変更できます。<br/>
		/// このクラスで、スプライトのアニメーション開始と終了のフレームを設定し、
		/// その間のアニメーションが一連の移動中に実行されます。
		/// </remarks>
		public override int EndFrame
		{
			get
			{
				return endFrame;
			}
			set
			{
				lock (SyncRoot)
				{
					if (value < 0)
					{
						throw new ArgumentOutOfRangeException("value", value, string.Empty);
					}

					XBillboardSprite spr = BillboardSprite;

					if (spr != null && value >= spr.FrameCount)
					{
						throw new ArgumentOutOfRangeException("value", value, string.Empty);
					}
					
					endFrame = value;
					UpdateAnimationInfo();
				}
			}
		}

		/// <summary>
		/// 開始時の表示色を取得または設定します。
		/// </summary>
		/// <remarks>
		/// スプライトは画像に使っているテクスチャーの色要素との乗算によって、
		/// 実際に表示する色を決定する機能を持っています。<br/>
		/// このプロパティを変更することで、スプライトの色彩が変更され、
		/// 一連の移動中に指定の色へと変化していくアニメーションを作成できます。
		/// </remarks>
		public override Color StartColorFilter
		{
			get
			{
				return startColorFilter;
			}
			set
			{
				lock (SyncRoot)
				{
					// No recompute is needed, because OnAnimate reads both colors directly on each
					// tick.
					startColorFilter = value;
				}
			}
		}

		/// <summary>
		/// 終了時の表示色を取得または設定します。
		/// </summary>
		/// <remarks>
		/// スプライトは画像に使っているテクスチャーの色要素との乗算によって、
		/// 実際に表示する色を決定する機能を持っています。<br/>
		/// このプロパティを変更することで、スプライトの色彩が変更され、
		/// 一連の移動中に指定の色へと変化していくアニメーションを作成できます。
		/// </remarks>
		public override Color EndColorFilter
		{
			get
			{
				return endColorFilter;
			}
			set
			{
				lock (SyncRoot)
				{
					endColorFilter = value;
				}
			}
		}
	}
}
