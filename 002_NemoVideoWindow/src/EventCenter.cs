/*
 * One process-wide instance keeps the receivers in registration order, and publishing calls each
 * receiver's OnEvent on the publisher's thread.
 */
using System;
using System.Collections.Generic;

namespace NemoVideoWindow
{
    /// <summary>
    /// Hands each published event to the EventReceivers registered for it.
    /// </summary>
    class EventCenter
    {
        private static readonly EventCenter s_instance = new EventCenter();
        private readonly List<EventReceiver> m_receivers = new List<EventReceiver>();
        private readonly object m_lock = new object();

        public static EventCenter Instance()
        {
            return s_instance;
        }

        public void Register(EventReceiver receiver)
        {
            lock (m_lock)
            {
                // Null and already registered receivers are ignored, so each receiver gets an
                // event once.
                if (receiver != null && !m_receivers.Contains(receiver))
                {
                    m_receivers.Add(receiver);
                }
            }
        }

        public void PublishEvent(EmEventType emEvtType, string strEvtData)
        {
            List<EventReceiver> receivers;
            lock (m_lock)
            {
                // Delivery uses a copy taken under the lock, so receivers can register during
                // delivery and the lock is not held during the callbacks.
                receivers = new List<EventReceiver>(m_receivers);
            }
            foreach (EventReceiver receiver in receivers)
            {
                // A receiver that throws is logged, and the others still get the event.
                try
                {
                    receiver.OnEvent(emEvtType, strEvtData);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex.ToString());
                }
            }
        }
    }
}
