/*
 * Records the game's analytics requests on a loopback HttpListener and answers each one with the
 * reply that Start last set. Console output is captured so that Log can return what an action
 * printed. All of this state is static, so parallel test runs are turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using BubbleShooter;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// A loopback analytics server: Posts holds "page?form"; the answer is the test's.
static class TestHost
{
    public static readonly List<string> Posts = new();
    private static readonly string[] level = Example.Level;
    private static readonly StringWriter output = new();
    private static (string text, int status) reply;

    static TestHost()
    {
        HttpListener listener = new();
        // The port stays within 20000–59999; process id 12345 gives 32345.
        listener.Prefixes.Add($"http://127.0.0.1:{20000 + Environment.ProcessId % 40000}/");
        listener.Start();
        // The single prefix becomes the base address that the game reads.
        Environment.SetEnvironmentVariable("ANALYTICS_URL", string.Join("", listener.Prefixes));
        Console.SetOut(output);
        Task.Run(() =>
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                // A post to .../on_start with body GID=0 is stored as on_start?GID=0.
                Posts.Add(context.Request.Url.Segments[^1] + "?" + new StreamReader(context.Request.InputStream).ReadToEnd());
                context.Response.StatusCode = reply.status;
                context.Response.Close(Encoding.UTF8.GetBytes(reply.text), false);
            }
        });
    }

    public static void Start(string answer = "", bool keepPrefs = false, int status = 200)
    {
        Engine.Reset();
        if (!keepPrefs)
            PlayerPrefs.DeleteAll();
        Posts.Clear();
        (reply, Example.Level, GameHandler.BotTest) = ((answer, status), level, false);
        Example.CreateMain();
        Settle();
    }

    public static void Settle() => Example.RunWhile(() => Engine.Coroutines > 0);

    /// <summary>
    /// Returns the body of the newest post whose page matches; with none, FindLast yields null and
    /// this throws.
    /// </summary>
    public static string Post(string page) => Posts.FindLast(post => post.StartsWith(page)).Split('?')[1];

    public static string Log(Action code)
    {
        // Clearing first makes the result hold only what code prints.
        output.GetStringBuilder().Clear();
        code();
        return output.ToString();
    }
}
