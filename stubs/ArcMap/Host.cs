// Stand-in for ArcMap's command handling: finds each toolbar item's command class by its ProgId
// in the tool's assembly and creates it with the application as its hook.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Framework;

namespace ArcMap
{
    public static class Host
    {
        public static List<BaseCommand> CreateCommands(BaseToolbar toolbar, IApplication application)
        {
            var commands = new List<BaseCommand>();
            foreach (string progId in toolbar.Items)
            {
                Type type = toolbar.GetType().Assembly.GetTypes().FirstOrDefault(t =>
                    t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(a => a.Value == progId));
                if (type == null) throw new InvalidOperationException("No command is registered as " + progId + ".");
                var command = (BaseCommand)Activator.CreateInstance(type);
                command.OnCreate(application);
                commands.Add(command);
            }
            return commands;
        }
    }
}
