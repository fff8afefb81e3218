// Stand-in for the card reader device (the magstripe reader plugged into the tablet): its control
// API, used by the device shell (plug, unplug, swipe PAN YYMM NAME, swipe bad) and by tests.
// A swipe builds ISO 7813 tracks, encrypts track 1 followed by track 2 with Triple DES in CBC mode
// (zero IV, zero padding to 8 bytes) under Key (hex; setting: environment variable READER_KEY), and
// each reader waiting for a swipe calls, on the caller's thread, onCardSwipeDetected, onDecodingStart,
//   onDecodeCompleted(p0 format ID "01", p1 KSN (20 hex digits), p2 encrypted tracks (hex, upper case),
//                     p3 track 1 length, p4 track 2 length, p5 masked PAN (first 6 and last 4 digits),
//                     p6 expiry YYMM, p7 cardholder name)
// and is idle again. A bad swipe calls onDecodeError(DECODE_SWIPE_FAIL) and the reader is idle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace NetRenvedexReaderDevice
{
    public static class CardReaderDevice
    {
        public const string DefaultKey = "0123456789ABCDEFFEDCBA9876543210";
        const string ServiceCode = "101", Discretionary = "00000";

        public static string Key = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("READER_KEY"))
            ? DefaultKey : Environment.GetEnvironmentVariable("READER_KEY");

        static readonly List<ReaderController> readers = new List<ReaderController>();
        static bool plugged;
        static int swipes;

        public static bool IsPlugged => plugged;

        internal static void Attach(ReaderController r) { lock (readers) readers.Add(r); }
        internal static void Detach(ReaderController r) { lock (readers) readers.Remove(r); }
        static ReaderController[] Readers() { lock (readers) return readers.ToArray(); }

        // Unplugged and every reader idle, telling no one (for a fresh start).
        public static void Reset()
        {
            lock (readers) plugged = false;
            foreach (var r in Readers())
                r.stopReader();
        }

        public static void Plug() => Change(true);
        public static void Unplug() => Change(false);

        static void Change(bool on)
        {
            lock (readers) {
                if (plugged == on)
                    return;
                plugged = on;
            }
            foreach (var r in Readers())
                r.DeviceChanged(on);
        }

        static ReaderController[] Waiting() => plugged ? Readers().Where(r => r.Waiting).ToArray() : new ReaderController[0];

        // False when no reader was waiting for a swipe.
        public static bool Swipe(string pan, string yymm, string name)
        {
            if (pan == null || pan.Length < 12 || pan.Length > 19 || !pan.All(char.IsAsciiDigit))
                throw new ArgumentException("PAN: 12 to 19 digits");
            if (yymm == null || yymm.Length != 4 || !yymm.All(char.IsAsciiDigit))
                throw new ArgumentException("expiry: YYMM");
            var waiting = Waiting();
            if (waiting.Length == 0)
                return false;
            name = (name ?? "").Trim().ToUpperInvariant();
            if (name.Length > 26)
                name = name.Substring(0, 26);
            string track1 = "%B" + pan + "^" + name + "^" + yymm + ServiceCode + Discretionary + "?";
            string track2 = ";" + pan + "=" + yymm + ServiceCode + Discretionary + "?";
            string ksn = "FFFF9876543210" + (++swipes).ToString("X6");
            string masked = pan.Substring(0, 6) + new string('*', pan.Length - 10) + pan.Substring(pan.Length - 4);
            foreach (var r in waiting)
                r.Decoded(new object[] { "01", ksn, Encrypt(track1 + track2), track1.Length, track2.Length, masked, yymm, name });
            return true;
        }

        public static bool SwipeBad()
        {
            var waiting = Waiting();
            foreach (var r in waiting)
                r.Failed(ReaderController.DecodeResult.DECODE_SWIPE_FAIL);
            return waiting.Length > 0;
        }

        static string Encrypt(string tracks)
        {
            using (var tdes = TripleDES.Create()) {
                var key = Convert.FromHexString(Key);
                tdes.Key = key.Length == 16 ? key.Concat(key.Take(8)).ToArray() : key; // two-key: K1 K2 K1
                return Convert.ToHexString(tdes.EncryptCbc(Encoding.ASCII.GetBytes(tracks), new byte[8], PaddingMode.Zeros));
            }
        }
    }
}
