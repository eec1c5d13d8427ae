// Stand-in for ArcMap's window: the toolbar's buttons and the map's table of contents.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BMPSitingTool;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace ArcMap
{
    /// <summary>
    /// Builds a window from the toolbar's commands and the focus map: one button for each command
    /// that Host creates, and a list of the map's layers and standalone tables with their sources.
    /// RefreshState runs after each click, on the document's ContentsChanged event and once a
    /// second. It rebuilds the list only when the rows' text has changed.
    /// </summary>
    public class MainForm : Form
    {
        private readonly ArcMapApplication m_application;
        private readonly List<BaseCommand> m_commands;
        private readonly ToolStrip m_toolStrip = new ToolStrip();
        private readonly ListView m_contents = new ListView();
        private readonly Timer m_timer = new Timer { Interval = 1000 };

        public MainForm(ArcMapApplication application)
        {
            m_application = application;
            var toolbar = new SitingToolBar();
            m_commands = Host.CreateCommands(toolbar, application);
            Text = application.Document.Title + " - ArcMap (stand-in)";
            Size = new Size(760, 520);

            m_toolStrip.Items.Add(new ToolStripLabel(toolbar.Caption + ":"));
            foreach (BaseCommand command in m_commands)
            {
                var button = new ToolStripButton(command.Caption, command.Bitmap) { DisplayStyle = ToolStripItemDisplayStyle.ImageAndText, Tag = command };
                button.Click += (sender, e) => { command.OnClick(); RefreshState(); };
                m_toolStrip.Items.Add(button);
            }

            m_contents.Dock = DockStyle.Fill;
            m_contents.View = View.Details;
            m_contents.Columns.Add("Layer", 200);
            m_contents.Columns.Add("Visible", 60);
            m_contents.Columns.Add("Source", 460);
            Controls.Add(m_contents);
            Controls.Add(m_toolStrip);

            application.MxDocument.ContentsChanged += (sender, e) => RefreshState();
            m_timer.Tick += (sender, e) => RefreshState();
            m_timer.Start();
            RefreshState();
        }

        /// <summary>Greys out disabled commands and lists the map's layers and tables.</summary>
        private void RefreshState()
        {
            foreach (ToolStripItem item in m_toolStrip.Items)
                if (item.Tag is BaseCommand) item.Enabled = ((BaseCommand)item.Tag).Enabled;

            var rows = new List<ListViewItem>();
            IMap map = m_application.MxDocument.FocusMap;
            for (int i = 0; i < map.LayerCount; i++)
            {
                ILayer layer = map.get_Layer(i);
                string source = "";
                if (layer is IDataLayer && layer.Valid)
                {
                    var name = (IDatasetName)((IDataLayer)layer).DataSourceName;
                    source = name.WorkspaceName.PathName.TrimEnd('\\', '/') + "/" + name.Name;
                }
                rows.Add(new ListViewItem(new[] { layer.Name, layer.Visible ? "yes" : "no", layer.Valid ? source : "(data source missing)" }));
            }
            var tables = (IStandaloneTableCollection)map;
            for (int i = 0; i < tables.StandaloneTableCount; i++)
            {
                IStandaloneTable table = tables.get_StandaloneTable(i);
                rows.Add(new ListViewItem(new[] { table.Name, "", "table " + ((IDataset)table.Table).Workspace.PathName + "/" + ((IDataset)table.Table).Name }));
            }
            string now = string.Join("\n", rows.ConvertAll(r => r.SubItems[0].Text + r.SubItems[1].Text + r.SubItems[2].Text));
            if (now == (string)m_contents.Tag) return;
            m_contents.Tag = now;
            m_contents.BeginUpdate();
            m_contents.Items.Clear();
            m_contents.Items.AddRange(rows.ToArray());
            m_contents.EndUpdate();
        }

        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: ArcMap.exe <map document>");
                Environment.Exit(2);
            }
            Application.EnableVisualStyles();
            Application.Run(new MainForm(ArcMapApplication.Open(args[0])));
        }
    }
}
