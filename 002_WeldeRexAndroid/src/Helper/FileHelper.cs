/*
 * Android implementation of a file-helper interface. It asks for storage write and read permission
 * through Xamarin.Essentials, deletes a file or directory tree, and builds database file paths
 * under the app's external files directory. It also opens files for reading and reports the SDK
 * level and app version name. The methods share no state.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.OS;
using WeldeRex.Teacher.Interface;
using Xamarin.Essentials;

namespace WeldeRex.Teacher.Android
{
    public class FileHelper : IFileHelper
    {
        public async Task<bool> RequestStoragePermission()
        {
            // Write permission is checked first and requested only if it is not granted. A refusal
            // returns false without asking for read permission.
            var status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.StorageWrite>();
            }
            if (status != PermissionStatus.Granted)
                return false;

            // Read permission follows the same check-then-request pattern, so true comes back only
            // when both end up Granted.
            status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.StorageRead>();
            }
            if (status != PermissionStatus.Granted)
                return false;

            return true;
        }

        public bool Delete(string path)
        {
            // A path can name a file or a directory, and both checks run, so either kind is
            // removed. A path that doesn't exist still counts as success. Any exception becomes
            // false.
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string GetDbFilePath(string filename)
        {
            // Prefers an app-specific "Databases" subfolder on external storage. When that call
            // returns null, the root external files directory is tried next.
            var path = global::Android.App.Application.Context.GetExternalFilesDir("Databases");
            if (path == null)
            {
                path = global::Android.App.Application.Context.GetExternalFilesDir(null);
            }

            string directoryPath = path.Path;
            // Only the folder is created, not the file, so the returned path can be opened or
            // created by the caller.
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            return System.IO.Path.Combine(directoryPath, filename);
        }

        public Stream LoadFile(string fileName)
        {
            // Opens the file read-only and throws if it is missing. The caller owns the stream and
            // must dispose it.
            return new FileStream(fileName, FileMode.Open, FileAccess.Read);
        }

        public bool IsFileExist(string filename)
        {
            return File.Exists(filename);
        }

        public string GetSystemVersion()
        {
            // Returns the API level as a string, e.g. "29".
            return global::Android.OS.Build.VERSION.Sdk;
        }

        public string AppVersionName()
        {
            // Flags 0 asks for no extra package details beyond the version name of this app's own
            // package.
            return global::Android.App.Application.Context.PackageManager.GetPackageInfo(global::Android.App.Application.Context.PackageName, 0).VersionName;
        }
    }
}
