/*
 * Downloads the app's APK from the configured server in the background, shows progress in the
 * application's dialog, then opens the package installer on it. OnPreExecute opens dialog 0.
 * DoInBackground saves the download under a fresh numbered name and deletes the files that were in
 * the folder before. OnPostExecute closes the dialog and either reports failure or starts the
 * install. The shared fileName field carries the outcome, and null means failure.
 */
using Android.OS;
using Android.Content;
using Android.App;
using Android.Net;
using Java.Net;
using Java.IO;
using System;
using System.IO;

namespace GallaBex.Utils
{
    public class AutoUpdateAppAsync : AsyncTask
    {
        public string WEB_GALLABEX_PACKAGE = "https://" + Common.IP_ADDRESS + "/" + "downloads/GallaBex.apk";
        public string FILE_GALLABEX_FILE_NAME = "{0}-GallaBex.apk";
        /// <summary>
        /// The trailing slash makes Path.GetDirectoryName return the GallaBex folder itself rather
        /// than Download.
        /// </summary>
        public string FILE_GALLABEX_PACKAGE = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "Download/GallaBex/");
        /// <summary>
        /// Written on the background thread by DoInBackground and read by OnPostExecute afterwards.
        /// </summary>
        string fileName;

        protected override void OnPreExecute()
        {
            base.OnPreExecute();
            AppStart.MyApplication.ShowDialog(0);
        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] values)
        {
            try
            {
                URL url = new URL(WEB_GALLABEX_PACKAGE);
                URLConnection conection = url.OpenConnection();
                conection.Connect();
                // getting file length
                int lenghtOfFile = conection.ContentLength;

                string directory = Path.GetDirectoryName(FILE_GALLABEX_PACKAGE);
                Java.IO.File file = new Java.IO.File(directory);
                file.Mkdirs();
                // Listed before the new file is created, so the cleanup loop deletes only earlier
                // downloads and keeps the new one.
                string[] ficheros = file.List();

                fileName = FILE_GALLABEX_PACKAGE;
                directory += "/";
                // Picks the lowest index with no existing file: if 0-GallaBex.apk exists but
                // 1-GallaBex.apk does not, the loop ends with fileName pointing at 1-GallaBex.apk.
                int i = 0;
                do
                {
                    fileName = Path.Combine(directory, string.Format(FILE_GALLABEX_FILE_NAME, i));
                    i++;
                } while (System.IO.File.Exists(Path.Combine(directory, string.Format(FILE_GALLABEX_FILE_NAME, i - 1))));

                // download the file
                using Stream input = url.OpenStream();

                using (FileStream output = System.IO.File.Open(fileName, FileMode.Create))
                {
                    byte[] data = new byte[1024];
                    long total = 0;
                    int count;
                    while ((count = input.Read(data, 0, data.Length)) > 0)
                    {
                        total += count;
                        // publishing the progress.... (none when the server sends no length)
                        long numerador = total * 100;
                        // Percentage of the reported length: 512 of 2048 bytes gives 51200 / 2048
                        // = 25. Multiplying before dividing keeps integer precision.
                        long progreso = lenghtOfFile > 0 ? numerador / lenghtOfFile : 0;
                        AppStart.MyApplication.MyProgressDialog.Progress = Convert.ToInt32(progreso);
                        PublishProgress(new Java.Lang.Object[] { progreso });
                        // writing data to file
                        output.Write(data, 0, count);
                    }
                    // A stream that ends short of the announced length counts as a failed
                    // download, and the catch below then clears fileName.
                    if (total < lenghtOfFile)
                        throw new EndOfStreamException();
                }
                input.Close();
                // Borramos los Archivos antiguos
                foreach (string s in ficheros)
                {
                    try
                    {
                        Java.IO.File fichero = new Java.IO.File(directory + s);
                        fichero.Delete();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
                // A missing or partial file is not handed to the installer.
                fileName = null;
            }
            return null;
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            AppStart.MyApplication.DismissDialog(0);
            if (fileName == null)
            {
                AppStart.ShowErrorMessage("Download Failed", "The new version could not be downloaded.");
                return;
            }
            // instalación
            Intent intent = new Intent(Android.Content.Intent.ActionView);
            // The APK MIME type routes this view intent to the package installer.
            intent.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(fileName)), "application/vnd.android.package-archive");
            AppStart.MyApplication.StartActivity(intent);
        }

        protected void onProgressUpdate(string[] progress)
        {
            AppStart.MyApplication.MyProgressDialog.Progress = Convert.ToInt32(progress[0]);
        }
    }
}
