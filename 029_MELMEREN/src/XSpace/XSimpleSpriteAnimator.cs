using System.Drawing;
using MELMEREN.XSpace.Design;
using MELMEREN.XUtility;
using System.ComponentModel;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// 単純移動のアニメーションを管理するアニメーターです。
	/// </summary>
	/// <remarks>
	/// スプライトの移動やフレーム変更などのアニメーションに利用できます。<br/>
	/// </remarks>
	public class XSimpleSpriteAnimator : XPathAnimator
	{
		internal XSplinePath linePath;

		/// <summary>
		/// MELMEREN.XSpace.XSimpleSpriteAnimator クラスの新しいインスタンスを初期化します。
		/// </summary>

		public XSimpleSpriteAnimator()
		{
			// The path is kept as exactly two points: index 0 is the start and index 1 the end.
			// StartPosition and EndPosition depend on these indexes.
			linePath = new XSplinePath();

			linePath.Add(Vector3.Empty);
			linePath.Add(Vector3.Empty);

			// スプライトの単純移動があまりにも曲がりすぎるので，
			// デフォルト値を緩めた．

			linePath.BendingPower = 0.0f;

			// Installs linePath as the path used by the base class.
			SetLinePath();
		}

		bool moveCurrentPositionToEndPosition;

		/// <summary>
		/// 次の移動の開始位置を現在の位置からにするかどうかを取得または設定します。
		/// </summary>
		/// <remarks>
		/// true に設定すると現在の位置から次の移動を開始できます。<br/>
		/// この機能は、移動後に複数回アニメーションさせることで、
		/// 連続した動きを簡単に作成可能にします。
		/// </remarks>
		public bool MoveCurrentPositionToEndPosition
		{
			get
			{
				lock (SyncRoot)
				{
					return moveCurrentPositionToEndPosition;
				}
			}
			set
			{
				lock (SyncRoot)
				{
					moveCurrentPositionToEndPosition = value;
				}
			}
		}

		bool moveCurrentPositionToStartPosition;

		/// <summary>
		/// 移動の終了位置を現在の位置からにするかどうかを取得または設定します。
		/// </summary>
		/// <remarks>
		/// true に設定すると移動開始位置（スプライト位置）からではなく、現在の位置から移動を開始できます。<br/>
		/// この機能は、移動中に位置を再設定して移動先を変更することを容易にします。
		/// </remarks>
		public bool MoveCurrentPositionToStartPosition
		{
			get
			{
				lock (SyncRoot)
				{
					return moveCurrentPositionToStartPosition;
				}
			}
			set
			{
				lock (SyncRoot)
				{
					moveCurrentPositionToStartPosition = value;
				}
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
		public virtual int CurrentFrame
		{
			get
			{
				// The base versions return fixed values and ignore writes; only derived animators
				// that support frames give them meaning.
				return 0;
			}
			set
			{
			}
		}

		/// <summary>
		/// 								スプライトのアニメーション開始フレームを表す整数を設定します。<br/>
		/// 								対象となるスプライトが、フレーム・アニメーションに対応している場合に有効です。<br/>
		/// </summary>
		/// <remarks>
		/// スプライトは表示する画像フレームを変更できます。<br/>
		/// このクラスで、スプライトのアニメーション開始と終了のフレームを設定し、
		/// その間のアニメーションが一連の移動中に実行されます。
		/// </remarks>
		public virtual int StartFrame
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		/// <summary>
		/// 								スプライトのアニメーション終了フレームを表す整数を設定します。<br/>
		/// 								対象となるスプライトが、フレーム・アニメーションに対応している場合に有効です。<br/>
		/// </summary>
		/// <remarks>
		/// スプライトは表示する画像フレームを変更できます。<br/>
		/// このクラスで、スプライトのアニメーション開始と終了のフレームを設定し、
		/// その間のアニメーションが一連の移動中に実行されます。
		/// </remarks>
		public virtual int EndFrame
		{
			get
			{
				return 0;
			}
			set
			{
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

		public virtual Color StartColorFilter
		{
			get
			{
				// Without an override the colour filter is reported as transparent and writes are
				// ignored.
				return Color.Transparent;
			}
			set
			{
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
		public virtual Color EndColorFilter
		{
			get
			{
				return Color.Transparent;
			}
			set
			{
			}
		}

		/// <summary>
		/// 						3次元空間における移動開始位置
		/// </summary>
		/// <remarks>
		/// スプライトは3次元の位置設定をすることができます。<br/>
		/// 2次元スプライトと3次元でもスプライトを同時に描いた場合は，
		/// ビューポートの値を変更しても2次元スプライトの位置は変化しません。
		/// </remarks>
		[TypeConverter(typeof(Vector3Converter))]
		public Vector3 StartPosition
		{
			get
			{
				return linePath[0];
			}
			set
			{
				lock (SyncRoot)
				{
					// The end point is written back directly so that the EndPosition setter,
					// which may assign StartPosition again, is not entered from here.
					if (MoveCurrentPositionToEndPosition)
					{
						linePath[1] = EndPosition;
					}

					linePath[0] = value;

					// Reinstalls the path so the base class rebuilds its animation info after the
					// change.
					SetLinePath();
				}
			}
		}

		/// <summary>
		/// 対象とするスプライトの座標を設定します。
		/// </summary>
		/// <param name="x">X方向の座標</param>
		/// <param name="y">Y方向の座標</param>
		/// <param name="z">Z方向の座標</param>
		[DefaultMethod]
		[TemplateCategoryConstraint("3D")]
		public void SetStartPosition(float x, float y, float z)
		{
			StartPosition = new Vector3(x, y, z);
		}

		/// <summary>
		/// 対象とするスプライトの座標を設定します。
		/// </summary>
		/// <param name="x">X方向の座標</param>
		/// <param name="y">Y方向の座標</param>
		[DefaultMethod]
		[TemplateCategoryConstraint("2D")]
		public void SetStartPosition(float x, float y)
		{
			StartPosition = new Vector3(x, y, 0.0f);
		}

		/// <summary>
		/// 対象とするスプライトの座標を設定します。
		/// </summary>
		/// <param name="vector">座標を表す Microsoft.DirectX.Vector3 構造体の値</param>
		[TemplateCategoryConstraint("3D")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void SetStartPosition(Vector3 vector)
		{
			StartPosition = vector;
		}

		/// <summary>
		/// 対象とするスプライトの座標を設定します。
		/// </summary>
		/// <param name="x">X方向の座標</param>
		/// <param name="y">Y方向の座標</param>
		/// <param name="z">Z方向の座標</param>
		[DefaultMethod]
		[TemplateCategoryConstraint("3D")]
		public void SetEndPosition(float x, float y, float z)
		{
			EndPosition = new Vector3(x, y, z);
		}

		/// <summary>
		/// 対象とするスプライトの座標を設定します。
		/// </summary>
		/// <param name="x">X方向の座標</param>
		/// <param name="y">Y方向の座標</param>
		[DefaultMethod]
		[TemplateCategoryConstraint("2D")]
		public void SetEndPosition(float x, float y)
		{
			EndPosition = new Vector3(x, y, 0.0f);
		}

		/// <summary>
		/// 対象とするスプライトの座標を設定します。
		/// </summary>
		/// <param name="vector">座標を表す Microsoft.DirectX.Vector3 構造体の値</param>
		[TemplateCategoryConstraint("3D")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void SetEndPosition(Vector3 vector)
		{
			EndPosition = vector;
		}

		/// <summary>
		/// 対象とするスプライトの座標を設定します。
		/// </summary>
		/// <param name="position">座標を表す System.Drawing.Point の値</param>
		[TemplateCategoryConstraint("2D")]
		public void SetEndPosition(Point position)
		{
			// A Point carries no Z, so the existing end Z is kept.
			SetEndPosition(position.X, position.Y, EndPosition.Z);
		}

		/// <summary>
		/// 対象とするスプライトの座標を設定します。
		/// </summary>
		/// <param name="position">座標を表す System.Drawing.Point の値</param>
		[DefaultMethod]
		[TemplateCategoryConstraint("2D")]
		public void SetStartPosition(Point position)
		{
			// The existing start Z is kept for the same reason.
			SetStartPosition(position.X, position.Y, StartPosition.Z);
		}

		/// <summary>
		/// 移動先の座標を、3次元ベクター構造体で表す設定値を設定します。
		/// </summary>
		/// <remarks>
		/// 3次元座標でスプライトの移動先を設定します。<br/>
		/// 2次元スプライトと3次元でもスプライトを同時に描いた場合は，
		/// ビューポートの値を変更しても2次元スプライトの位置は変化しません。
		/// </remarks>
		[TypeConverter(typeof(Vector3Converter))]
		public Vector3 EndPosition
		{
			get
			{
				return linePath[1];
			}
			set
			{
				lock (SyncRoot)
				{
					if (MoveCurrentPositionToStartPosition)
					{
						// The start is moved to where the sprite is now, so a new target begins
						// from the current position instead of jumping back.
						StartPosition = Position;
					}
					linePath[1] = value;
					SetLinePath();
				}
			}
		}

		/// <summary>
		/// Number of loops the animation runs before it stops; 0 loops on until Stop. Counts only
		/// while Loop is a loop mode (with None the animation runs once).
		/// </summary>
		public int LoopCount
		{
			get
			{
				return loopCount;
			}
			set
			{
				if (value < 0) throw new System.ArgumentOutOfRangeException("value");
				lock (SyncRoot)
				{
					loopCount = value;
				}
			}
		}

		internal XAnimationLoop phaseLoopType = XAnimationLoop.None;
		internal int phaseLoopCount = 1;

		/// <summary>
		/// How the frames (phases) repeat during one pass: with None they run once along the
		/// pass, otherwise PhaseLoopCount times, forward, backward or to and fro.
		/// </summary>
		public XAnimationLoop PhaseLoop
		{
			get
			{
				return phaseLoopType;
			}
			set
			{
				lock (SyncRoot)
				{
					phaseLoopType = value;
					UpdateAnimationInfo();
				}
			}
		}

		/// <summary>
		/// Number of times the frames run through during one pass when PhaseLoop is a loop mode.
		/// </summary>
		public int PhaseLoopCount
		{
			get
			{
				return phaseLoopCount;
			}
			set
			{
				if (value < 1) throw new System.ArgumentOutOfRangeException("value");
				lock (SyncRoot)
				{
					phaseLoopCount = value;
				}
			}
		}

		/// <summary>
		/// Maps the point of the pass to the point of the frames' loop, as PhaseLoop and
		/// PhaseLoopCount say; backward tells whether the frames run from the end.
		/// </summary>
		internal double GetPhaseRelativeTime(double frameRelativeTime, ref bool backward)
		{
			double phases = frameRelativeTime * phaseLoopCount;
			switch (phaseLoopType)
			{
				case XAnimationLoop.Forward:
					backward = false;
					return phases >= phaseLoopCount ? 1.0 : phases - System.Math.Floor(phases);
				case XAnimationLoop.Backward:
					backward = true;
					return phases >= phaseLoopCount ? 0.0 : 1.0 - (phases - System.Math.Floor(phases));
				case XAnimationLoop.PingPong:
					double phase = phases - 2.0 * System.Math.Floor(phases / 2.0);
					backward = phase > 1.0;
					return backward ? 2.0 - phase : phase;
				default:
					return frameRelativeTime;
			}
		}

		/// <summary>
		/// Goes back to the start of the animation: the sprite is put at the start of the first
		/// pass and on its first frame, and a running animation carries on from there.
		/// </summary>
		public void Rewind()
		{
			lock (SyncRoot)
			{
				// A start delay still pending is kept.
				elapsed = System.Math.Min(elapsed, 0.0);
				Animate(0.0, 0.0, phaseLoop == XAnimationLoop.Backward);
			}
		}

		public void SetLinePath()
		{
			lock (SyncRoot)
			{
				// Reassigning Path only when the path object differs avoids an extra
				// UpdateAnimationInfo on every position change.
				if (Path != linePath)
				{
					Path = linePath;
				}
			}
		}
	}
}
