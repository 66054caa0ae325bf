/*
 * Tests the fuzzy matcher's scores and ThreadMarshaller's rule that queued calls run only on the
 * thread that created it, when that thread pumps the queue.
 */
using System;
using System.Reflection;
using System.Threading;
using QFSW.QC.Utilities;
using Xunit;

public class ThreadAndMatcherTests
{
	[Fact]
	public void MatcherScoresEditsButNotSurroundingText()
	{
		OptimalStringAlignmentMatcher matcher = new OptimalStringAlignmentMatcher();
		Assert.Equal(0, matcher.Match("help", "help", true));
		// Text around the query costs nothing: "help" inside "xhelpme" scores 0.
		Assert.Equal(0, matcher.Match("xhelpme", "help", true));
		// Swapping two adjacent letters counts as one edit.
		Assert.Equal(1, matcher.Match("hlep", "help", true));
		Assert.Equal(0, matcher.Match("HELP", "help", false));
		// Case-sensitive, each of the four letters differs, giving 4.
		Assert.Equal(4, matcher.Match("HELP", "help", true));
	}

	[Fact]
	public void MarshallerRunsOtherThreadsCallsOnItsOwnThread()
	{
		ThreadMarshaller marshaller = new ThreadMarshaller();
		int ownerThread = Thread.CurrentThread.ManagedThreadId;
		object result = null;
		// Invoke blocks the caller thread until the owner pumps, which the Join loop below does
		// every 10 ms.
		Thread caller = new Thread(() => result = marshaller.Invoke(new Func<int>(() => Thread.CurrentThread.ManagedThreadId), null));
		caller.Start();
		while (!caller.Join(10)) marshaller.ProcessQueueForInvoke();
		Assert.Equal(ownerThread, result);

		// A call that throws hands its error to the caller, and the calls queued behind it still run.
		IAsyncResult failing = marshaller.BeginInvoke(new Action(() => throw new InvalidOperationException("broken")), null);
		IAsyncResult next = marshaller.BeginInvoke(new Func<int>(() => 2), null);
		marshaller.ProcessQueueForInvoke();
		// The call's error reaches EndInvoke wrapped in a TargetInvocationException.
		Assert.Equal("broken", Assert.Throws<TargetInvocationException>(() => marshaller.EndInvoke(failing)).InnerException.Message);
		Assert.Equal(2, marshaller.EndInvoke(next));

		Exception error = null;
		// Pumping from a thread other than the creator throws TargetException.
		Thread pumper = new Thread(() => error = Record.Exception(marshaller.ProcessQueueForInvoke));
		pumper.Start();
		pumper.Join();
		Assert.IsType<TargetException>(error);
	}
}
