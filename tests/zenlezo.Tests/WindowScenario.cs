using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using zenlezo;

namespace zenlezo.Tests
{
    /// <summary>
    /// Test helper: the program signed in and connected against the stand-in as Program.Main does,
    /// its main window run on a UI thread, and the main menu's rows clicked as a user does.
    /// </summary>
    internal static class WindowScenario
    {
        /// <summary>
        /// Starts the stand-in (prepare may change its data first), signs in and connects as
        /// Program.Main does.
        /// </summary>
        public static StandInServer Connect(Action<StandInServer> prepare = null)
        {
            // a previous test's link must not bring its disconnect into this test
            Program.commManage?.Destruction();
            var srv = StandInServer.Start();
            try
            {
                prepare?.Invoke(srv);
                srv.SignIn();
                Program.mctrl = new MainCtrl();
                Program.dataStorage = new DataStorage();
                Program.commManage = new CommManage("CON");
                return srv;
            }
            catch
            {
                srv.Dispose();
                throw;
            }
        }

        public static void Run(Action<mdiParent, Ui> body)
        {
            Run((srv, main, ui) => body(main, ui));
        }

        /// <summary>Connects, then runs the scenario on the main window as Program.Main shows it.</summary>
        public static void Run(Action<StandInServer, mdiParent, Ui> body, Action<StandInServer> prepare = null)
        {
            using (var srv = Connect(prepare))
            {
                try
                {
                    Ui.Run(() =>
                    {
                        using (var ui = new Ui())
                        {
                            var main = new mdiParent();
                            main.Show();
                            // as under Application.Run, the window's awaits come back to this thread (Mono
                            // posts them to the thread that made the first control, here the sign-in's)
                            WindowsFormsSynchronizationContext.AutoInstall = false;
                            SynchronizationContext.SetSynchronizationContext(new FormContext(main));
                            try { body(srv, main, ui); }
                            finally { main.blnExitFlag = true; main.Dispose(); }
                            Assert.Empty(ui.Unexpected);
                        }
                    });
                }
                finally
                {
                    // the next test must not get this link's disconnect
                    Program.commManage.Destruction();
                }
            }
        }

        private sealed class FormContext : SynchronizationContext
        {
            private readonly Control control;
            public FormContext(Control control) { this.control = control; }
            public override void Post(SendOrPostCallback d, object state) { control.BeginInvoke(d, state); }
            public override void Send(SendOrPostCallback d, object state) { control.Invoke(d, state); }
        }

        /// <summary>The menu items of a strip and of all their drop-downs.</summary>
        public static IEnumerable<ToolStripMenuItem> AllItems(ToolStripItemCollection items)
        {
            return items.OfType<ToolStripMenuItem>().SelectMany(i => new[] { i }.Concat(AllItems(i.DropDownItems)));
        }

        /// <summary>The main menu item of the first row (in menuseq order) picked from the menu master.</summary>
        public static ToolStripMenuItem MenuItem(mdiParent main, Func<MenuCtrl.MenuItem, bool> pick)
        {
            string seq = main.menuCtrl.dicMenuItem.Values.OrderBy(m => m.menuseq).First(pick).menuseq.ToString();
            return AllItems(main.menuCtrl.mspMainMenu.Items).First(i => (string)i.Tag == seq);
        }

        /// <summary>Clicks the main menu row picked from the menu master.</summary>
        public static void Menu(mdiParent main, Func<MenuCtrl.MenuItem, bool> pick) { MenuItem(main, pick).PerformClick(); }

        /// <summary>Clicks the main menu row of this filelink.</summary>
        public static void Menu(mdiParent main, string filelink) { Menu(main, m => m.filelink == filelink); }

        /// <summary>A field of the object, private or not.</summary>
        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        /// <summary>Calls a method of the object, private or protected (a handler as its control raises it).</summary>
        public static void Call(object o, string method, params object[] args)
        {
            o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
        }
    }

    /// <summary>
    /// Test helper: runs a window scenario on its own STA thread and answers the modal windows it
    /// opens, in order, from a timer on that thread (as a user would click them).
    /// </summary>
    internal sealed class Ui : IDisposable
    {
        private readonly Queue<KeyValuePair<Func<Form, bool>, Action<Form>>> steps = new Queue<KeyValuePair<Func<Form, bool>, Action<Form>>>();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        private readonly Dictionary<Form, DateTime> seen = new Dictionary<Form, DateTime>();
        private readonly List<Exception> errors = new List<Exception>();
        /// <summary>Captions of message boxes that no step expected (closed after 3 s).</summary>
        public readonly List<string> Unexpected = new List<string>();
        public int Pending { get { return steps.Count; } }

        public static void Run(Action body, int minutes = 3)
        {
            Exception err = null;
            var t = new Thread(() => { try { body(); } catch (Exception e) { err = e; } });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            if (!t.Join(TimeSpan.FromMinutes(minutes))) throw new TimeoutException("window scenario did not end");
            if (err != null) throw new Exception("window scenario failed: " + err.Message, err);
        }

        public Ui()
        {
            timer.Tick += (s, e) => Step();
            timer.Start();
        }

        public Ui On<T>(Action<T> act) where T : Form
        {
            steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T, f => act((T)f)));
            return this;
        }

        public Ui On<T>(Func<T, bool> match, Action<T> act) where T : Form
        {
            steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T && match((T)f), f => act((T)f)));
            return this;
        }

        /// <summary>Answers the next message box.</summary>
        public Ui Answer(DialogResult answer)
        {
            steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(IsMessageBox, f => f.DialogResult = answer));
            return this;
        }

        private static bool IsMessageBox(Form f) { return f.GetType().Name == "MessageBoxForm"; }

        private void Step()
        {
            var forms = Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.IsHandleCreated).ToList();
            if (steps.Count > 0)
            {
                var s = steps.Peek();
                var f = forms.LastOrDefault(s.Key);
                if (f != null)
                {
                    // run outside the tick, so that the timer keeps answering the windows the step opens
                    steps.Dequeue();
                    f.BeginInvoke((Action)(() => { try { s.Value(f); } catch (Exception e) { errors.Add(e); } }));
                    return;
                }
            }
            foreach (var mb in forms.Where(IsMessageBox))
            {
                if (!seen.ContainsKey(mb)) seen[mb] = DateTime.Now;
                else if (DateTime.Now - seen[mb] > TimeSpan.FromSeconds(3))
                {
                    Unexpected.Add(mb.Text);
                    mb.DialogResult = DialogResult.Cancel;
                }
            }
        }

        /// <summary>Runs the message loop until done() or the limit.</summary>
        public static bool Pump(Func<bool> done, double seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        public static void Click(Control root, string name) { Find<Button>(root, name).PerformClick(); }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
            if (errors.Count > 0) throw new AggregateException("a window step failed", errors);
        }
    }
}
