using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BMPSitingTool.Tests
{
    /// <summary>Helpers the tests share: the sample map, and answering the forms the tool opens.</summary>
    public static class TestSupport
    {
        /// <summary>The repository's folder (the one holding stubs/sample).</summary>
        public static string RepositoryFolder
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs", "sample"))) dir = dir.Parent;
                return dir.FullName;
            }
        }

        /// <summary>A new empty folder under the temp folder.</summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "bmpsiting-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A copy of the sample map and its data in a new folder; returns the map document's path.</summary>
        public static string CopySample()
        {
            string source = Path.Combine(RepositoryFolder, "stubs", "sample"), target = NewFolder();
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return Directory.GetFiles(target, "*.mxd").Single();
        }

        /// <summary>
        /// Runs action on this thread while a WinForms timer answers what it opens: every message
        /// box is recorded and closed, and every other form that shows is handed once to onForm
        /// (after the timer's tick, so onForm may open modal forms in turn). Returns the messages.
        /// </summary>
        public static List<string> Run(Action action, Action<Form> onForm = null)
        {
            var messages = new List<string>();
            var seen = new HashSet<Form>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null)
                    {
                        messages.Add((string)text.GetValue(form));
                        form.Close();
                    }
                    else if (onForm != null && form.Visible && seen.Add(form))
                    {
                        form.BeginInvoke(new Action(() => onForm(form)));
                    }
                }
            };
            timer.Start();
            try
            {
                action();
                Application.DoEvents();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return messages;
        }

        public static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }
    }
}
