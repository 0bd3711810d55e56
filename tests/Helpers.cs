using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace csv2excel.Tests
{
    /// <summary>
    /// Gives each test a folder of its own and a settings folder inside it, which the program
    /// finds through XDG_CONFIG_HOME (Mono's ApplicationData).
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        protected static readonly Encoding ShiftJis = Encoding.GetEncoding("Shift_JIS");
        protected readonly string Dir;

        protected TestBase()
        {
            Dir = Path.Combine(Path.GetTempPath(), "csv2excel test " + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Dir, "config"));
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }

        // The per-user settings folder, as the program under test names it in this process.
        protected string SettingsFile(string extension)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                         Application.CompanyName, Application.ProductName);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Application.ProductName + extension);
        }

        protected string Write(string name, string text, Encoding enc)
        {
            string path = Path.Combine(Dir, name);
            File.WriteAllText(path, text, enc);
            return path;
        }

        /// <summary>
        /// Runs the form as Program does and performs one step on each timer tick, inside whatever
        /// modal box is open by then. Fails if a step fails or the form is not closed in time.
        /// </summary>
        protected static void Run(Form form, params Action[] steps)
        {
            int next = 0;
            Exception error = null;
            DateTime deadline = DateTime.Now.AddSeconds(60);
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                // Mono fires no tick while a tick is running, so each step is posted to run after
                // its tick, letting later ticks reach a modal box that the step opens. After a
                // failure every tick closes whatever is open.
                timer.Tick += (s, e) =>
                {
                    if (error == null && DateTime.Now > deadline) error = new TimeoutException("the form did not close");
                    if (error != null)
                    {
                        foreach (Form open in Application.OpenForms.Cast<Form>().ToArray()) open.Close();
                    }
                    else if (next < steps.Length)
                    {
                        Action step = steps[next++];
                        form.BeginInvoke((MethodInvoker)(() =>
                        {
                            try { step(); }
                            catch (Exception ex) { error = error ?? ex; }
                        }));
                    }
                };
                timer.Start();
                Application.Run(form);
            }
            if (error != null) throw error;
            Assert.Equal(steps.Length, next);
        }

        protected static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        protected static Form OpenForm(Func<Form, bool> match)
        {
            return Application.OpenForms.Cast<Form>().Single(f => f.Visible && match(f));
        }

        // Raises a protected event method of the form, as Windows Forms does for user input.
        protected static void Raise(Form form, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                           .Invoke(form, new object[] { e });
        }
    }
}
