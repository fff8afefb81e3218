/*
 * Helpers for an Android app: Unix-epoch seconds, a logical right shift for int used by IceKey,
 * and bitmap encoding and down-sampled loading. It also holds process-wide phone and app settings
 * in static members, a list adapter whose items fill their own row views, and a fixed palette of
 * gradient color pairs. PhoneInfo's setters rely on the StringUtils checks.
 */
using System;
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Util;

namespace LanvoDex
{
    public static class DateUtils
    {
        /// <summary>
        /// Treats the input as local or unspecified time, not UTC.
        /// </summary>
        public static double ToEpochTime(this DateTime pDateTime)
        {
            return pDateTime.ToEpochTime(false);
        }
        /// <summary>
        /// Returns seconds as a double, fractions included. With pUTCTimeSupplied false, the value
        /// first goes through ToUniversalTime, which treats Unspecified values as local. With true,
        /// it is used as is, so a UTC value one minute past the epoch gives 60.
        /// </summary>
        public static double ToEpochTime(this DateTime pDateTime, bool pUTCTimeSupplied)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0);
            if (pUTCTimeSupplied)
                return pDateTime.Subtract(epoch).TotalSeconds;
            return pDateTime.ToUniversalTime().Subtract(epoch).TotalSeconds;
        }

    }

    public static class MathUtils
    {
        /// <summary>
        /// Performs a zero-filling right shift, which &gt;&gt; on int does not. A negative value is
        /// first lifted to its unsigned 32-bit value in a long: -8 becomes 4294967288, and shifting
        /// that by 1 gives 2147483644.
        /// </summary>
        public static int RightShift(this int pValue, int pShift)
        {
            return pValue >= 0 
                    ? (int)((uint)(pValue) >> pShift)
                    : (int)(((pValue + 4294967296) & 4294967295) >> pShift);
        }
    }

    public static class BitMapUtils
    {
        
        /// <summary>
        /// Compresses the bitmap as PNG into memory and returns those bytes as Base64 text.
        /// </summary>
        public static string ToBase64String(this Android.Graphics.Bitmap pBitMap )
        {
            string file = "";
            using (System.IO.MemoryStream byteArrayOS = new System.IO.MemoryStream())
            {
                pBitMap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, byteArrayOS);
                file = Convert.ToBase64String(byteArrayOS.ToArray());
            }
            return file;
        }

        /// <summary>
        /// Scales to exactly pWidth by pHeight without filtering, regardless of the source aspect
        /// ratio.
        /// </summary>
        public static Android.Graphics.Bitmap ResizeBitmap(Android.Graphics.Bitmap pBitMap, int pWidth, int pHeight)
        {
            return Android.Graphics.Bitmap.CreateScaledBitmap(pBitMap, pWidth, pHeight, false);
        }

        /// <summary>
        /// Opens the stream twice because the first decode consumes it. The first pass reads only
        /// the image size; the second decodes pixels with InSampleSize set to the larger of the two
        /// rounded-up ratios. For example, 4000 by 3000 asked for 800 by 600 gives ratios 5 and 5,
        /// so the sample size is 5.
        /// </summary>
        public static Android.Graphics.Bitmap ShrinkBitmap(Android.Net.Uri pUri, int pWidth, int pHeight, ContentResolver pContentResolver)
        {
            Android.Graphics.BitmapFactory.Options bmpFactoryOptions = new Android.Graphics.BitmapFactory.Options();
            bmpFactoryOptions.InJustDecodeBounds = true;
            using (System.IO.Stream lStream = pContentResolver.OpenInputStream(pUri))
                Android.Graphics.BitmapFactory.DecodeStream(lStream, null, bmpFactoryOptions);

            int heightRatio = (int)Math.Ceiling(bmpFactoryOptions.OutHeight / (float)pHeight);
            int widthRatio = (int)Math.Ceiling(bmpFactoryOptions.OutWidth / (float)pWidth);

            // Only ratios above 1 set a sample size, so an image already within the target is
            // decoded with InSampleSize left unset; equal ratios take widthRatio.
            if (heightRatio > 1 || widthRatio > 1)
            {
                if (heightRatio > widthRatio)
                {
                    bmpFactoryOptions.InSampleSize = heightRatio;
                }
                else
                {
                    bmpFactoryOptions.InSampleSize = widthRatio;
                }
            }

            bmpFactoryOptions.InJustDecodeBounds = false;
            using (System.IO.Stream lStream = pContentResolver.OpenInputStream(pUri))
                return Android.Graphics.BitmapFactory.DecodeStream(lStream, null, bmpFactoryOptions);
        }

        

    }


    /// <summary>
    /// Process-wide device and app state in static members, so every caller reads and writes the
    /// same values.
    /// </summary>
    public static class PhoneInfo
    {
        
        private static string mPhoneNo;

        private static string mCarrier = "";

        private static string mPhone;

        public static bool AskForPromoCode = false;

        public static bool AskIfPhoneNoIsCorrect = false;

        public static long DriverID = 0L;

        public static long AffiliateDriverID = 0L;

        public static int GpsUpdateTime = -1;

        public static double AppVersion = 0;

        public static string PhoneNo
        {
            set
            {
                PhoneInfo.mPhoneNo = value;
            }
        }

        public static string SerialNo
        {
            get;
            set;
        }

        public static string PushMessageRegistrationID
        {
            get;
            set;
        }

        /// <summary>
        /// Drops leading characters until the first digit of 2 or more. For example, "+1 (555)"
        /// loses "+", "1", " " and "(" and is stored as "555)". Null or blank values are stored as
        /// given, and text with no such digit ends up empty.
        /// </summary>
        public static string DevicePhoneNo
        {
            get
            {
                return PhoneInfo.mPhone;
            }
            set
            {
                if (!StringUtils.IsNullOrEmpty(value))
                {
                    while (value.Length > 0 && (!StringUtils.IsNumeric(StringUtils.Left(value, 1)) || Convert.ToInt32(StringUtils.Left(value, 1)) < 2))
                    {
                        value = value.Substring(1, value.Length - 1);
                    }
                }
                PhoneInfo.mPhone = value;
            }
        }

        public static string Manufacturer = "";

        public static string Model = "";

        public static string OSVersion = "";

        /// <summary>
        /// Null, empty and whitespace-only names are stored as "", so with the "" initializer the
        /// getter never returns null.
        /// </summary>
        public static string CarrierName
        {
            get
            {
                return PhoneInfo.mCarrier;
            }
            set
            {
                if (StringUtils.IsNullOrEmpty(value))
                {
                    PhoneInfo.mCarrier = "";
                    return;
                }
                PhoneInfo.mCarrier = value;
            }
        }

        

    }

    /// <summary>
    /// Takes its whole list from the binder delegate and lets each item fill its own row view
    /// through FillView. The constructor calls Bind so Count and GetView have items; call Bind
    /// again to pick up a changed source.
    /// </summary>
    public class GenericAdapter<T> : ArrayAdapter<T> where T : IViewFillable
    {

        private System.Collections.Generic.IList<T> items;

        /// <summary>
        /// Invoked on every Bind, and its result replaces items.
        /// </summary>
        private System.Func<System.Collections.Generic.IList<T>> Binder;

        private int mLayoutViewId = 0;

        private bool mAlwaysUseNewView = false;

        /// <summary>
        /// When alwaysUseNewView is true, a new row is inflated every time instead of reusing
        /// convertView.
        /// </summary>
        public GenericAdapter(Context context, int layoutViewId, System.Func<System.Collections.Generic.IList<T>> binder, bool alwaysUseNewView = false)
            : base(context, layoutViewId)
        {
            this.mLayoutViewId = layoutViewId;
            this.Binder = binder;
            this.mAlwaysUseNewView = alwaysUseNewView;
            this.Bind();
        }

        public void Bind()
        {
            this.items = this.Binder.Invoke();
            base.NotifyDataSetChanged();
        }

        /// <summary>
        /// Hides rather than overrides the ArrayAdapter member, so code holding the adapter as
        /// ArrayAdapter&lt;T&gt; reaches the base version, not this list.
        /// </summary>
        public new T GetItem(int position)
        {
            return this.items[position];
        }

        /// <summary>
        /// Adds to the list the binder last returned, then rebinds. The item stays only if the
        /// binder's next result still contains it, as when it returns the same list instance.
        /// </summary>
        public new void Add(T anItem)
        {
            this.items.Add(anItem);
            this.Bind();
        }

        /// <summary>
        /// Counts the binder's list; the base adapter, built without objects, is not used for the
        /// count.
        /// </summary>
        public override int Count
        {
            get
            {
                return this.items.Count;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            GC.Collect();

            View localView =  convertView;

            if (localView == null || this.mAlwaysUseNewView)
            {
                localView = ((LayoutInflater)Context.GetSystemService("layout_inflater"))
                .Inflate(this.mLayoutViewId, null);
            }
            // Out-of-range positions and null items leave the view untouched, so a recycled view
            // still shows the row it last held.
            if (position < Count)
            {
                T viewFill = this.items[position];
                if (viewFill != null)
                {
                    viewFill.FillView(localView);
                }
                
                
            }

            return localView;
        }

        


    }

    /// <summary>
    /// Pairs a start and an end color kept as long values. NewGradient casts them to int, which
    /// keeps the low 32 bits in the default unchecked context, so values above int.MaxValue become
    /// negative ints.
    /// </summary>
    public class GradientColor
    {
        private long startColor;
        private long endColor;

        public GradientColor(long start, long end)
        {
            startColor = start;
            endColor = end; 
        }

        public Int64 getStartColor()
        {
            return startColor;
        }

        public Int64 getEndColor()
        {
            return endColor;
        }

        /// <summary>
        /// Builds a new list of the fixed pairs on each call, so changing the returned list does
        /// not affect later calls.
        /// </summary>
        public static List<GradientColor> AllGradients()
        {

            List<GradientColor> arColors = new List<GradientColor>();
            arColors.Add(new LanvoDex.GradientColor(4281611316, 4279703319));
            arColors.Add(new LanvoDex.GradientColor(4291566669, 4288545582));
            arColors.Add(new LanvoDex.GradientColor(4291698729, 4288545547));
            arColors.Add(new LanvoDex.GradientColor(4287894044, 4285400589));
            arColors.Add(new LanvoDex.GradientColor(4288883200, 4287174400));
            arColors.Add(new LanvoDex.GradientColor(4293083700, 4289537046));
            arColors.Add(new LanvoDex.GradientColor(4294911488, 4290714880));
            arColors.Add(new LanvoDex.GradientColor(4294901816, 4290707498));
            arColors.Add(new LanvoDex.GradientColor(4294921728, 4291242752));
            arColors.Add(new LanvoDex.GradientColor(4293418002, 4290065152));
            arColors.Add(new LanvoDex.GradientColor(4294931736, 4289347072));
            arColors.Add(new LanvoDex.GradientColor(4294938368, 4294077453));
            arColors.Add(new LanvoDex.GradientColor(4294942464, 4294079744));
            arColors.Add(new LanvoDex.GradientColor(4294935113, 4293945655));
            arColors.Add(new LanvoDex.GradientColor(4291848766, 4290074162));
            arColors.Add(new LanvoDex.GradientColor(4288039680, 4285610496));
            arColors.Add(new LanvoDex.GradientColor(4285543458, 4283571219));
            arColors.Add(new LanvoDex.GradientColor(4287378961, 4285081357));
            arColors.Add(new LanvoDex.GradientColor(4284692518, 4283374083));
            arColors.Add(new LanvoDex.GradientColor(4285743630, 4284035072));
            arColors.Add(new LanvoDex.GradientColor(4287981122, 4285549874));
            arColors.Add(new LanvoDex.GradientColor(4290874976, 4288244285));
            arColors.Add(new LanvoDex.GradientColor(4291985193, 4289092625));
            arColors.Add(new LanvoDex.GradientColor(4294947584, 4293752592));
            arColors.Add(new LanvoDex.GradientColor(4294957312, 4294943744));
            arColors.Add(new LanvoDex.GradientColor(4294953501, 4294289180));
            arColors.Add(new LanvoDex.GradientColor(4294963968, 4294956032));
            arColors.Add(new LanvoDex.GradientColor(4292140571, 4290100999));
            arColors.Add(new LanvoDex.GradientColor(4290902272, 4288667171));
            arColors.Add(new LanvoDex.GradientColor(4288465189, 4286293517));
            arColors.Add(new LanvoDex.GradientColor(4285303579, 4283921166));
            arColors.Add(new LanvoDex.GradientColor(4285102080, 4283060736));
            arColors.Add(new LanvoDex.GradientColor(4283521304, 4281613060));
            arColors.Add(new LanvoDex.GradientColor(4284196901, 4281826560));
            arColors.Add(new LanvoDex.GradientColor(4283021056, 4281829632));
            arColors.Add(new LanvoDex.GradientColor(4280059932, 4279592469));
            arColors.Add(new LanvoDex.GradientColor(4278222398, 4278213418));
            arColors.Add(new LanvoDex.GradientColor(4278229110, 4278219353));
            arColors.Add(new LanvoDex.GradientColor(4278236066, 4278228104));
            arColors.Add(new LanvoDex.GradientColor(4281566612, 4278216569));
            arColors.Add(new LanvoDex.GradientColor(4278228407, 4278218889));
            arColors.Add(new LanvoDex.GradientColor(4278234863, 4278227135));
            arColors.Add(new LanvoDex.GradientColor(4280406519, 4278231769));
            arColors.Add(new LanvoDex.GradientColor(4281832669, 4279463349));
            arColors.Add(new LanvoDex.GradientColor(4278215871, 4278210454));
            arColors.Add(new LanvoDex.GradientColor(4281959350, 4280575380));
            arColors.Add(new LanvoDex.GradientColor(4278224383, 4278215871));
            arColors.Add(new LanvoDex.GradientColor(4280840419, 4280177834));
            arColors.Add(new LanvoDex.GradientColor(4278203540, 4278198365));
            arColors.Add(new LanvoDex.GradientColor(4282914948, 4281533294));
            arColors.Add(new LanvoDex.GradientColor(4286326683, 4284292468));
            arColors.Add(new LanvoDex.GradientColor(4291706002, 4289402221));
            arColors.Add(new LanvoDex.GradientColor(4294945481, 4291589781));
            arColors.Add(new LanvoDex.GradientColor(4294940067, 4292440959));
            arColors.Add(new LanvoDex.GradientColor(4294661513, 4291050343));
            arColors.Add(new LanvoDex.GradientColor(4294189942, 4291830369));
            arColors.Add(new LanvoDex.GradientColor(4294914191, 4290716779));
            arColors.Add(new LanvoDex.GradientColor(4293082721, 4289929534));
     
            return arColors;

        }

        /// <summary>
        /// Builds a top-to-bottom gradient from the start color to the end color with a 2-pixel
        /// border in the start color. The later SetCornerRadius call wins, so the radius is 3.
        /// </summary>
        public static GradientDrawable NewGradient(LanvoDex.GradientColor gc)
        {

            GradientDrawable mGrad = new GradientDrawable(GradientDrawable.Orientation.TopBottom,
                                                         new Int32[] { (int)gc.getStartColor(),
                                                          (int)gc.getEndColor() });
            mGrad.SetCornerRadius(0F);
            Color color = new Color((int)gc.getStartColor());
            mGrad.SetStroke(2, color);
            mGrad.SetCornerRadius(3F);
            return mGrad;

        }


    }

    

}
