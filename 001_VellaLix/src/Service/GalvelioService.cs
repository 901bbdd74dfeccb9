/*
 * Builds the single service instance through a static factory and turns annotation and whiteboard
 * callbacks into both .NET events and observer calls. The factory keeps the last created service
 * in a static field and hides it once that service reports it is shut down. DrawingBoardEvents
 * holds one set of events shared by both drawing surfaces. Each subclass passes a fixed sender
 * string to its base constructor, so handlers tell the surfaces apart by the sender argument. Each
 * converter callback raises the matching event first and then forwards the same values to the
 * observer it was built with.
 */
using System;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service.Types;
using VellaLix.Service.Utils;

namespace VellaLix.Service
{
    public class GalvelioServiceFactory
    {
        /// <summary>
        /// Holds the most recently created service. It is null until createGalvelioService runs,
        /// and each later call replaces it.
        /// </summary>
        private static IGalvelioService? gGalvelioService = null;

        /// <summary>
        /// Every call constructs a new implementation and overwrites the stored instance, so a
        /// caller holding the previous one keeps a reference that getGalvelioService no longer
        /// returns.
        /// </summary>
        public static IGalvelioService createGalvelioService(IGalvelioServiceObserver galvelioObServer, String appDataPath,
            bool bDevEnv, WinDeviceType deviceType, int maxRecvVideoStreams = 0, bool useHwCodec = true,
            bool forceBaseRender = false)
        {
            GalvelioServiceImpl galvelioService = new GalvelioServiceImpl(galvelioObServer, appDataPath, bDevEnv, deviceType, maxRecvVideoStreams, useHwCodec, forceBaseRender);
            gGalvelioService = galvelioService;
            return galvelioService;
        }

        public static IGalvelioService? getGalvelioService()
        {
            // Returns null before any service was created and also after the stored one reports
            // IsShutdown, so callers must check for null rather than assume a live service.
            return (gGalvelioService as GalvelioServiceImpl)?.IsShutdown == true ? null : gGalvelioService;
        }
    }

    /// <summary>
    /// Base for the two converters: subclasses call the protected raise methods, and subscribers
    /// attach to the public events.
    /// </summary>
    public class DrawingBoardEvents
    {
        public const string AnnotationSender = "Annotation";
        public const string WhiteboardSender = "Whiteboard";
        /// <summary>
        /// Passed as the sender argument of every event raised here instead of this object, so a
        /// handler receives the string "Annotation" or "Whiteboard".
        /// </summary>
        private readonly string sender;

        public DrawingBoardEvents(string sender)
        {
            this.sender = sender;
        }

        public event EventHandler<WsStatusEventArgs>? ServerConnChangedEvent = null;
        protected void DrawingBoardServerConnChanged(WSConnectionStatus status)
        {
            // With the null-conditional call, nothing is raised and the args object is not even
            // built when no handler is attached.
            ServerConnChangedEvent?.Invoke(sender, new WsStatusEventArgs(status));
        }


        public event EventHandler<DrawingBoardOpenedEventArgs>? OpenedEvent = null;
        protected void DrawingBoardOpened(int width, int height)
        {
            OpenedEvent?.Invoke(sender, new DrawingBoardOpenedEventArgs(width, height));
        }


        public event EventHandler? ClosedEvent = null;
        protected void DrawingBoardClosed()
        {
            ClosedEvent?.Invoke(sender, EventArgs.Empty);
        }


        public event EventHandler<DrawingBoardLineDrawedEventArgs>? LineDrawedEvent = null;
        protected void DrawingBoardLineDrawed(DrawLineResponseData data)
        {
            LineDrawedEvent?.Invoke(sender, new DrawingBoardLineDrawedEventArgs(data));
        }


        public event EventHandler? AllLinesClearedEvent = null;
        protected void DrawingBoardAllLinesCleared()
        {
            AllLinesClearedEvent?.Invoke(sender, EventArgs.Empty);
        }


        public event EventHandler<DrawingBoardLineRecvedEventArgs>? LineRecvedEvent = null;
        protected void DrawingBoardLineRecved(NotifyRecvedCommandMetaData data)
        {
            LineRecvedEvent?.Invoke(sender, new DrawingBoardLineRecvedEventArgs(data));
        }
    }

