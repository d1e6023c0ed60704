/*
 * Runs a list of actions on a fixed set of background threads, one item per thread per batch. The
 * calling thread puts items into per-thread slots, wakes each slot's thread through its event,
 * then blocks until the last worker's counter increment matches the batch size and sets a shared
 * event. Shutdown sets a flag, wakes every thread and joins them.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

public class ZeroAllocWorkerPool {
	readonly Thread[] workers;
	readonly AutoResetEvent[] workEvents;
	readonly AutoResetEvent[] doneEvents;
	readonly ManualResetEventSlim allDoneEvent;

	Action[] workItems;
	volatile int workCount;
	volatile int completedCount;
	volatile bool shutdown;

	public ZeroAllocWorkerPool(int threadCount) {
		workers = new Thread[threadCount];
		workEvents = new AutoResetEvent[threadCount];
		doneEvents = new AutoResetEvent[threadCount];
		allDoneEvent = new ManualResetEventSlim(false);
		workItems = new Action[threadCount];

		for (int i = 0; i < threadCount; i++) {
			var threadIndex = i; // Closure capture
			workEvents[i] = new AutoResetEvent(false);
			doneEvents[i] = new AutoResetEvent(false);
			workers[i] = new Thread(() => WorkerLoop(threadIndex)) {
				IsBackground = true,
				Name = $"SimWorker_{threadIndex}"
			};
			workers[i].Start();
		}
	}

	void WorkerLoop(int threadIndex) {
		while (!shutdown) {
			workEvents[threadIndex].WaitOne();

			// Rechecked after waking because Shutdown sets every event to release this wait.
			if (shutdown)
				break;

			// The finally block counts a throwing item as finished, so the caller's batch wait
			// still ends.
			try {
				var workItem = workItems[threadIndex];
				if (workItem != null)
					workItem();
			} finally {
				// Signal completion - use Interlocked for thread safety
				if (Interlocked.Increment(ref completedCount) == workCount)
					allDoneEvent.Set();
			}
		}
	}

	public void ExecuteInParallel(IReadOnlyList<Action> work) {
		if (work.Count == 0)
			return;

		// Items run in batches of at most the thread count; each batch completes before the next starts.
		for (int start = 0; start < work.Count; start += workers.Length) {
			// With 10 items and 4 threads, the batches are 4, 4, then 2, and only slots 0 and 1
			// run in the last batch.
			workCount = Math.Min(work.Count - start, workers.Length);
			// Both resets happen before any event is set, so no worker counts toward a stale
			// batch.
			completedCount = 0;
			allDoneEvent.Reset();

			// Assign work items
			for (int i = 0; i < workCount; i++) {
				workItems[i] = work[start + i];
				workEvents[i].Set();
			}

			allDoneEvent.Wait();
		}
	}

	public void Shutdown() {
		shutdown = true;
		foreach (var evt in workEvents)
			evt.Set();
		foreach (var worker in workers)
			worker.Join();
	}
}
