/*
 * Tracks one pending request by id and context, and on timeout puts its id on a shared queue to be
 * handled later.
 */
using System;
using System.Threading;
using DRADAVIO.Client;

class RequestItem
{
    RequestTimeoutResultQueue timeoutReqQueue_;
    int timeout_;
    Timer timer_;
    public uint id_ = uint.MaxValue;
    public Object context_;

    public RequestItem(RequestTimeoutResultQueue timeoutReqQueue, uint id, Object context, int timeout)
    {
        timeoutReqQueue_ = timeoutReqQueue;
        id_ = id;
        context_ = context;
        timeout_ = timeout;
        if (0 < timeout_)
        {
            // One-shot: fires once after timeout_ milliseconds. A zero or negative timeout means
            // no timer is created.
            timer_ = new Timer(new TimerCallback(OnRequestTimeOut), null, timeout_, Timeout.Infinite);
        }
    }

    public void OnRequestTimeOut(Object state)
    {
        // Runs on a thread-pool thread, so the queue receives ids from timer threads.
        timeoutReqQueue_.Enqueue(id_);
    }

    /// <summary>
    /// The timer is stopped and disposed; a callback that is already running can still enqueue
    /// the id.
    /// </summary>
    internal void DisableTimer()
    {
        if(timer_ != null) {
            timer_.Change(Timeout.Infinite, Timeout.Infinite);
            timer_.Dispose();
            timer_ = null;
        }
    }
}
