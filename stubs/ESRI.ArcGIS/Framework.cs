// Stand-in for the ArcMap framework part of ArcObjects (ESRI.ArcGIS.ADF, Framework, ArcMapUI,
// esriSystem): the application, document, command and toolbar bases, property sets, licensing.
// Written from this project's callers only; no real work is asked of these types.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ESRI.ArcGIS.ADF
{
    /// <summary>Releases COM objects only; the stand-in's own objects are plain .NET objects.</summary>
    public static class ComReleaser
    {
        public static void ReleaseCOMObject(object o)
        {
            if (o != null && Marshal.IsComObject(o))
                Marshal.FinalReleaseComObject(o);
        }
    }
}

namespace ESRI.ArcGIS.ADF.CATIDs
{
    /// <summary>Component category registration is the installer's business: nothing to do here.</summary>
    public static class MxCommandBars
    {
        public static void Register(string regKey) { }
        public static void Unregister(string regKey) { }
    }

    public static class MxCommands
    {
        public static void Register(string regKey) { }
        public static void Unregister(string regKey) { }
    }
}

namespace ESRI.ArcGIS.ADF.BaseClasses
{
    public abstract class BaseCommand
    {
        protected string m_category;
        protected string m_caption;
        protected string m_name;
        protected bool m_enabled = true;
        protected System.Drawing.Bitmap m_bitmap;

        public virtual string Caption { get { return m_caption; } }
        public virtual string Name { get { return m_name; } }
        public virtual string Category { get { return m_category; } }
        public virtual bool Enabled { get { return m_enabled; } }
        /// <summary>The command's picture, as the host shows it on the toolbar button.</summary>
        public virtual System.Drawing.Bitmap Bitmap { get { return m_bitmap; } }
        public abstract void OnCreate(object hook);
        public virtual void OnClick() { }
    }

    public abstract class BaseToolbar
    {
        private readonly List<string> m_items = new List<string>();
        /// <summary>The ProgIds of the items, in toolbar order, as the host reads them.</summary>
        public IList<string> Items { get { return m_items.AsReadOnly(); } }
        protected void AddItem(string progId) { m_items.Add(progId); }
        public abstract string Caption { get; }
        public abstract string Name { get; }
    }
}

namespace ESRI.ArcGIS.Framework
{
    public interface IDocument
    {
        string Title { get; }
    }

    public interface ITemplates
    {
        int Count { get; }
        string get_Item(int index);
    }

    public interface IApplication
    {
        IDocument Document { get; }
        ITemplates Templates { get; }
    }
}

namespace ESRI.ArcGIS.ArcMapUI
{
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Framework;

    /// <summary>Marks the ArcMap application object.</summary>
    public interface IMxApplication { }

    public interface IContentsView
    {
        void Refresh(object item);
    }

    public interface IMxDocument
    {
        IMap FocusMap { get; }
        IActiveView ActiveView { get; }
        IContentsView CurrentContentsView { get; }
        void UpdateContents();
    }

    /// <summary>
    /// The map document. The most recent one is the document the geoprocessor adds its outputs to
    /// and finds map layers in, as in ArcMap.
    /// </summary>
    public class MxDocument : IMxDocument, IDocument, IContentsView
    {
        internal static MxDocument Current;
        private readonly Map m_map = new Map();

        public MxDocument(string title)
        {
            Title = title;
            Current = this;
        }

        public string Title { get; private set; }
        public IMap FocusMap { get { return m_map; } }
        public IActiveView ActiveView { get { return m_map; } }
        public IContentsView CurrentContentsView { get { return this; } }
        /// <summary>Raised when the table of contents should be redrawn.</summary>
        public event EventHandler ContentsChanged;
        public void UpdateContents() { ContentsChanged?.Invoke(this, EventArgs.Empty); }
        public void Refresh(object item) { UpdateContents(); }
    }
}

namespace ESRI.ArcGIS.esriSystem
{
    public interface IPropertySet
    {
        void SetProperty(string name, object value);
        object GetProperty(string name);
    }

    public class PropertySet : IPropertySet
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public void SetProperty(string name, object value) { m_values[name] = value; }
        public object GetProperty(string name)
        {
            object value;
            return m_values.TryGetValue(name, out value) ? value : null;
        }
    }

    public class PropertySetClass : PropertySet { }

    public interface ITrackCancel { }

    public enum esriLicenseExtensionCode { esriLicenseExtensionCodeSpatialAnalyst = 10 }

    public enum esriLicenseStatus { esriLicenseAvailable = 10, esriLicenseUnavailable = 12, esriLicenseCheckedOut = 30 }

    public interface IAoInitialize
    {
        esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode extensionCode);
    }

    /// <summary>
    /// Stand-in for the licence server: no licence can be had here, so every extension is refused.
    /// </summary>
    public class AoInitialize : IAoInitialize
    {
        public esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode extensionCode)
        {
            return esriLicenseStatus.esriLicenseUnavailable;
        }
    }

    public class AoInitializeClass : AoInitialize { }
}

// Namespaces that src/ names in using directives but takes no type from.
namespace ESRI.ArcGIS.Analyst3D { internal static class NamespaceMarker { } }
namespace ESRI.ArcGIS.NetworkAnalyst { internal static class NamespaceMarker { } }
namespace ESRI.ArcGIS.CartoUI { internal static class NamespaceMarker { } }
namespace ESRI.ArcGIS.ConversionTools { internal static class NamespaceMarker { } }
namespace ESRI.ArcGIS.GeoDatabaseDistributed { internal static class NamespaceMarker { } }
namespace ESRI.ArcGIS.SpatialAnalystTools { internal static class NamespaceMarker { } }
namespace ESRI.ArcGIS.Geoprocessing { internal static class NamespaceMarker { } }
