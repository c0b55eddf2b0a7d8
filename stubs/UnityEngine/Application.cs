// Stand-in for UnityEngine (Unity 4 engine API): Application, Debug, SystemInfo, Screen and Handheld.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        static string s_dataPath = Directory.GetCurrentDirectory();
        static string s_persistentDataPath = Path.Combine(Path.GetTempPath(), "kupao-persistent");

        public static string dataPath { get { return s_dataPath; } set { s_dataPath = value; } }
        public static string persistentDataPath { get { return s_persistentDataPath; } set { s_persistentDataPath = value; } }
        public static string streamingAssetsPath { get { return s_dataPath + "/StreamingAssets"; } }
        public static bool isPlaying { get { return true; } }

        internal static string s_loadedLevelName = "";

        // 当前帧结束时切换场景
        public static void LoadLevel(string name) { Engine.RequestLoad(name, null); }

        // 下一帧切换场景
        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.RequestLoad(name, op);
            return op;
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        static void Write(string prefix, object message)
        {
            Console.Error.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }

        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { LogError(message); }

        // 一行: 异常类型, 消息和出错位置
        public static void LogException(Exception exception)
        {
            string stack = exception.StackTrace ?? "";
            // 第一个不在 System 与引擎内部的调用位置
            string top = "";
            foreach (string line in stack.Split('\n'))
            {
                top = line.Trim();
                if (!top.StartsWith("at System.") && !top.StartsWith("at Microsoft.") && !top.StartsWith("at UnityEngine.")) break;
            }
            string text = exception.GetType().Name + ": " + exception.Message + (top.Length > 0 ? " (" + top + ")" : "");
            Console.Error.WriteLine("Exception: " + text);
        }
    }

    public static class SystemInfo
    {
        static string s_deviceId;

        // 设备唯一标识: 环境变量 KUPAO_DEVICE_ID, 否则由机器名导出 (稳定)
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_deviceId == null)
                {
                    string env = Environment.GetEnvironmentVariable("KUPAO_DEVICE_ID");
                    if (!string.IsNullOrEmpty(env)) s_deviceId = env;
                    else
                    {
                        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
                        s_deviceId = Convert.ToHexString(hash).ToLowerInvariant();
                    }
                }
                return s_deviceId;
            }
        }

        public static int systemMemorySize { get { return 2048; } }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Handheld
    {
        public static void Vibrate() { Debug.Log("[device] Vibrate()"); }
    }
}
