using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using SiemensTagOku;
using Timer = System.Windows.Forms.Timer;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SiemensTagOku.Tests
{
    /// <summary>
    /// Starts the program through Program.Main on an STA thread and uses its window as a user
    /// does: buttons are clicked, and the dialogs that Mono's Windows Forms opens are answered in
    /// order from the replies given to Click. Every dialog's caption (and a file dialog's filter)
    /// is recorded in Dialogs.
    /// </summary>
    internal sealed class Driver
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        readonly Queue<Action<Form>> replies = new Queue<Action<Form>>();
        readonly HashSet<Form> answered = new HashSet<Form>();
        public readonly List<string> Dialogs = new List<string>();
        public MainForm Form { get; private set; }
        public TreeView Tree => Field<TreeView>("tvTags");

        public static string Sample => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample.ap17");

        /// <summary>
        /// Mono's Windows Forms posts await continuations to the first thread that showed a window,
        /// so every run uses this one STA thread.
        /// </summary>
        static readonly BlockingCollection<Action> runs = new BlockingCollection<Action>();

        static Driver()
        {
            var thread = new Thread(() => { foreach (var run in runs.GetConsumingEnumerable()) run(); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action<Driver> body)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                runs.Add(() =>
                {
                    var driver = new Driver();
                    var start = new Timer { Interval = 10 };
                    start.Tick += (s, e) =>
                    {
                        start.Stop();
                        driver.Form = Application.OpenForms.OfType<MainForm>().Single();
                        var answer = new Timer { Interval = 50 };
                        answer.Tick += (s2, e2) => driver.Answer();
                        answer.Start();
                        try { body(driver); }
                        catch (Exception ex) { error = ex; }
                        answer.Stop();
                        driver.Form.Close();
                    };
                    start.Start();
                    try { typeof(Program).GetMethod("Main", Any).Invoke(null, null); }
                    catch (Exception ex) { error = error ?? ex; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Clicks the button, answers the dialogs with the replies and waits until idle.</summary>
        public void Click(string button, params Action<Form>[] answers)
        {
            foreach (var answer in answers) replies.Enqueue(answer);
            Field<Button>(button).PerformClick();
            WaitIdle();
        }

        /// <summary>Runs a click handler directly, for a button that is disabled at that moment.</summary>
        public void Handle(string handler, params Action<Form>[] answers)
        {
            foreach (var answer in answers) replies.Enqueue(answer);
            typeof(MainForm).GetMethod(handler, Any).Invoke(Form, new object[] { Form, EventArgs.Empty });
            WaitIdle();
        }

        public static Action<Form> File(string path) => dialog =>
        {
            dialog.Controls.OfType<ComboBox>().ElementAt(1).Text = path;
            Press("Open", "Save")(dialog);
        };

        /// <summary>Walks Mono's folder tree from "My Computer" down to the folder and picks it.</summary>
        public static Action<Form> Folder(string path) => dialog =>
        {
            var tree = dialog.Controls.OfType<TreeView>().Single();
            var parts = path.TrimEnd('/').Split('/');
            var tags = new[] { "MyComputer://", "/" }
                .Concat(Enumerable.Range(2, parts.Length - 1).Select(n => string.Join("/", parts.Take(n))));
            TreeNode node = tree.Nodes[0];
            foreach (string tag in tags)
            {
                node.Expand();
                node = node.Nodes.Cast<TreeNode>().Single(n => (string)n.Tag == tag);
            }
            tree.SelectedNode = node;
            Press("OK")(dialog);
        };

        public static Action<Form> Press(params string[] buttons) =>
            dialog => dialog.Controls.OfType<Button>().First(b => buttons.Contains(b.Text)).PerformClick();

        public T Field<T>(string name) => (T)Get(Form, name);

        public static object Get(object owner, string name) => owner.GetType().GetField(name, Any).GetValue(owner);

        public static T Call<T>(string method, params object[] args) => (T)typeof(MainForm).GetMethod(method, Any).Invoke(null, args);

        void Answer()
        {
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible && !answered.Contains(f));
            if (dialog == null) return;
            answered.Add(dialog);
            Dialogs.Add(string.Join(" | ", new[] { dialog.Text }.Concat(dialog.Controls.OfType<ComboBox>().Take(1).Select(c => c.Text))));
            if (replies.Count > 0) replies.Dequeue()(dialog);
            else dialog.Close();
        }

        void WaitIdle()
        {
            var watch = Stopwatch.StartNew();
            while (replies.Count > 0 || Field<ProgressBar>("progressBar").Visible)
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(60)) throw new TimeoutException("The window did not become idle. " + replies.Count + " " + string.Join(",", Application.OpenForms.Cast<Form>().Select(f => f.Text + ":" + f.Visible)) + " " + string.Join(",", Dialogs));
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
