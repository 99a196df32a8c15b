/*
 * Checks that characters read ahead through a tap's lookahead reader are delivered again by the
 * tap, and that a CharQueue keeps order and indexing once dequeuing and enqueuing move its
 * contents.
 */
using System.IO;
using MELMEREN.Collections.Specialized;
using MELMEREN.IO;
using Xunit;

namespace MELMEREN.Tests
{
	// The parser engine (003) reads its input through TapTextReader, whose lookahead
	// reader caches characters in a CharQueue that the main reader then delivers again.
	public class ParserInputTests
	{
		[Fact]
		public void LookaheadCharactersAreDeliveredAgainByTheTap()
		{
			var tap = new TapTextReader(new StringReader("abcdef"));
			var ahead = tap.CreateLookaheadReader();
			Assert.Equal('a', (char)ahead.Read());
			Assert.Equal('b', (char)ahead.Read());
			Assert.Equal('c', (char)ahead.Read());
			Assert.Equal('a', (char)tap.Read());
			// After 'a', Skip(3) passes b, c and d, so the tap then reads 'e'.
			tap.Skip(3);
			Assert.Equal('e', (char)tap.Read());
			Assert.Equal('f', (char)ahead.Read());
		}

		[Fact]
		public void QueueKeepsOrderWhenItsBufferWrapsAround()
		{
			var queue = new CharQueue();
			for (int i = 0; i < 60; i++) queue.Enqueue('x');
			Assert.Equal(50, queue.Dequeue(50));
			for (int i = 0; i < 20; i++) queue.Enqueue((char)('a' + i));
			Assert.Equal(30, queue.Count);
			// Ten 'x' remain at indexes 0 to 9; letters 'a' to 't' follow at 10 to 29.
			Assert.Equal('x', queue[9]);
			Assert.Equal('a', queue[10]);
			Assert.Equal('t', queue[29]);
			char c;
			for (int i = 0; i < 10; i++) queue.Dequeue(out c);
			Assert.True(queue.Dequeue(out c));
			Assert.Equal('a', c);
		}
	}
}
