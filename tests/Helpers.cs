using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace QuameTia.Tests
{
    internal static class Helpers
    {
        public const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>A path under the repository's stubs/ folder, found upwards from the test's folder.</summary>
        public static string Stubs(params string[] path)
        {
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "UpdateServer")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            return Path.Combine(root, "stubs", Path.Combine(path));
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, Any).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, Any).Invoke(target, args);
        }

        /// <summary>Waits, keeping this thread's messages going, until the condition holds.</summary>
        public static bool WaitFor(Func<bool> done, int seconds)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return done();
        }
    }

    /// <summary>
    /// While it watches, answers each message box that opens, on any thread (in turn with the given answers,
    /// OK past them), and hands each other window that opens to a handler on the window's own thread.
    /// Windows some earlier test left open are not its.
    /// </summary>
    internal class OpenWindows : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        public readonly List<string> Captions = new List<string>();
        private readonly List<Form> seen = new List<Form>();
        private readonly Action<Form> other;
        private readonly DialogResult[] answers;
        private readonly Thread watcher;
        private volatile bool stop;

        public OpenWindows(Action<Form> other = null, params DialogResult[] answers)
        {
            this.other = other;
            this.answers = answers;
            seen.AddRange(Open());
            watcher = new Thread(Watch) { IsBackground = true };
            watcher.Start();
        }

        private static Form[] Open()
        {
            // Other threads open and close forms meanwhile: take the list again until it holds still.
            while (true)
            {
                try
                {
                    return new ArrayList(Application.OpenForms).ToArray(typeof(Form)) as Form[];
                }
                catch (Exception) { }
            }
        }

        private void Watch()
        {
            while (!stop)
            {
                foreach (Form form in Open())
                {
                    if (form == null || !form.Visible || seen.Contains(form)) continue;
                    seen.Add(form);
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        lock (Texts)
                        {
                            Texts.Add((string)form.GetType().GetField("msgbox_text", Helpers.Any).GetValue(form));
                            Captions.Add(form.Text);
                        }
                        DialogResult answer = Texts.Count <= answers.Length ? answers[Texts.Count - 1] : DialogResult.OK;
                        form.BeginInvoke(new MethodInvoker(() => form.DialogResult = answer));
                    }
                    else if (other != null)
                    {
                        form.BeginInvoke(new MethodInvoker(() => other(form)));
                    }
                }
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            stop = true;
            watcher.Join();
        }
    }
}
