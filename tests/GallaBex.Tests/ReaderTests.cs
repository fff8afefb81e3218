/*
 * Exercises ReaderController against CardReaderDevice. The device's static Plug, Unplug, Swipe and
 * SwipeBad calls drive the reader, and every resulting callback is recorded by a listener in
 * order. Each test resets the device before building the controller and deletes the reader in
 * Dispose. Because that device state is static, the "CardReader" collection runs its classes one
 * at a time.
 */
using System;
using System.Collections.Generic;
using LanvoDex.Cryptography;
using Net.Renvedex.Reader;
using CardReaderDevice = NetRenvedexReaderDevice.CardReaderDevice;
using Xunit;

namespace GallaBex.Tests
{
    /// <summary>
    /// DisableParallelization makes every class tagged "CardReader" run apart from the others and
    /// from each other.
    /// </summary>
    [CollectionDefinition("CardReader", DisableParallelization = true)]
    public class CardReaderCollection { }

    // The reader binding, unchanged, through the emulated JNI to the reader's stand-in library.
    [Collection("CardReader")]
    public class ReaderTests : IDisposable
    {
        /// <summary>
        /// A bare Context subclass, needed only to construct the controller.
        /// </summary>
        class TestContext : Android.Content.Context { }

        /// <summary>
        /// Records each callback's name in call order. The decode callback also keeps all eight
        /// arguments, and the error callback keeps its result.
        /// </summary>
        class Listener : Java.Lang.Object, ReaderController.IReaderStateChangedListener
        {
            public readonly List<string> Calls = new List<string>();
            public object[] Decoded;
            public ReaderController.DecodeResult Error;
            public void OnCardSwipeDetected() => Calls.Add(nameof(OnCardSwipeDetected));
            public void OnDecodeCompleted(string p0, string p1, string p2, int p3, int p4, string p5, string p6, string p7)
            {
                Calls.Add(nameof(OnDecodeCompleted));
                Decoded = new object[] { p0, p1, p2, p3, p4, p5, p6, p7 };
            }
            public void OnDecodeError(ReaderController.DecodeResult p0) { Calls.Add(nameof(OnDecodeError)); Error = p0; }
            public void OnDecodingStart() => Calls.Add(nameof(OnDecodingStart));
            public void OnDevicePlugged() => Calls.Add(nameof(OnDevicePlugged));
            public void OnDeviceUnplugged() => Calls.Add(nameof(OnDeviceUnplugged));
            public void OnError(string p0) => Calls.Add(nameof(OnError));
            public void OnInterrupted() => Calls.Add(nameof(OnInterrupted));
            public void OnNoDeviceDetected() => Calls.Add(nameof(OnNoDeviceDetected));
            public void OnTimeout() => Calls.Add(nameof(OnTimeout));
            public void OnWaitingForCardSwipe() => Calls.Add(nameof(OnWaitingForCardSwipe));
            public void OnWaitingForDevice() => Calls.Add(nameof(OnWaitingForDevice));
        }

        readonly Listener listener = new Listener();
        readonly ReaderController reader;

        public ReaderTests()
        {
            // Reset comes first, so plug state from an earlier test cannot show through the new
            // controller.
            CardReaderDevice.Reset();
            reader = new ReaderController(new TestContext(), listener);
        }

        public void Dispose() => reader.DeleteReader();

        [Fact]
        public void PresenceFollowsPlugAndUnplug()
        {
            // The reader reports no device until Plug, and Idle once it is plugged.
            Assert.False(reader.IsDevicePresent);
            CardReaderDevice.Plug();
            Assert.True(reader.IsDevicePresent);
            Assert.Same(ReaderController.ReaderControllerState.StateIdle, reader.ReaderState);
            CardReaderDevice.Unplug();
            Assert.False(reader.IsDevicePresent);
            // Presence changes must raise just the plug and unplug callbacks, in that order.
            Assert.Equal(new[] { "OnDevicePlugged", "OnDeviceUnplugged" }, listener.Calls);
        }

        [Fact]
        public void SwipeIsDecodedWithTracksEncryptedUnderTheReaderKey()
        {
            CardReaderDevice.Plug();
            // StartReader puts the reader into Recording and calls the waiting-for-swipe callback
            // last.
            reader.StartReader();
            Assert.Equal("OnWaitingForCardSwipe", listener.Calls[^1]);
            Assert.True(reader.ReaderState == ReaderController.ReaderControllerState.StateRecording);

            Assert.True(CardReaderDevice.Swipe("4111111111111111", "2612", "Doe/John"));

            // Entries 0 and 1 are the plug and waiting callbacks, so the swipe's three callbacks
            // start at index 2.
            Assert.Equal(new[] { "OnCardSwipeDetected", "OnDecodingStart", "OnDecodeCompleted" }, listener.Calls.GetRange(2, 3));
            var d = listener.Decoded;
            // The expected tracks are built from the swiped number and expiry, with the name in
            // upper case.
            string track1 = "%B4111111111111111^DOE/JOHN^261210100000?", track2 = ";4111111111111111=261210100000?";
            // The third argument holds both tracks concatenated, encrypted with TDES in CBC mode
            // under CardReaderDevice.Key.
            Assert.Equal(track1 + track2, RenveDexCrypto.TDES.DecryptCBC((string)d[2], CardReaderDevice.Key));
            // Next come the two track lengths, then the number masked to its first 6 and last 4
            // digits ("411111******1111"), then the expiry and the name.
            Assert.Equal(new object[] { track1.Length, track2.Length, "411111******1111", "2612", "DOE/JOHN" }, d[3..]);
            // After decoding, the reader goes back to Idle.
            Assert.Same(ReaderController.ReaderControllerState.StateIdle, reader.ReaderState);
        }

        [Fact]
        public void BadSwipeReportsSwipeFail()
        {
            CardReaderDevice.Plug();
            reader.StartReader();
            // SwipeBad returns true, reports DecodeSwipeFail through OnDecodeError, and leaves the
            // reader Idle.
            Assert.True(CardReaderDevice.SwipeBad());
            Assert.Same(ReaderController.DecodeResult.DecodeSwipeFail, listener.Error);
            Assert.Same(ReaderController.ReaderControllerState.StateIdle, reader.ReaderState);
        }
    }
}
