// Plain stand-in for Siemens.Engineering, the root of TIA Portal's Openness API: the portal, its
// projects and the object model's common parts, held in memory. TIA Portal isn't rebuilt here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Siemens.Engineering.HW;
using Siemens.Engineering.Library;

namespace Siemens.Engineering
{
    /// <summary>
    /// What Openness throws when the portal refuses an action.
    /// </summary>
    public class EngineeringException : Exception
    {
        public EngineeringException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Common part of the object model: a name, attributes kept by name and services by type.
    /// </summary>
    public abstract class EngineeringObject
    {
        internal readonly Dictionary<string, object> attributes = new Dictionary<string, object>();
        internal readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public string Name { get; internal set; }

        public void SetAttribute(string name, object value)
        {
            attributes[name] = value;
        }

        public T GetService<T>() where T : class
        {
            services.TryGetValue(typeof(T), out object service);
            return service as T;
        }

        internal static void Line(StringBuilder text, int depth, string line)
        {
            text.Append(' ', depth * 2).Append(line).Append('\n');
        }

        internal string AttributeText()
        {
            return string.Concat(attributes.Select(a => " " + a.Key + "=" + a.Value));
        }
    }

    /// <summary>
    /// An ordered set of objects, found by index or name.
    /// </summary>
    public class Composition<T> : IEnumerable<T> where T : EngineeringObject
    {
        internal readonly List<T> items = new List<T>();

        public T this[int index] => items[index];

        public int Count => items.Count;

        public T Find(string name) => items.FirstOrDefault(x => x.Name == name);

        internal T AddNew(T item)
        {
            if (Find(item.Name) != null)
                throw new EngineeringException("The name '" + item.Name + "' is already in use.");
            items.Add(item);
            return item;
        }

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum TiaPortalMode
    {
        WithoutUserInterface,
        WithUserInterface
    }

    public class TiaPortal : IDisposable
    {
        /// <summary>
        /// There is no user interface here, so both modes run the same.
        /// </summary>
        public TiaPortal(TiaPortalMode mode)
        {
        }

        public ProjectComposition Projects { get; } = new ProjectComposition();

        public GlobalLibraryComposition GlobalLibraries { get; } = new GlobalLibraryComposition();

        public ExclusiveAccess ExclusiveAccess(string text = "")
        {
            return new ExclusiveAccess { Text = text };
        }

        public void Dispose()
        {
            Projects.items.Clear();
        }
    }

    /// <summary>
    /// Keeps the user out of the portal while the build runs; Text is what the portal shows.
    /// </summary>
    public class ExclusiveAccess : IDisposable
    {
        public string Text { get; set; }

        public void Dispose()
        {
        }
    }

    public class ProjectComposition : Composition<Project>
    {
        /// <summary>
        /// Creates the folder name in the directory, holding the project file name.ap15.
        /// </summary>
        public Project Create(DirectoryInfo targetDirectory, string name)
        {
            var file = new FileInfo(Path.Combine(Path.Combine(targetDirectory.FullName, name), name + ".ap15"));
            if (file.Exists)
                throw new EngineeringException("The project '" + file.FullName + "' already exists");
            file.Directory.Create();
            var project = new Project(file, name);
            project.Save();
            items.Add(project);
            return project;
        }

        public Project Open(FileInfo path)
        {
            if (!path.Exists)
                throw new EngineeringException("The project '" + path.FullName + "' does not exist");
            var project = new Project(path, Path.GetFileNameWithoutExtension(path.Name));
            items.Add(project);
            return project;
        }
    }

    public class Project : EngineeringObject
    {
        private readonly FileInfo file;
        private bool closed;

        internal Project(FileInfo file, string name)
        {
            this.file = file;
            Name = name;
        }

        public DeviceComposition Devices { get; } = new DeviceComposition();

        public SubnetComposition Subnets { get; } = new SubnetComposition();

        /// <summary>
        /// There is no user interface here, so nothing is shown.
        /// </summary>
        public void ShowHwEditor(View view)
        {
        }

        /// <summary>
        /// Writes what the project holds into its file, as text.
        /// </summary>
        public void Save()
        {
            if (closed)
                throw new EngineeringException("The project '" + Name + "' is closed");
            var text = new StringBuilder("Project \"" + Name + "\"\n");
            foreach (var device in Devices)
                device.Write(text, 0);
            foreach (var subnet in Subnets)
                subnet.Write(text);
            File.WriteAllText(file.FullName, text.ToString());
        }

        public void Close()
        {
            closed = true;
        }
    }
}
