// Stand-in for Steamworks.SteamRemoteStorage (Steam Cloud files): the signed-in user's files live in
// <registry folder>/<user id>/remote/. '/' in a name makes subfolders; ':' and '\' become '_', and
// empty, "." and ".." parts are dropped, so a name never leaves that folder.
using System;
using System.IO;
using System.Linq;

namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        public static bool FileExists(string filename)
        {
            string path = PathOf(filename);
            return path != null && File.Exists(path);
        }

        /// <summary>The file's size in bytes; 0 when it does not exist.</summary>
        public static int FileSize(string filename) => FileExists(filename) ? (int)new FileInfo(PathOf(filename)).Length : 0;

        /// <summary>The file's bytes; null when it does not exist.</summary>
        public static byte[] FileRead(string filename) => FileExists(filename) ? File.ReadAllBytes(PathOf(filename)) : null;

        public static bool FileWrite(string filename, byte[] data)
        {
            string path = PathOf(filename);
            if (path == null || data == null)
                return false;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, data);
                return true;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"SteamRemoteStorage: FileWrite - {filename}: {e.Message}");
                return false;
            }
        }

        static string PathOf(string filename)
        {
            if (!SteamClient.IsValid || string.IsNullOrEmpty(filename))
                return null;
            string[] parts = filename.Replace(':', '_').Replace('\\', '_').Split('/')
                .Where(p => p.Length > 0 && p != "." && p != "..").ToArray();
            if (parts.Length == 0)
                return null;
            return Path.Combine(Registry.UserFolder(SteamClient.SteamId), "remote", Path.Combine(parts));
        }
    }
}