    public class WsStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Public field rather than property, so handlers read it directly.
        /// </summary>
        public WSConnectionStatus status;

        public WsStatusEventArgs(WSConnectionStatus status)
        {
            this.status = status;
        }
    }

    public class DrawingBoardOpenedEventArgs : EventArgs
    {
        public int width;
        public int height;

        public DrawingBoardOpenedEventArgs(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class DrawingBoardLineDrawedEventArgs : EventArgs
    {
        public DrawLineResponseData data;
        public DrawingBoardLineDrawedEventArgs(DrawLineResponseData data)
        {
            this.data = data;
        }
    }

    public class DrawingBoardLineRecvedEventArgs : EventArgs
    {
        public NotifyRecvedCommandMetaData data;
        public DrawingBoardLineRecvedEventArgs(NotifyRecvedCommandMetaData data)
        {
            this.data = data;
        }
    }

    /// <summary>
    /// Implements the annotation manager callbacks; each one fans the data out to event subscribers
    /// and then to the service observer.
    /// </summary>
    public class AnnotationEventConverter : DrawingBoardEvents, IAnnotationMgrCallbacks
    {
        private readonly IGalvelioServiceObserver observer;

        public AnnotationEventConverter(IGalvelioServiceObserver observer) : base(DrawingBoardEvents.AnnotationSender)
        {
            this.observer = observer;
        }

        public void onAnnotationServerConnChanged(WSConnectionStatus status)
        {
            // Event subscribers run before the observer, so if a subscriber throws, the exception
            // leaves this method and the observer call below is skipped.
            DrawingBoardServerConnChanged(status);
            observer.onAnnotationServerConnChanged(status);
        }

        public void onAnnotationOpened(int width, int height)
        {
            DrawingBoardOpened(width, height);
            observer.onAnnotationOpened(width, height);
        }

        public void onAnnotationClosed()
        {
            DrawingBoardClosed();
            observer.onAnnotationClosed();
        }

        public void onAnnotationLineDrawed(DrawLineResponseData data)
        {
            DrawingBoardLineDrawed(data);
            observer.onAnnotationLineDrawed(data);
        }

        public void onAnnotationAllLinesCleared()
        {
            DrawingBoardAllLinesCleared();
            observer.onAnnotationAllLinesCleared();
        }

        public void onAnnotationNotifyLineRecved(NotifyRecvedCommandMetaData data)
        {
            DrawingBoardLineRecved(data);
            observer.onAnnotationNotifyLineRecved(data);
        }
    }

    /// <summary>
    /// Same fan-out as the annotation converter, for whiteboard callbacks, with the whiteboard
    /// sender string.
    /// </summary>
    public class WhiteboardEventConverter : DrawingBoardEvents, IWhiteboardMgrCallbacks
    {
        private readonly IGalvelioServiceObserver observer;

        public WhiteboardEventConverter(IGalvelioServiceObserver observer) : base(DrawingBoardEvents.WhiteboardSender)
        {
            this.observer = observer;
        }

        public void onWhiteboardServerConnChanged(WSConnectionStatus status)
        {
            DrawingBoardServerConnChanged(status);
            observer.onWhiteboardServerConnChanged(status);
        }

        public void onWhiteboardOpened(int width, int height)
        {
            DrawingBoardOpened(width, height);
            observer.onWhiteboardOpened(width, height);
        }

        public void onWhiteboardClosed()
        {
            DrawingBoardClosed();
            observer.onWhiteboardClosed();
        }

        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            DrawingBoardLineDrawed(data);
            observer.onWhiteboardLineDrawed(data);
        }

        public void onWhiteboardAllLinesCleared()
        {
            DrawingBoardAllLinesCleared();
            observer.onWhiteboardAllLinesCleared();
        }

        public void onWhiteboardNotifyRecved(NotifyRecvedCommandMetaData data)
        {
            // The whiteboard notify callback feeds the same LineRecvedEvent used for received
            // annotation lines, so subscribers separate the two only by sender.
            DrawingBoardLineRecved(data);
            observer.onWhiteboardNotifyRecved(data);
        }
    }
}
