/*
 * Checks the locking rules that ApplicationDbContextFactory enforces on a file-backed SQLite
 * database. The rules are: many readers at once, only one writer at a time, and no reader while a
 * writer is active. Each task increments a shared counter while it holds a context, records the
 * highest value it sees under a lock, then decrements. The expected maximum shows how many
 * contexts were open at the same time. The constructor deletes and recreates the db2 folder and
 * Dispose removes it. Each test therefore starts without a database file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using qualelia.MS.Server.Database;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace qualelia.MS.Server.Test.Database
{
    public class ApplicationDbContextFactoryTests : IDisposable
    {
        private const string dbDir = @".\db2";
        private const string dbFile = "msServer.db";

        public ApplicationDbContextFactoryTests()
        {
            if (Directory.Exists(dbDir))
            {
                Directory.Delete(dbDir, true);
            }
            Directory.CreateDirectory(dbDir);
        }

        [Fact]
        public void AllowParallelReadAccess()
        {
            // One event per task lets every reader signal that it holds a context before any of
            // them continues.
            int numTasks = 10;
            List<Task> tasks = new List<Task>(numTasks);
            List<ManualResetEvent> resetEvents = new List<ManualResetEvent>(numTasks);
            for (int i = 0; i < numTasks; ++i)
            {
                resetEvents.Add(new ManualResetEvent(false));
            }

            var dbFactory = new ApplicationDbContextFactory(Path.Combine(dbDir, dbFile));
            int counter = 0;
            int maxConcurrentTasks = 0;
            object threadLock = new object();
            for (int taskId = 0; taskId < numTasks; ++taskId)
            {
                int id = taskId;
                // Copying taskId into id gives each closure its own index; the loop variable would
                // keep changing while tasks start.
                tasks.Add(Task.Factory.StartNew(() =>
                {
                    using (var db = dbFactory.CreateDbContext())
                    {
                        Interlocked.Increment(ref counter);
                        resetEvents[id].Set();
                        var waitHandles = resetEvents.ToArray();
                        // No task passes this wait until all 10 tasks hold a read context at once.
                        // If reads were serialized, the first reader would block here forever,
                        // because the other readers could never get a context.
                        WaitHandle.WaitAll(waitHandles);
                        lock (threadLock)
                        {
                            // Each task takes this lock before its own decrement, so the first
                            // task to enter sees counter at 10. This makes maxConcurrentTasks 10.
                            if (counter > maxConcurrentTasks)
                            {
                                maxConcurrentTasks = counter;
                            }
                        }
                        Interlocked.Decrement(ref counter);
                    }
                }));
            }

            Task.WaitAll(tasks.ToArray());
            // Each increment is matched by a decrement, so a nonzero count would mean a task did
            // not finish its body.
            Assert.Equal(0, counter);
            Assert.Equal(numTasks, maxConcurrentTasks);

            foreach (var re in resetEvents)
            {
                re.Dispose();
            }
        }

        [Fact]
        public void DoesNotAllowParallelWriteAccess()
        {
            // If writers are serialized, the five 500 ms sleeps run one after another, and the
            // counter never goes above 1.
            int numTasks = 5;
            List<Task> tasks = new List<Task>(numTasks);

            var dbFactory = new ApplicationDbContextFactory(Path.Combine(dbDir, dbFile));
            int counter = 0;
            int maxConcurrentTasks = 0;
            object threadLock = new object();
            for (int taskId = 0; taskId < numTasks; ++taskId)
            {
                tasks.Add(Task.Factory.StartNew(() =>
                {
                    // Passing true asks for a writable context, which is the case under test here.
                    using (var db = dbFactory.CreateDbContext(true))
                    {
                        Interlocked.Increment(ref counter);
                        Thread.Sleep(500); // Force the tasks to run longer. We want to see a collision.
                        lock (threadLock)
                        {
                            if (counter > maxConcurrentTasks)
                            {
                                maxConcurrentTasks = counter;
                            }
                        }
                        Interlocked.Decrement(ref counter);
                    }
                }));
            }

            Task.WaitAll(tasks.ToArray());
            Assert.Equal(0, counter);
            // A value of 2 or more would mean two writable contexts were open at once.
            Assert.Equal(1, maxConcurrentTasks);
        }

        [Fact]
        public void DoesNotAllowReadDuringWrite()
        {
            var dbFactory = new ApplicationDbContextFactory(Path.Combine(dbDir, dbFile));
            int counter = 0;
            int maxConcurrentTasks = 0;
            object threadLock = new object();
            using (AutoResetEvent resetEvent = new AutoResetEvent(false))
            {
                // The reader starts only after the writer signals that it holds its context, so
                // the reader's request always comes while a write is in progress.
                Task readTask = Task.Factory.StartNew(() =>
                {
                    resetEvent.WaitOne(); // So that the write task gets started first.
                    using (var db = dbFactory.CreateDbContext())
                    {
                        Interlocked.Increment(ref counter);
                        lock (threadLock)
                        {
                            if (counter > maxConcurrentTasks)
                            {
                                maxConcurrentTasks = counter;
                            }
                        }
                        Interlocked.Decrement(ref counter);
                    }
                });
                Task writeTask = Task.Factory.StartNew(() =>
                {
                    using (var db = dbFactory.CreateDbContext(true))
                    {
                        Interlocked.Increment(ref counter);
                        // The event is signalled after the increment, so if the reader got a
                        // context at once, it would see counter 2.
                        resetEvent.Set();
                        Thread.Sleep(500); // Force the write task to run longer. We want to see a collision.
                        lock (threadLock)
                        {
                            if (counter > maxConcurrentTasks)
                            {
                                maxConcurrentTasks = counter;
                            }
                        }
                        Interlocked.Decrement(ref counter);
                    }
                });

                Task.WaitAll([readTask, writeTask]);
                Assert.Equal(0, counter);
                // A maximum of 1 shows the reader's context was created only after the writer had
                // released its own.
                Assert.Equal(1, maxConcurrentTasks);
            }
        }

        [Fact]
        public void DoesNotAllowWriteDuringRead()
        {
            var dbFactory = new ApplicationDbContextFactory(Path.Combine(dbDir, dbFile));
            int counter = 0;
            int maxConcurrentTasks = 0;
            object threadLock = new object();
            using (AutoResetEvent resetEvent = new AutoResetEvent(false))
            {
                // This mirrors the previous test with the roles reversed: the writer waits until
                // the reader holds a context.
                Task writeTask = Task.Factory.StartNew(() =>
                {
                    resetEvent.WaitOne(); // So that the read task gets started first.
                    using (var db = dbFactory.CreateDbContext(true))
                    {
                        Interlocked.Increment(ref counter);
                        lock (threadLock)
                        {
                            if (counter > maxConcurrentTasks)
                            {
                                maxConcurrentTasks = counter;
                            }
                        }
                        Interlocked.Decrement(ref counter);
                    }
                });
                Task readTask = Task.Factory.StartNew(() =>
                {
                    using (var db = dbFactory.CreateDbContext())
                    {
                        Interlocked.Increment(ref counter);
                        resetEvent.Set();
                        Thread.Sleep(500); // Force the read task to run longer. We want to see a collision.
                        lock (threadLock)
                        {
                            if (counter > maxConcurrentTasks)
                            {
                                maxConcurrentTasks = counter;
                            }
                        }
                        Interlocked.Decrement(ref counter);
                    }
                });

                Task.WaitAll([readTask, writeTask]);
                Assert.Equal(0, counter);
                // A maximum of 1 shows the writable context waited for the open read context to be
                // disposed.
                Assert.Equal(1, maxConcurrentTasks);
            }
        }

        #region IDISPOSABLE METHODS

        public void Dispose()
        {
            // Deleting the folder removes the database file, so the next test cannot see data
            // written by this one.
            Directory.Delete(dbDir, true);
        }
        #endregion
    }
}
