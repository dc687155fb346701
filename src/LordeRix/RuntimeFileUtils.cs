using System.IO;

namespace LordeRix
{
    /// <summary>
    /// Reads and writes files at run time. Paths are relative to a Location: PERSISTENT is the
    /// app's data folder (LordeRix.Application.persistentDataPath); ABSOLUTE uses the path as
    /// given. A rooted path stays as given whatever the location.
    /// </summary>
    public static class RuntimeFileUtils
    {
        public enum Location
        {
            PERSISTENT,
            ABSOLUTE
        }

        /// <summary>
        /// Returns the folder that paths at in_location are relative to, creating the persistent
        /// folder if it does not exist yet. ABSOLUTE gives an empty string.
        /// </summary>
        public static string BuildLocationFilePath(Location in_location)
        {
            if (in_location == Location.PERSISTENT)
            {
                string folder = LordeRix.Application.persistentDataPath;
                Directory.CreateDirectory(folder);
                return folder;
            }
            return string.Empty;
        }

        public static bool DoesFileExist(string in_filePath, Location in_location)
        {
            return File.Exists(BuildFilePath(in_filePath, in_location));
        }

        /// <summary>
        /// Deletes a file given by an absolute path or by a path in the persistent folder. A
        /// missing file, or no path (a post with no video), is not an error.
        /// </summary>
        public static void DeleteFile(string in_filePath)
        {
            if (string.IsNullOrEmpty(in_filePath))
            {
                return;
            }
            string fullPath = BuildFilePath(in_filePath, Location.PERSISTENT);
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }

        /// <summary>
        /// Moves a file within in_location. Does nothing when the source is missing, or when the
        /// destination exists and in_overwrite is false.
        /// </summary>
        public static void MoveFile(string in_sourcePath, string in_destinationPath, Location in_location, bool in_overwrite)
        {
            string sourcePath = BuildFilePath(in_sourcePath, in_location);
            string destinationPath = BuildFilePath(in_destinationPath, in_location);
            if (!File.Exists(sourcePath) || (!in_overwrite && File.Exists(destinationPath)))
            {
                return;
            }

            CreateFolderFor(destinationPath);
            File.Move(sourcePath, destinationPath, in_overwrite);
        }

        /// <summary>
        /// Returns the file's bytes, or null when it does not exist.
        /// </summary>
        public static byte[] ReadFromBinaryFile(string in_filePath, Location in_location)
        {
            string fullPath = BuildFilePath(in_filePath, in_location);
            if (!File.Exists(fullPath))
            {
                return null;
            }
            return File.ReadAllBytes(fullPath);
        }

        /// <summary>
        /// Writes in_data to the file, creating its folder and replacing any file already there.
        /// </summary>
        public static void SaveToFile(byte[] in_data, string in_filePath, Location in_location)
        {
            string fullPath = BuildFilePath(in_filePath, in_location);
            CreateFolderFor(fullPath);
            File.WriteAllBytes(fullPath, in_data);
        }

        /// <summary>
        /// Writes in_data as JSON to in_filePath + ".json", the file that
        /// JsonUtils.ParseJsonFileFromLocation reads. in_prettyPrint indents the JSON;
        /// in_keepBackup first copies the file being replaced to the same name + ".bak".
        /// </summary>
        public static void SaveDataToJsonFile<T>(string in_filePath, Location in_location, T in_data, bool in_prettyPrint = false, bool in_keepBackup = false)
        {
            string fullPath = BuildFilePath(in_filePath + JsonUtils.k_jsonFileExtension, in_location);
            string json = JsonUtils.ToJson(in_data, in_prettyPrint);

            CreateFolderFor(fullPath);
            if (in_keepBackup && File.Exists(fullPath))
            {
                File.Copy(fullPath, fullPath + k_backupFileExtension, true);
            }
            File.WriteAllText(fullPath, json);
        }

        /// <summary>
        /// The full path of in_filePath at in_location.
        /// </summary>
        internal static string BuildFilePath(string in_filePath, Location in_location)
        {
            // Path.Combine keeps a rooted second part as it is.
            return Path.Combine(BuildLocationFilePath(in_location), in_filePath);
        }

        private static void CreateFolderFor(string in_fullPath)
        {
            string folder = Path.GetDirectoryName(in_fullPath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        private const string k_backupFileExtension = ".bak";
    }
}
