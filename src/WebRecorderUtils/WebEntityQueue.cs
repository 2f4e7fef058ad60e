/*
 * Runs a single-consumer pipeline: ConsumeAsync creates a fresh BlockingCollection and starts a
 * named thread that takes entities in order and raises ProcessEntityEvent for each. Producers call
 * Enqueue, CompleteAdding lets the consumer drain the queue and exit, and WaitForThreadToFinish
 * blocks until it has. Queue exists only after ConsumeAsync, so that call must come first. lockObj
 * serializes enqueueing, completing and restarting, so an add never races a CompleteAdding.
 */
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace WebRecorderUtils
{
    public class WebEntityQueue<T>
    {
        private Logger logger = LogManager.GetCurrentClassLogger();

        private BlockingCollection<T> Queue { get; set; }

        private Thread ConsumerThread { get; set; }

        private string QueueName { get; set; }

        public event ProcessEntity ProcessEntityEvent;
        /// <summary>
        /// Handler signature; handlers run on the consumer thread, one entity at a time.
        /// </summary>
        public delegate void ProcessEntity(T entity);

        /// <summary>
        /// Constructor
        /// </summary>
        public WebEntityQueue() : this(typeof(T).Name)
        {
            
        }

        private object lockObj = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="queueName"></param>
        public WebEntityQueue(string queueName)
        {
            QueueName = queueName;
        }

        public void Enqueue(T entity)
        {
            lock (lockObj)
            {
                // Checked under the lock, because Add on a collection marked complete throws.
                if(Queue.IsCompleted || Queue.IsAddingCompleted)
                {
                    logger.Debug("Entity enqueue was ignored. queue is completed. Entity: " + entity);
                    return;
                }
                if (entity == null)
                {
                    try
                    {
                        // Captures the current stack so the log shows which caller passed null.
                        logger.Warn("Entity enqueue was ignored. entity is null, call stack: " + new StackTrace().ToString());
                        return;
                    }catch (Exception)
                    {
                        logger.Warn("Entity enqueue was ignored. entity is null");
                        return;
                    }                    
                }                
                Queue.Add(entity);
            }
            
        }

        private void Consume()
        {
            // Blocks while the queue is empty, and ends only once adding is complete and every
            // queued item has been taken.
            foreach (T entity in Queue.GetConsumingEnumerable())
            {
                // With no subscriber, the entity is still taken and then dropped.
                if(this.ProcessEntityEvent != null)
                {
                    try
                    {
                        this.ProcessEntityEvent(entity);
                    }
                    catch(Exception err)
                    {
                        // Handler exceptions are logged, and the loop moves on to the next entity.
                        logger.ErrorException("Error processing entity. entity: " + entity.ToString(), err);
                    }
                }
            }
        }

        public void ConsumeAsync()
        {
            lock (lockObj)
            {                
                // A call while the thread is still alive keeps the queue that thread reads.
                if (this.ConsumerThread == null || !this.ConsumerThread.IsAlive)
                {
                    // A new collection is made for each start, because a collection marked
                    // complete cannot accept items again.
                    Queue = new BlockingCollection<T>();
                    this.ConsumerThread = new Thread(new ParameterizedThreadStart((x) =>
                    {
                        this.Consume();
                    }));
                    this.ConsumerThread.Name = QueueName + "ConsumerThread";
                    // Threads are foreground by default, so this one can keep the process running
                    // until the queue is completed and drained.
                    this.ConsumerThread.Start(); 
                }
            }
        }

        public void CompleteAdding()
        {
            lock (lockObj)
            {
                this.Queue.CompleteAdding();
            }           
        }

        public void WaitForThreadToFinish()
        {
            // Polls every 20 ms; it returns at once if ConsumeAsync was never called, and never
            // returns if CompleteAdding is not called.
            while (this.ConsumerThread != null && this.ConsumerThread.IsAlive)
            {
                Thread.Sleep(TimeSpan.FromMilliseconds(20));
            }
        }

    }
}
