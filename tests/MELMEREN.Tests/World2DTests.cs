/*
 * Tests of the 2D world's runtime, each building its objects fresh and asserting on what they
 * report back. The audio test drives one music segment through the engine's down, up and down
 * states. The queue test checks which message each lookup removes. The movement test steps a
 * Baltie on an area and checks its field. The animator tests advance a sprite's time by fixed
 * steps and read the animator's state and position, or the sprite's frame, after each step.
 */
using System;
using MELMEREN.Baltie;
using MELMEREN.Baltie2D;
using MELMEREN.DirectX.DirectMusic;
using MELMEREN.XSpace;
using Xunit;

namespace MELMEREN.Tests
{
	// Rules of the 2D world's runtime that the built code enforces: sounds play only while the
	// audio engine is up, and Balties' messages are taken by sender and text in the order they
	// came, and an animator with a loop count stops after that many loops and rewinds to its
	// start, and its frames loop as its phase loop says.
	public class World2DTests
	{
		[Fact]
		public void SegmentsPlayOnlyWhileTheEngineIsUp()
		{
			string file = System.IO.Path.GetTempFileName();
			// The segment only needs a file on disk to load; the test never reads its bytes back.
			System.IO.File.WriteAllBytes(file, new byte[] { 82, 73, 70, 70 });
			try
			{
				using (MusicSegment segment = new MusicSegment(file))
				{
					Audio.ShutDown(); // a sample run before this one may have left the engine up
					// Playing before Initialize must throw rather than start a segment.
					Assert.Throws<InvalidOperationException>(() => segment.Play());
					Audio.Initialize();
					try
					{
						using (MusicSegmentState state = segment.Play())
							Assert.Same(segment, state.MusicSegment);
						Assert.NotNull(Audio.Listener3D);
					}
					finally
					{
						// Shutting down in finally leaves the engine down for later tests even if
						// an assertion above fails.
						Audio.ShutDown();
					}
					Assert.False(Audio.IsInitialized);
					Assert.Throws<InvalidOperationException>(() => segment.Play());
				}
			}
			finally
			{
				System.IO.File.Delete(file);
			}
		}

		[Fact]
		public void MessagesAreTakenBySenderAndTextInOrder()
		{
			object a = new object(), b = new object();
			BaltieMessageQueueBase queue = new BaltieMessageQueueBase();
			queue.QueueUp(new BaltieMessageBase(a, null, "hi"));
			queue.QueueUp(new BaltieMessageBase(b, null, "hi"));
			queue.QueueUp(new BaltieMessageBase(a, null, "bye"));
			// No message matches sender b with text "bye", so Get returns null.
			Assert.Null(queue.Get(b, "bye"));
			// A null text matches any text, so b's "hi" is taken.
			Assert.Same(b, queue.Get(b, null).From);
			// a's earlier "hi" is passed over because only the text "bye" matches.
			Assert.Equal("bye", queue.Get(a, "bye").Text);
			// With both filters null, the one message left, a's "hi", is taken.
			Assert.Equal("hi", queue.Get(null, null).Text);
			Assert.Null(queue.Get(null, null));
		}

		[Fact]
		public void GoingEastStepsOntoTheNextFieldAndStopsAtTheEdge()
		{
			Baltie2DArea area = new Baltie2DArea();
			MELMEREN.Baltie2D.Baltie2D baltie = new MELMEREN.Baltie2D.Baltie2D();
			area.Add(baltie);
			baltie.Speed = MELMEREN.Baltie2D.Baltie2D.MaxSpeed;
			baltie.Direction = Baltie2DDirection.East;
			baltie.SetPosition(2, 3);
			// Go returns true when the Baltie moves; one step east raises FieldX by one and leaves
			// FieldY alone.
			Assert.True(baltie.Go());
			Assert.Equal(3, baltie.FieldX);
			Assert.Equal(3, baltie.FieldY);

			baltie.SetPosition(area.FieldCountX - 1, 3);
			// From the last column, east leads off the area, so Go returns false and the position
			// stays.
			Assert.False(baltie.Go());
			Assert.Equal(area.FieldCountX - 1, baltie.FieldX);
			Assert.Equal(3, baltie.FieldY);
		}

		[Fact]
		public void AnAnimatorWithALoopCountStopsAtTheEndOfItsLastLoop()
		{
			XSprite sprite = new XSprite();
			XSimpleSpriteAnimator animator = new XSimpleSpriteAnimator();
			animator.Sprite = sprite;
			animator.SetEndPosition(4, 0);
			animator.Loop = XAnimationLoop.Forward;
			animator.LoopCount = 2;
			animator.Start();
			// One pass takes 1.0 here, so 1.5 is halfway through the second loop.
			sprite.Animate(0.0, 1.5);
			Assert.True(animator.IsRunning);
			sprite.Animate(0.0, 1.0);
			// At 2.5 both loops are done, so the animator stops at the end position instead of
			// wrapping.
			Assert.False(animator.IsRunning);
			Assert.Equal(4f, animator.Position.X, 3);

			// Without a count the loops go on.
			animator.LoopCount = 0;
			animator.Start();
			sprite.Animate(0.0, 2.5);
			Assert.True(animator.IsRunning);
			animator.Stop();
		}

		[Fact]
		public void RewindGoesBackToTheStartAndARunningAnimationCarriesOn()
		{
			XSprite sprite = new XSprite();
			XSimpleSpriteAnimator animator = new XSimpleSpriteAnimator();
			animator.Sprite = sprite;
			animator.SetEndPosition(4, 0);
			animator.Start();
			sprite.Animate(0.0, 1.0);
			Assert.False(animator.IsRunning);
			Assert.Equal(4f, animator.Position.X, 3);
			animator.Rewind();
			Assert.Equal(0f, animator.Position.X, 3);

			animator.Loop = XAnimationLoop.Forward;
			animator.LoopCount = 1;
			animator.Start();
			sprite.Animate(0.0, 0.75);
			// Rewinding mid-run puts the position back at the start but keeps the animation
			// running.
			animator.Rewind();
			Assert.Equal(0f, animator.Position.X, 3);
			Assert.True(animator.IsRunning);
			sprite.Animate(0.0, 0.75);
			Assert.True(animator.IsRunning);
			// A further 0.5 takes the run past one full pass, so the single loop ends.
			sprite.Animate(0.0, 0.5);
			Assert.False(animator.IsRunning);
		}

		[Fact]
		public void APhaseLoopRunsTheFramesThatManyTimesInAPass()
		{
			// The bitmap is cut into four frames, 0 to 3.
			XSprite2D sprite = new XSprite2D(new System.Drawing.Bitmap(40, 10), 4, 1);
			XSimpleSpriteAnimator animator = new XBillboardSpriteAnimator();
			animator.Sprite = sprite;
			animator.EndFrame = 3;
			animator.PhaseLoop = XAnimationLoop.Forward;
			animator.PhaseLoopCount = 2;
			// With two phase loops in a pass, time 0.6 lands early in the second run of frames, so
			// frame 0 shows.
			animator.Animate(0.6, 0.6, false);
			Assert.Equal(0, sprite.Frame);
			animator.Animate(0.4, 0.4, false);
			Assert.Equal(3, sprite.Frame);
			animator.PhaseLoop = XAnimationLoop.None;
			animator.Animate(0.4, 0.4, false);
			Assert.Equal(1, sprite.Frame);
		}
	}
}
