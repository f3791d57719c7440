/*
 * Reflection helpers let the tests call the forms' private methods and read or set their private
 * fields and properties. A timer answers message boxes, and NewFolder makes temporary folders. The
 * tests share Settings.Default and Application.OpenForms, so test parallelization is turned off.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CATScanner.Tests
{
    /// <summary>
    /// Reaches the forms' private state and methods, as the forms' own events do.
    /// </summary>
    public static class Forms
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                // GetMethod looks up by name alone, so the name must belong to exactly one method
                // and not to a set of overloads.
                return target.GetType().GetMethod(method, Members).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the inner exception so that Assert.Throws and other callers see the
                // exception the method itself threw, not the reflection wrapper.
                throw e.InnerException;
            }
        }

        public static object Get(object target, string name)
        {
            var field = target.GetType().GetField(name, Members);
            // Fields are tried first; a name that is neither a field nor a property ends in a
            // NullReferenceException.
            return field != null ? field.GetValue(target) : target.GetType().GetProperty(name, Members).GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            var field = target.GetType().GetField(name, Members);
            if (field != null) field.SetValue(target, value);
            else target.GetType().GetProperty(name, Members).SetValue(target, value);
        }

        public static object Settings
        {
            get { return typeof(CATScannerForm).Assembly.GetType("CATScanner.Properties.Settings").GetProperty("Default").GetValue(null); }
        }

        /// <summary>
        /// Runs the action, clicking in each message box that it opens the next of the buttons; returns how many opened.
        /// </summary>
        public static int Answer(Action action, params string[] buttons)
        {
            var answered = 0;
            // A Windows Forms timer ticks on the UI thread, and a modal message box keeps pumping
            // messages, so the tick runs while the action is blocked inside the box.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        // Each box must have exactly one button with the next text, and more boxes
                        // than buttons runs past the end of the array.
                        box.Controls.OfType<Button>().Single(b => b.Text == buttons[answered]).PerformClick();
                        answered++;
                    }
                };
                timer.Start();
                action();
            }
            return answered;
        }

        public static string NewFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
