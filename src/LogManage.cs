/*
 * Receives Unity log messages, passes each one to optional extra callbacks and appends it to a
 * file under the persistent data path, one line per message, encrypted with the key when a key is
 * set. A lazily created singleton holds the file name and key. Start trims an oversized file only
 * if a file name was already set, and only then registers HandleLog. HandleLog queues each message
 * and Update writes the queue out. Decode_Log uses the same key to turn an encrypted file back
 * into plain lines.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;

public class LogManage : MonoBehaviour
{
    #region Event
    /// <summary>
    /// Extra callbacks get each message at once, before it is queued; each SetExtraLog call adds
    /// another subscriber, so adding one callback twice runs it twice.
    /// </summary>
    private event Application.LogCallback ExtraLog;
    #endregion

    #region Data
    /// <summary>
    /// One queued message; only the type and condition reach the file, not the stack trace.
    /// </summary>
    private class Log
    {
        public LogType logType;
        public string condition;
        public string stacktrace;
    }

    private const string KEY = "CHANGE_ME_KEY";
    private const string FILENAME = "game.log";
    private static LogManage _Instance;

    List<Log> logs = new List<Log>();
    string filename = string.Empty, key = string.Empty;
    #endregion

    #region Instance
    /// <summary>
    /// Uses a LogManage already in the scene if there is one, else creates a GameObject with a new
    /// one, so the static setters work without any setup.
    /// </summary>
    private static LogManage Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType(typeof(LogManage)) as LogManage;
                if (_Instance == null)
                {
                    GameObject singleton = new GameObject("LogManage");
                    _Instance = singleton.AddComponent<LogManage>();
                }
            }

            return _Instance;
        }
    }
    #endregion

    #region Method
    public static void Init(Application.LogCallback callBack = null, string filename = FILENAME, string encodekey = KEY)
    {
        SetExtraLog(callBack);
        SetEncodeKey(encodekey);
        SetFileName(filename);
    }

    public static void SetExtraLog(Application.LogCallback callBack)
    {
        LogManage.Instance.ExtraLog += callBack;
    }

    public static void SetEncodeKey(string encodekey)
    {
        Instance.key = encodekey;
    }

    public static void SetFileName(string fileName)
    {
        Instance.filename = fileName;
    }

    public static void Decode_Log()
    {
        Debug.Log("Not In UNITY_EDITOR, Decode Net.log Fail!");
    }

    public static void Decode_Log(string sourceFile, string outputFile)
    {
        // Without a key nothing was encrypted, so no output file is written.
        if (string.IsNullOrEmpty(Instance.key))
        {
            return;
        }

        var arrLine = File.ReadAllLines(sourceFile, Encoding.UTF8);
        string[] text = new string[arrLine.Length];

        for (int i = 0; i < arrLine.Length; i++)
        {
            // Decrypted line by line, matching how lines are encrypted when written, including the
            // two header lines a trim adds.
            text[i] = LanmeLor.Memory.EngineTools.DecryptDES(arrLine[i], Instance.key);
        }

        if (!File.Exists(outputFile))
        {
            StreamWriter sw = File.CreateText(outputFile);
            sw.Close();
        }

        File.WriteAllLines(outputFile, text, Encoding.UTF8);
        Debug.Log("Decode log Finish\n" + outputFile);
    }

    string getFilePath
    {
        get
        {
            if (string.IsNullOrEmpty(filename))
            {
                return string.Empty;
            }
            return System.IO.Path.Combine(Application.persistentDataPath, filename);
        }
    }
    #region DebugLog
    public static void WriteLog(string text)
    {
        Debug.Log(text);
    }
    #endregion
    #endregion

    void WriteLogToFile(string text)
    {
        if (string.IsNullOrEmpty(filename))
        {
            return;
        }

        string filePath = getFilePath;

        // The local time prefix is added before encryption, so it is encrypted too.
        text = string.Format("[{0:s}] {1:s}", DateTime.Now.ToLongTimeString(), text);

        if (!string.IsNullOrEmpty(key))
        {
            text = LanmeLor.Memory.EngineTools.EncryptDES(text, key);
        }

        // Opened for appending and closed after each line, so every written message is on disk.
        using (StreamWriter sw = new StreamWriter(filePath, true, Encoding.UTF8))
        {
            sw.WriteLine(text);
        }
    }
    #region Monobehaviour Function
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (ExtraLog != null)
        {
            ExtraLog(logString, stackTrace, type);
        }

        Log log = new Log()
        {
            logType = type,
            condition = logString,
            stacktrace = stackTrace
        };

        logs.Add(log);
    }

    void Start()
    {
        if (!string.IsNullOrEmpty(filename))
        {
            string filePath = getFilePath;
            // Limit of 10485760 bytes; DivRem sets cutSize to a tenth of it, 1048576, with Mod 0.
            int fileMaxSize = 10 * 1024 * 1024;
            int cutSize = 0, Mod = 0;
            cutSize = Math.DivRem(fileMaxSize, 10, out Mod);

            if (File.Exists(filePath))
            {
                FileInfo fi = new FileInfo(filePath);
                if (fi.Length > fileMaxSize)
                {
                    // Drops the excess plus a tenth so the file stays under the limit for a while;
                    // a 12000000-byte file gives cutSize = 12000000 - 10485760 + 1048576 =
                    // 2562816.
                    cutSize = (int)fi.Length - fileMaxSize + cutSize;
                    string filePathBackup = filePath + "backup";
                    using (StreamReader sr = new StreamReader(File.OpenRead(filePath)))
                    {
                        using (StreamWriter sw = File.CreateText(filePathBackup))
                        {
                            string line = string.Empty;
                            // The new file begins with two lines, the old length and the cut size,
                            // encrypted as the log lines are when a key is set.
                            sw.WriteLine(string.IsNullOrEmpty(key) ? sr.BaseStream.Length.ToString() : LanmeLor.Memory.EngineTools.EncryptDES(sr.BaseStream.Length.ToString(), key));
                            sw.WriteLine(string.IsNullOrEmpty(key) ? cutSize.ToString() : LanmeLor.Memory.EngineTools.EncryptDES(cutSize.ToString(), key));
                            while ((line = sr.ReadLine()) != null)
                            {
                                // Position is that of the underlying stream, which the reader
                                // fills in buffered blocks, so kept lines start near cutSize
                                // rather than at an exact line.
                                if (sr.BaseStream.Position > cutSize)
                                {
                                    sw.WriteLine(line);
                                }
                            }
                        }
                    }
                    File.Delete(filePath);
                    File.Move(filePathBackup, filePath);
                }
            }
        }

        // Registered only after trimming, so no message is appended while the file is being
        // rewritten.
        Application.RegisterLogCallback(HandleLog);
    }

    void Update()
    {
        if (logs.Count > 0)
        {
            // A copy is iterated so removing entries from logs does not break the loop.
            Log[] logsArray = logs.ToArray();
            foreach (Log log in logsArray)
            {
                string content = string.Format("[{0}] {1}", log.logType, log.condition);
                WriteLogToFile(content);
                logs.Remove(log);
            }
        }
    }
    #endregion
}
