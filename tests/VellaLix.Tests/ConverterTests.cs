/*
 * Checks that AnnotationEventConverter and WhiteboardEventConverter, each built over a Recorder,
 * raise their .NET events and also pass the same call on to the observer; no server is involved.
 */
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// The annotation and whiteboard converters raise their events with their sender and call the observer.
    /// </summary>
    public class ConverterTests
    {
        [Fact]
        public void AnnotationConverterRaisesEventsAndCallsObserver()
        {
            var rec = new Recorder();
            var converter = new AnnotationEventConverter(rec);
            object sender = null;
            DrawingBoardOpenedEventArgs opened = null;
            converter.OpenedEvent += (s, e) => { sender = s; opened = e; };
            DrawingBoardLineDrawedEventArgs drawn = null;
            converter.LineDrawedEvent += (s, e) => drawn = e;

            converter.onAnnotationOpened(640, 480);
            var line = new DrawLineResponseData { cid = "line-1" };
            converter.onAnnotationLineDrawed(line);

            // The sender of the events is the string "Annotation", not the converter object.
            Assert.Equal("Annotation", sender);
            Assert.Equal(640, opened.width);
            Assert.Equal("line-1", drawn.data.cid);
            // Index 1 of onAnnotationOpened is the height.
            Assert.Equal(480, rec.Wait("onAnnotationOpened")[1]);
            // Assert.Same proves the observer receives the very object that was passed in.
            Assert.Same(line, rec.Wait("onAnnotationLineDrawed")[0]);
        }

        [Fact]
        public void WhiteboardConverterRaisesEventsAndCallsObserver()
        {
            var rec = new Recorder();
            var converter = new WhiteboardEventConverter(rec);
            object sender = null;
            converter.AllLinesClearedEvent += (s, e) => sender = s;
            DrawingBoardLineRecvedEventArgs received = null;
            converter.LineRecvedEvent += (s, e) => received = e;

            converter.onWhiteboardAllLinesCleared();
            var meta = new NotifyRecvedCommandMetaData { cid = "line-2" };
            converter.onWhiteboardNotifyRecved(meta);

            // The whiteboard converter uses the string "Whiteboard" as sender.
            Assert.Equal("Whiteboard", sender);
            Assert.Equal("line-2", received.data.cid);
            rec.Wait("onWhiteboardAllLinesCleared");
            Assert.Same(meta, rec.Wait("onWhiteboardNotifyRecved")[0]);
        }
    }
}
