using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using log4net;

namespace VellaLix.Service.RestAPI.Rx
{
    public static class RxExtensions
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RxExtensions));

        /// <summary>
        /// Subscribes; an error of the stream is logged, never rethrown.
        /// </summary>
        public static IDisposable XySubscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(onNext, e => log.Error("rx stream failed", e));
        }

        public static IDisposable XySubscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return source.Subscribe(onNext, onError);
        }

        /// <summary>
        /// The subscription (and so the sending of the request) happens on the task pool.
        /// </summary>
        public static IObservable<T> SubscribeOnTaskPool<T>(this IObservable<T> source)
        {
            return source.SubscribeOn(TaskPoolScheduler.Default);
        }
    }
}
