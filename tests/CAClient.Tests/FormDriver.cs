using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CAClient.Tests
{
    /// <summary>
    /// Runs a test body on an STA thread with a WinForms message loop, answers message boxes
    /// (recording their texts) and drives controls as a user would.
    /// </summary>
    public static class FormDriver
    {
        public static readonly List<string> Messages = new List<string>();

        private static SynchronizationContext _ui;

        /// <summary>
        /// One UI thread serves every form test: Mono's WinForms keeps one message loop per process.
        /// </summary>
        private static SynchronizationContext UI
        {
            get
            {
                lock (Messages)
                {
                    if (_ui != null)
                        return _ui;
                    var ready = new ManualResetEventSlim();
                    var thread = new Thread(() =>
                    {
                        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                        _ui = SynchronizationContext.Current;
                        var boxes = new System.Windows.Forms.Timer { Interval = 100 };
                        boxes.Tick += (s, e) => AnswerMessageBoxes();
                        boxes.Start();
                        ready.Set();
                        Application.Run();
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.IsBackground = true;
                    thread.Start();
                    ready.Wait();
                    return _ui;
                }
            }
        }

        public static void Run(Func<Task> body, int timeoutSeconds = 120)
        {
            Exception error = null;
            var done = new ManualResetEventSlim();
            lock (Messages) Messages.Clear();
            UI.Post(async _ =>
            {
                try { await body(); }
                catch (Exception ex) { error = ex; }
                finally
                {
                    // Dialogs still open would keep their loops running.
                    foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
                        form.Close();
                    done.Set();
                }
            }, null);
            if (!done.Wait(TimeSpan.FromSeconds(timeoutSeconds)))
                throw new TimeoutException("The form test did not finish in time.");
            if (error != null)
                throw new Exception(error.Message, error);
        }

        private static void AnswerMessageBoxes()
        {
            foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
            {
                if (form.GetType().Name != "MessageBoxForm" || !form.Visible)
                    continue;
                var text = (string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                var buttons = (MessageBoxButtons)form.GetType().GetField("msgbox_buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                lock (Messages) Messages.Add(text);
                form.DialogResult = buttons == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK;
            }
        }

        private static IEnumerable<Form> Cast(this FormCollection forms)
        {
            foreach (Form form in forms)
                yield return form;
        }

        /// <summary>
        /// Waits, with the message loop running, until the condition holds.
        /// </summary>
        public static async Task Until(Func<bool> condition, int timeoutSeconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(timeoutSeconds);
            // A message box still closing keeps its owner disabled, so wait for it too.
            while (!condition() || OpenForm("MessageBoxForm") != null)
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Condition not met in time. Messages: " + string.Join(" | ", Messages)
                        + " Forms: " + string.Join(", ", new List<Form>(Application.OpenForms.Cast()).ConvertAll(f => f.GetType().Name + (f.Visible ? "+" : "-") + (f.Enabled ? "e" : "d"))));
                await Task.Delay(50);
            }
        }

        public static Task UntilMessage(string part, int timeoutSeconds = 60)
        {
            return Until(() => { lock (Messages) return Messages.Exists(m => m.Contains(part)); }, timeoutSeconds);
        }

        public static T Control<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);
        }

        public static void Click(object form, string buttonName)
        {
            Button button = Control<Button>(form, buttonName);
            // Posted, as a click comes from the message loop: a handler that opens a modal dialog
            // does not return until the dialog closes. A user waits for a disabled button.
            SynchronizationContext.Current.Post(async _ =>
            {
                DateTime end = DateTime.Now.AddSeconds(30);
                while (!(button.Enabled && button.Visible && button.FindForm().Enabled) && DateTime.Now < end)
                    await Task.Delay(50);
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
            }, null);
        }

        /// <summary>
        /// Opens the form as a modal dialog, as the program does; the task ends when the dialog closes.
        /// </summary>
        public static Task<DialogResult> ShowDialog(Form form)
        {
            var result = new TaskCompletionSource<DialogResult>();
            SynchronizationContext.Current.Post(_ => result.SetResult(form.ShowDialog()), null);
            return result.Task;
        }

        public static Form OpenForm(string typeName)
        {
            foreach (Form form in Application.OpenForms)
                if (form.GetType().Name == typeName && form.Visible)
                    return form;
            return null;
        }
    }
}
