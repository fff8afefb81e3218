/*
 * Static checks for use before camera or storage work: whether the device reports a camera feature
 * and whether external storage is currently mounted.
 */
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;

namespace GallaBex.Utils
{
    public static class CameraUtils
    {
        public static bool HasCamera(Context pContext)
        {
            return pContext.PackageManager.HasSystemFeature(PackageManager.FeatureCamera);
        }

        public static bool IsExternalMediaMounted()
        {
            return (Environment.ExternalStorageState.Equals(Environment.MediaMounted));
        }

    }
}
