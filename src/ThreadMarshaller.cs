using System.Collections.Generic;
using System.Threading;

public class ThreadMarshaller : System.ComponentModel.ISynchronizeInvoke
{
    private readonly Thread _thread;

    private readonly Queue<InvokeRequest> _executionQueue = new Queue<InvokeRequest>();

    public ThreadMarshaller()
    {
        this._thread = Thread.CurrentThread;
    }

    public bool InvokeRequired => this._thread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId;

    public object Invoke(System.Delegate method, object[] args)
    {
        if (InvokeRequired)
        {
            System.IAsyncResult asyncResult = BeginInvoke(method, args);
            // This blocks until the owning thread calls ProcessQueueForInvoke.
            return EndInvoke(asyncResult);
        }
        else
        {
            return method.DynamicInvoke(args);
        }
    }

    public System.IAsyncResult BeginInvoke(System.Delegate method, object[] args)
    {
        InvokeRequest invokeRecord = new InvokeRequest();
        invokeRecord.Method = method;
        invokeRecord.Arguments = args;
        invokeRecord.CompletedSynchronously = false;
        invokeRecord.AsyncWaitHandle = new ManualResetEvent(false);

        lock (_executionQueue)
        {
            _executionQueue.Enqueue(invokeRecord);
        }

        return invokeRecord;
    }

    public object EndInvoke(System.IAsyncResult result)
    {
        if (!result.IsCompleted)
        {
            // A ManualResetEvent stays signalled, so WaitOne still returns when Set ran before
            // this wait.
            result.AsyncWaitHandle.WaitOne();
        }
        // The owning thread no longer touches the handle once the call is completed.
        result.AsyncWaitHandle.Close();
        // A call that threw gives its error to the caller here.
        if (((InvokeRequest)result).Error != null) throw ((InvokeRequest)result).Error;
        // AsyncState returns the stored Output, which is the delegate's return value.
        return result.AsyncState;
    }

    public void ProcessQueueForInvoke()
    {
        // Queued calls must run on the creating thread, or callers would get results from the
        // wrong thread.
        if (Thread.CurrentThread != _thread)
        {
            throw new System.Reflection.TargetException(this.GetType() + "." + nameof(ProcessQueueForInvoke) + "() must be called from the same thread it was created on (created on thread id: " + _thread.ManagedThreadId + ", called from thread id: " + Thread.CurrentThread.ManagedThreadId);
        }

        bool moreItemsInQueue = true;
        InvokeRequest invokeRecord = null;

        while (moreItemsInQueue)
        {
            // The lock covers only the dequeue, so a delegate that itself calls BeginInvoke can
            // enqueue without blocking. Items it adds are drained in this same pass.
            lock (_executionQueue)
            {
                moreItemsInQueue = _executionQueue.Count > 0;
                if (!moreItemsInQueue)
                {
                    break;
                }

                invokeRecord = _executionQueue.Dequeue();
            }

            // This runs on the owning thread, so Invoke calls the delegate directly. The result, or
            // the error it threw, is stored before the handle is signalled, so a woken caller
            // reads it, and the rest of the queue still runs.
            try
            {
                invokeRecord.Output = Invoke(invokeRecord.Method, invokeRecord.Arguments);
            }
            catch (System.Exception error)
            {
                invokeRecord.Error = error;
            }
            (invokeRecord.AsyncWaitHandle as EventWaitHandle)?.Set();
            // IsCompleted reads this flag; it is set after Set, so a caller that sees it can close
            // the handle.
            invokeRecord.IsCompleted = true;
        }
    }

    private class InvokeRequest : System.IAsyncResult
    {
        public System.Delegate Method;
        public object[] Arguments;

        public object Output { get; set; }

        public System.Exception Error { get; set; }

        public WaitHandle AsyncWaitHandle { get; internal set; }

        public bool CompletedSynchronously { get; set; }

        public bool IsCompleted { get; set; }

        object System.IAsyncResult.AsyncState => Output;

        bool System.IAsyncResult.IsCompleted => IsCompleted;
    }
}
