// Stand-in for the card reader's Java library net.renvedex.reader.ReaderController (the jar behind
// the binding): the Java-side classes of the JNI emulation. Member names are the Java names.
// Listener calls are made synchronously on the caller's thread (see CardReaderDevice).
using System;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace NetRenvedexReaderDevice
{
    // A Java enum: its constants are the public static fields of type T, in declaration order.
    public abstract class JavaEnum<T> where T : JavaEnum<T>
    {
        static T[] all;
        string label;

        public static T[] values()
        {
            if (all == null) {
                var fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(T)).ToArray();
                foreach (var f in fields)
                    ((T)f.GetValue(null)).label = f.Name;
                all = fields.Select(f => (T)f.GetValue(null)).ToArray();
            }
            return (T[])all.Clone();
        }

        /// <summary>
        /// An unknown or null name throws ArgumentException, where Java's Enum.valueOf throws
        /// IllegalArgumentException, or NullPointerException for a null name.
        /// </summary>
        public static T valueOf(string name)
            => values().FirstOrDefault(v => v.label == name) ?? throw new ArgumentException("No enum constant " + typeof(T).Name + "." + name);

        public string name() { values(); return label; }
        public int ordinal() => Array.IndexOf(values(), this);
        public override string ToString() => name();
    }

    [JavaClass("net/renvedex/reader/ReaderController")]
    public class ReaderController
    {
        const string Nested = "net/renvedex/reader/ReaderController$";
        const string DecodeCompletedSig = "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;IILjava/lang/String;Ljava/lang/String;Ljava/lang/String;)V";

        [JavaClass(Nested + "ReaderStateChangedListener")]
        public interface ReaderStateChangedListener { }

        [JavaClass(Nested + "DecodeResult")]
        public sealed class DecodeResult : JavaEnum<DecodeResult>
        {
            public static readonly DecodeResult DECODE_COMM_ERROR = new DecodeResult(), DECODE_CRC_ERROR = new DecodeResult(),
                DECODE_SUCCESS = new DecodeResult(), DECODE_SWIPE_FAIL = new DecodeResult(), DECODE_UNKNOWN_ERROR = new DecodeResult();
        }

        [JavaClass(Nested + "ReaderControllerState")]
        public sealed class ReaderControllerState : JavaEnum<ReaderControllerState>
        {
            public static readonly ReaderControllerState STATE_DECODING = new ReaderControllerState(), STATE_IDLE = new ReaderControllerState(),
                STATE_RECORDING = new ReaderControllerState(), STATE_WAITING_FOR_DEVICE = new ReaderControllerState();
        }

        readonly object listener;
        ReaderControllerState state = ReaderControllerState.STATE_IDLE;
        bool detect = true;

        public ReaderController(object context, object listener)
        {
            this.listener = listener;
            CardReaderDevice.Attach(this);
        }

        public bool isDevicePresent() => CardReaderDevice.IsPlugged;
        public ReaderControllerState getReaderState() => state;
        public bool detectDeviceChange() => detect;
        public void setDetectDeviceChange(bool on) => detect = on;
        public void stopReader() => state = ReaderControllerState.STATE_IDLE;

        public void deleteReader()
        {
            CardReaderDevice.Detach(this);
            state = ReaderControllerState.STATE_IDLE;
        }

        // Without the device the listener hears onNoDeviceDetected and the reader stays idle.
        public void startReader()
        {
            if (!CardReaderDevice.IsPlugged) {
                Tell("onNoDeviceDetected");
                return;
            }
            state = ReaderControllerState.STATE_RECORDING;
            Tell("onWaitingForCardSwipe");
        }

        internal bool Waiting => state == ReaderControllerState.STATE_RECORDING;

        void Tell(string method, string sig = "()V", params object[] args)
        {
            if (listener != null)
                JavaSide.Call(listener, method, sig, args);
        }

        // Plug and unplug are heard while detectDeviceChange is on; an unplug stops the reader.
        internal void DeviceChanged(bool plugged)
        {
            if (!plugged)
                state = ReaderControllerState.STATE_IDLE;
            if (detect)
                Tell(plugged ? "onDevicePlugged" : "onDeviceUnplugged");
        }

        internal void Decoded(object[] decodeCompletedArgs)
        {
            state = ReaderControllerState.STATE_DECODING;
            Tell("onCardSwipeDetected");
            Tell("onDecodingStart");
            state = ReaderControllerState.STATE_IDLE;
            Tell("onDecodeCompleted", DecodeCompletedSig, decodeCompletedArgs);
        }

        internal void Failed(DecodeResult result)
        {
            state = ReaderControllerState.STATE_IDLE;
            Tell("onDecodeError", "(L" + Nested + "DecodeResult;)V", result);
        }
    }
}
