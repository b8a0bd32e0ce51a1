/*
 * Checks how LogManage captures Debug.Log output: the callback gets each message at once, and the
 * file gets it a frame later. The file line is DES-encrypted with the key, or plain text when the
 * key is empty. Decode_Log turns such a file back into text, and Start trims a large file. Every
 * test instance gets its own temporary folder as persistentDataPath, so the tests share no files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanmeLor.Memory;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LogManageTests
{
    readonly string folder = Directory.CreateTempSubdirectory("logmanage").FullName;

    public LogManageTests()
    {
        Scene.Load();
        Application.persistentDataPath = folder;
    }

    /// <summary>
    /// The first frame runs LogManage's Start; the second writes the messages logged in between,
    /// since the file only fills on a later frame.
    /// </summary>
    string[] LogLines(string key, params string[] messages)
    {
        LogManage.Init(null, "test.log", key);
        Scene.RunFrame();
        foreach (string message in messages)
        {
            Debug.Log(message);
        }
        Scene.RunFrame();
        return File.ReadAllLines(Path.Combine(folder, "test.log"));
    }

    [Fact]
    public void Capture_HandsEachLogToTheCallbackAndWritesItEncryptedOnTheNextFrame()
    {
        List<string> got = new List<string>();
        LogManage.Init((condition, stackTrace, type) => got.Add(type + " " + condition), "capture.log", "secret-key");
        Scene.RunFrame();
        Debug.Log("hello");
        Assert.Equal(new[] { "Log hello" }, got);
        string path = Path.Combine(folder, "capture.log");
        Assert.False(File.Exists(path));

        Scene.RunFrame();
        string line = Assert.Single(File.ReadAllLines(path));
        Assert.DoesNotContain("hello", line);
        Assert.Matches(@"^\[\S+\] \[Log\] hello$", EngineTools.DecryptDES(line, "secret-key"));
    }

    [Fact]
    public void Capture_WithAnEmptyKeyWritesPlainLines()
    {
        Assert.Matches(@"^\[\S+\] \[Log\] plain$", Assert.Single(LogLines("", "plain")));
    }

    [Fact]
    public void Decode_WritesTheLinesBackAsText_AndNothingWithoutAKey()
    {
        LogLines("secret-key", "first", "second");
        string source = Path.Combine(folder, "test.log"), output = Path.Combine(folder, "decoded.txt");
        LogManage.Decode_Log(source, output);
        string[] lines = File.ReadAllLines(output);
        Assert.Equal(2, lines.Length);
        Assert.EndsWith("] [Log] first", lines[0]);
        Assert.EndsWith("] [Log] second", lines[1]);

        LogManage.SetEncodeKey("");
        LogManage.Decode_Log(source, output + "2");
        Assert.False(File.Exists(output + "2"));
    }

    [Fact]
    public void Start_CutsALogFileOver10MiB()
    {
        string path = Path.Combine(folder, "test.log");
        // 110000 lines of 99 characters plus a newline make 11,000,000 bytes, over 10 MiB
        // (10,485,760). 1562816 is 11,000,000 − 9,437,184, so the asserted length leaves 9 MiB
        // plus at most 8192 bytes.
        File.WriteAllText(path, string.Concat(Enumerable.Repeat(new string('x', 99) + "\n", 110000)));
        LogManage.Init(null, "test.log", "");
        Scene.RunFrame();

        string[] lines = File.ReadAllLines(path);
        Assert.Equal("11000000", lines[0]);
        Assert.Equal("1562816", lines[1]);
        Assert.InRange(new FileInfo(path).Length, 11000000 - 1562816, 11000000 - 1562816 + 8192);
    }
}
