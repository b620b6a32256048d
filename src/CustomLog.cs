/*
 * Copies every Unity log message into a timestamped text file in a Logs folder beside the game's
 * data folder. The file is chosen on the first message, when old logs are also pruned. Errors and
 * exceptions are written without their stack trace, and other types are written with it. Write
 * failures are swallowed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class CustomLog : MonoBehaviour
{
    private string filename = "";
    private const int maxFileCount = 10;

    void OnEnable()
    {
        Application.logMessageReceived += Log;
    }
    void OnDisable()
    {
        Application.logMessageReceived -= Log;
    }

    public void Log(string logString, string stackTrace, LogType type)
    {
        // An empty name means no file has been chosen yet, so this setup runs only once per
        // component.
        if (filename == "")
        {
            string gameExeDirectory = Path.GetDirectoryName(Application.dataPath);
            string path = Path.Combine(Path.Combine(gameExeDirectory, "Logs"));
            Directory.CreateDirectory(path);

            DeleteOldestFileIfNeeded(path);
            // The name is twelve digits of year, month, day, hour and minute, which is the form
            // the prune pattern looks for.
            filename = path + string.Format("/{0:yyyyMMddHHmm}.txt", System.DateTime.Now);
        }
        try
        {
            if (type == LogType.Exception || type == LogType.Error)
            {
                System.IO.File.AppendAllText(filename, logString + "\n");
            }
            else
            {
                System.IO.File.AppendAllText(filename, logString + " " + stackTrace + "\n");
            }
        }
        catch
        {
        }

    }

    private static void DeleteOldestFileIfNeeded(string directoryPath)
    {
        string[] files = Directory.GetFiles(directoryPath);

        string pattern = @".+\d{12}.txt$";
        files = files.Where(x => Regex.IsMatch(x, pattern)).ToArray();

        int fileCount = files.Length;

        // Nothing is deleted until at least 10 matching files exist, and the oldest is picked by
        // creation time.
        if (fileCount == 0 || fileCount < maxFileCount) return;

        string oldestFile = files[0];
        DateTime oldestTime = System.IO.File.GetCreationTime(oldestFile);
        foreach (var file in files)
        {
            DateTime creationTime = System.IO.File.GetCreationTime(file);

            if (creationTime < oldestTime)
            {
                oldestTime = creationTime;
                oldestFile = file;
            }
        }

        System.IO.File.Delete(oldestFile);
        // Each call deletes one file and re-reads the folder, so 13 files shrink to 10 before the
        // new log file is added.
        if (files.Length > (maxFileCount + 1)) DeleteOldestFileIfNeeded(directoryPath);
    }

}
