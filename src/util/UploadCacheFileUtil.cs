/*
 * Keeps one small file per unfinished upload under the data folder, named by order number and
 * holding commitpath JSON on a single line. Sizes are worked out from the local files the record
 * still lists. As each part uploads, it is cleared from the record on disk, and the whole file is
 * deleted when the order is done. All file access goes through one lock.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Client.util
{
    /// <summary>
    /// 记录未上传完的订单：每个订单一个文件，以订单号命名，内容为一行 commitpath JSON
    /// </summary>
    class UploadCacheFileUtil
    {
        /// <summary>
        /// This lock serializes every read and write of the record files within this process.
        /// </summary>
        private static readonly object fileLock = new object();

        public static string getFileBasePath()
        {
            return ConnectionInfo.DATA_PATH + "upload" + Path.DirectorySeparatorChar;
        }

        public static void addOrderFiles(string orderNumber, string json)
        {
            lock (fileLock)
            {
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(getFileBasePath());
                // The JSON is parsed and written back without indentation. Invalid JSON throws
                // before any file is written.
                File.WriteAllText(getFileBasePath() + orderNumber, JObject.Parse(json).ToString(Formatting.None));
            }
        }

        /// <summary>
        /// 记录中尚未上传的渲染文件与外部文件的总大小
        /// </summary>
        public static long getOrderNumberFilesSize(string orderNumber, JObject commitpath)
        {
            // A path that is empty or names a missing file counts as 0. For example, a 100-byte
            // render file plus external files of 20 bytes and one missing file gives 120.
            long size = fileSize((string)commitpath["renderfiles"]);
            // When externalfiles is absent or is not an array, only the render file is counted.
            JArray externalfiles = commitpath["externalfiles"] as JArray;
            if (externalfiles != null)
            {
                foreach (JToken file in externalfiles)
                {
                    size += fileSize((string)file["file"]);
                }
            }
            return size;
        }

        private static long fileSize(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        /// <summary>
        /// 渲染文件已上传，从磁盘上的记录中去掉（内存中的 commitpath 不变）
        /// </summary>
        public static void deleteRenderFile(string orderNumber, dynamic commitpath)
        {
            // Uploaded render files are marked by an empty string, which fileSize then counts as
            // 0.
            updateRecord(orderNumber, record => record["renderfiles"] = "");
        }

        public static void deleteExternalFile(string orderNumber, dynamic commitpath, string file)
        {
            updateRecord(orderNumber, record =>
            {
                JArray externalfiles = record["externalfiles"] as JArray;
                if (externalfiles != null)
                {
                    // The matches are copied with ToList before any is removed, since removing
                    // while enumerating the array would break the loop. Every entry with that path
                    // goes.
                    foreach (JToken uploaded in externalfiles.Where(f => (string)f["file"] == file).ToList())
                    {
                        uploaded.Remove();
                    }
                }
            });
        }

        public static void deleteOrderFiles(string orderNumber)
        {
            lock (fileLock)
            {
                // File.Delete raises no error when the record is already gone.
                File.Delete(getFileBasePath() + orderNumber);
            }
        }

        private static void updateRecord(string orderNumber, System.Action<JObject> change)
        {
            lock (fileLock)
            {
                string path = getFileBasePath() + orderNumber;
                // Once deleteOrderFiles has run, later updates are dropped instead of recreating
                // the record.
                if (!File.Exists(path))
                {
                    return;
                }
                // Read, change and write all happen inside the lock, so two concurrent updates
                // cannot overwrite each other's change.
                JObject record = JObject.Parse(File.ReadAllText(path));
                change(record);
                File.WriteAllText(path, record.ToString(Formatting.None));
            }
        }
    }
}
