/*
 * Appends timestamped entries to one log file per day under log/Xmpp, next to the entry assembly,
 * and a lock keeps writers from overlapping. Each Write first removes files older than seven days
 * from the Json, Err and OtherInfo log folders. Then, if the day's file is over 10 MB, it renames
 * that file to a numbered copy so the append starts a fresh file. Name parsing in both steps
 * relies on file names that begin with an eight-digit yyyyMMdd date.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace agsXMPP
{
    public static class XmppLog
    {
        public static string CURRENT_PATH
        {
            get
            {
                FileInfo info = new FileInfo(System.Reflection.Assembly.GetEntryAssembly().Location);
                // A trailing slash is added so callers can append folder names directly.
                return info.Directory.FullName + "/";
            }
        }

        /// <summary>
        /// Every Write call shares this lock, so directory setup, pruning, rollover and appending
        /// never interleave between threads.
        /// </summary>
        private static object m_Lock = new object();

        public static void Write(object content, string describe = "", string interfaceName = "")
        {
            lock(m_Lock)
            {
                StreamWriter output  = null;
                
                string path = CURRENT_PATH + "log/";
                string dir = path + "Xmpp";
                // The day's file name is a yyyyMMdd date plus .log, and BackupLogFile counts
                // numbered copies against the same base name.
                string fileName = dir + "/" + System.DateTime.Now.ToString("yyyyMMdd") + ".log";

                // Any failure, such as a folder that cannot be written, is swallowed, so logging
                // never throws to the caller; the finally still closes the writer.
                try
                {
                    Directory.CreateDirectory(dir);
                    DeleteOldLog(CURRENT_PATH + "log");
                    // 10485760 bytes is 10 × 1024 × 1024.
                    if (File.Exists(fileName) && new FileInfo(fileName).Length > 10485760)//10M
                    {
                        BackupLogFile(dir, GetFileNameNoneExt(fileName));
                    }
                    // The true argument means append, so after a rollover this creates a new file
                    // under the same name.
                    output = new StreamWriter(fileName, true);
                    string intface = "[Xmpp] [" + interfaceName + "] [" +System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]:";
                    output.WriteLine(intface);
                    if (describe != "")
                    {
                        output.WriteLine(describe + "->");
                    }
                    output.WriteLine(content);
                    output.WriteLine("======================================================");
                }
                catch { }
                finally
                {
                    if (output != null) { output.Close(); }
                }
            }
        }

        #region GetFileName
        /// <summary>
        /// 获取文件名
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetFileName(string path)
        {
            string strPath = path.Replace("/", "\\").Trim();
            return strPath.Substring(strPath.LastIndexOf('\\') + 1);
        }

        /// <summary>
        /// 获取不含扩展名的文件名
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetFileNameNoneExt(string path)
        {
            string fileName = GetFileName(path);
            // A name with no dot gives LastIndexOf -1, which makes Substring throw.
            return fileName.Substring(0, fileName.LastIndexOf("."));
        }
        #endregion

        private static void DeleteOldLog(string dir)
        {
            // A yyyyMMdd date read as a number sorts in calendar order, so a file counts as old
            // when its eight-digit prefix is below this value.
            long  minDate = Convert.ToInt64(System.DateTime.Now.AddDays(-7).ToString("yyyyMMdd"));
            string[] fileDir = { dir + "/Json", dir + "/Err", dir + "/OtherInfo" };
            foreach (string logDir in fileDir)
            {
                try
                {
                    if (Directory.Exists(logDir))
                    {
                        List<string> logFile = new List<string>();
                        string[] dirFile = Directory.GetFiles(logDir);
                        foreach (string file in dirFile)
                        {
                            string fileName = GetFileNameNoneExt(file);
                            if (fileName.Length >= 8)
                            {
                                // A prefix that is not numeric throws here, and the catch then
                                // skips the rest of that folder, so none of the files it collected
                                // are deleted.
                                if (Convert.ToInt64(fileName.Substring(0, 8)) < minDate)
                                {
                                    logFile.Add(file);
                                }
                            }
                        }
                        foreach (string file in logFile)
                        {
                            File.Delete(file);
                        }
                    }
                }
                catch (Exception) { }
            }
        }

                #region 备份当天环境日志
        private static void BackupLogFile(string dir, string filename)
        {
            string[] files = Directory.GetFiles(dir);
            int max = 0;
            foreach (string file in files)
            {
                string logFileName = GetFileNameNoneExt(file);
                // This matches the numbered copies but not the day's file itself, whose base name
                // is exactly eight characters long.
                if ( filename != null &&  logFileName.IndexOf(filename) >= 0 && logFileName.Length > 8)
                {
                    // For a base name of eight digits followed by "(3)", the length is 11, so
                    // Substring(9, 1) gives "3"; the highest number found becomes max.
                    int num = Convert.ToInt16(logFileName.Substring(9, logFileName.Length - 8 - 2));
                    if (num > max)
                    {
                        max = num;
                    }
                }
            }

            try
            {
                // Copying and then deleting renames the file to the next free number, such as (4)
                // when (3) already exists.
                File.Copy(dir + "/" + filename + ".log", dir + "/" + filename + "("+(max + 1) +")"+ ".log");
                File.Delete(dir + "/" + filename + ".log");
            }
            catch { }             
        }
        #endregion

    }
}
