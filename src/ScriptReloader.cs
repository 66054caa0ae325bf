/*
 * Compiles a set of C# source files into an in-memory assembly, creates one object for each type
 * in it, and watches the files so that any change, deletion or rename triggers a rebuild.
 * ScriptReloader holds the settings all watchers share: the factory that builds objects, the
 * handler that receives old objects, the log, and the synchronizing object that every file event
 * and every create or release call runs through. Each ScriptWatcher runs the cycle unload,
 * compile, instantiate, in that order. This means old objects are handed to ObjectHandler before
 * the new assembly's objects are created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq; 
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

public class ScriptReloader
{
    private List<ScriptWatcher> scriptWatchers = new List<ScriptWatcher>();

    public Func<Type, object> InstanceFactory;

    public Action<object> ObjectHandler;

    public TextWriter Log = Console.Out;

    private ISynchronizeInvoke synchronizingObject;

    /// <summary>
    /// The default factory needs each compiled type to have a public parameterless constructor. The
    /// default handler does nothing with objects being released.
    /// </summary>
    public ScriptReloader(ISynchronizeInvoke synchronizingObject) 
    {
        InstanceFactory = (Type type) => { return Activator.CreateInstance(type); };
        ObjectHandler = (object item) => { };

        Log = System.Console.Out;
        scriptWatchers = new List<ScriptWatcher>();
        this.synchronizingObject = synchronizingObject;
    }

    /// <summary>
    /// Each of these public methods builds a watcher the same way and keeps it in scriptWatchers.
    /// The watcher compiles and instantiates before the method returns.
    /// </summary>
    public ScriptWatcher AddWatcher(IEnumerable<string> files)
    {
        ScriptWatcher watcher = new ScriptWatcher(this, files);

        scriptWatchers.Add(watcher);

        return watcher;
    }

    public ScriptWatcher RegisterWatcher(IEnumerable<string> files)
    {
        ScriptWatcher watcher = new ScriptWatcher(this, files);

        scriptWatchers.Add(watcher);

        return watcher;
    }

    public ScriptWatcher TrackWatcher(IEnumerable<string> files)
    {
        ScriptWatcher watcher = new ScriptWatcher(this, files);

        scriptWatchers.Add(watcher);

        return watcher;
    }

    public ScriptWatcher AttachWatcher(IEnumerable<string> files)
    {
        ScriptWatcher watcher = new ScriptWatcher(this, files);

        scriptWatchers.Add(watcher);

        return watcher;
    }

    public ScriptWatcher EnrollWatcher(IEnumerable<string> files)
    {
        ScriptWatcher watcher = new ScriptWatcher(this, files);

        scriptWatchers.Add(watcher);

        return watcher;
    }

    public ScriptWatcher BeginWatching(IEnumerable<string> files)
    {
        ScriptWatcher watcher = new ScriptWatcher(this, files);

        scriptWatchers.Add(watcher);

        return watcher;
    }

    public ScriptWatcher StartWatching(IEnumerable<string> files)
    {
        ScriptWatcher watcher = new ScriptWatcher(this, files);

        scriptWatchers.Add(watcher);

        return watcher;
    }

    public ScriptWatcher ObserveFiles(IEnumerable<string> files)
    {
        ScriptWatcher watcher = new ScriptWatcher(this, files);

        scriptWatchers.Add(watcher);

        return watcher;
    }

    public ScriptWatcher MonitorFiles(IEnumerable<string> files)
    {
        ScriptWatcher watcher = new ScriptWatcher(this, files);

        scriptWatchers.Add(watcher);

        return watcher;
    }

    public ScriptWatcher WatchPaths(IEnumerable<string> files)
    {
        ScriptWatcher watcher = new ScriptWatcher(this, files);

        scriptWatchers.Add(watcher);

        return watcher;
    }

    public ScriptWatcher WatchSources(IEnumerable<string> files)
    {
        ScriptWatcher watcher = new ScriptWatcher(this, files);

        scriptWatchers.Add(watcher);

        return watcher;
    }

    public ScriptWatcher WatchFolder(IEnumerable<string> files)
    {
        ScriptWatcher watcher = new ScriptWatcher(this, files);

        scriptWatchers.Add(watcher);

        return watcher;
    }

    public ScriptWatcher WatchTargets(IEnumerable<string> files)
    {
        ScriptWatcher watcher = new ScriptWatcher(this, files);

        scriptWatchers.Add(watcher);

        return watcher;
    }

    public ScriptWatcher WatchEntries(IEnumerable<string> files)
    {
        ScriptWatcher watcher = new ScriptWatcher(this, files);

        scriptWatchers.Add(watcher);

        return watcher;
    }
   
    public class ScriptWatcher
    {
        private Assembly assembly;
        private string[] references;

        private IEnumerable<string> files;

        private ScriptReloader master;

        private List<System.IO.FileSystemWatcher> watchers = new List<System.IO.FileSystemWatcher>();

        private List<object> instances = new List<object>();

        public ScriptWatcher(ScriptReloader master, IEnumerable<string> files)
        {
            // Select is lazy, so the full paths are worked out again on each enumeration until
            // Compile stores them as an array.
            this.files = files.Select(System.IO.Path.GetFullPath);
            this.master = master;

            var domain = AppDomain.CurrentDomain;

            // Every assembly already loaded is offered as a reference, so scripts can use any type
            // the host has loaded. Dynamic assemblies and those with no file location are left out
            // because they cannot be passed by path.
            this.references =
                domain
                .GetAssemblies()
                .Where(IsReferenceable)
                .Select(GetLocation)
                .ToArray()
            ;

            // This logs the paths as given, before they are made absolute or filtered.
            master.Log.WriteLine("loading " + string.Join(", ", files.ToArray()));
            // Compile must run before CreateWatchers: it drops paths that do not exist, so no
            // watcher is made for a missing file.
            Compile();

            CreateWatchers();

            Instantiate();
        }

        private static bool IsReferenceable(Assembly candidate)
        {
            return
                !(candidate is AssemblyBuilder) &&

                !string.IsNullOrEmpty(candidate.Location)
            ;
        }

        private static string GetLocation(Assembly candidate) { return candidate.Location; }

        private void Compile()
        {
            var parameters = new CompilerParameters();
            parameters.GenerateExecutable = false;

            parameters.GenerateInMemory = true;

            parameters.ReferencedAssemblies.AddRange(references);

            // The existing paths are stored as an array, so a file deleted since the last build
            // drops out of every later compile and log line.
            files = files.Where(File.Exists).ToArray();

            var compiler = new ScriptCompiler();

            CompilerResults results = compiler.CompileAssemblyFromFileBatch(parameters, files.ToArray());

            // Errors are only logged. Whatever CompiledAssembly yields is then kept.
            foreach (var error in results.Errors)
            {
                master.Log.WriteLine(error);
            }

            assembly = results.CompiledAssembly;
        }

        private void CreateWatchers()
        {
            foreach (string file in files)
            {
                // Each file gets its own watcher on its directory, with the filter set to its
                // exact file name. After a rename, the old filter no longer matches, which is why
                // Reload can rebuild the watchers.
                var watcher = new FileSystemWatcher();
                watchers.Add(watcher);
                watcher.Path = Path.GetDirectoryName(file);

                watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.DirectoryName;
                watcher.Filter = Path.GetFileName(file);

                watcher.Changed += new FileSystemEventHandler(OnChanged);
                watcher.Deleted += new FileSystemEventHandler(OnDeleted);

                watcher.Renamed += new RenamedEventHandler(OnRenamed);

                // Events are marshalled through the shared synchronizing object, so reloads run on
                // its thread rather than a thread-pool thread.
                watcher.SynchronizingObject = master.synchronizingObject;

                watcher.EnableRaisingEvents = true;
            }
        }

        private void Instantiate()
        {
            if (assembly == null)
            {
                return;
            }

            // GetTypes returns every type in the assembly, so each one gets an instance through
            // InstanceFactory, not only public top-level ones.
            var types = assembly.GetTypes();

            for (int index = 0; index < types.Length; index++)
            {

                TypeInstanceCollector collector = new TypeInstanceCollector();
                collector.InstanceType = types[index];
                collector.Host = this;

                // Invoke blocks until the factory call has finished on the synchronizing thread.
                // The instances list is therefore complete when Instantiate returns.
                master.synchronizingObject.Invoke(new Action(collector.ListInstance), null);
            }
        }

        private void Unload()
        {
            foreach (var item in instances)
            {

                // A fresh dispatcher per item gives each delegate its own object to pass.
                ResultDispatcher dispatcher = new ResultDispatcher();
                dispatcher.Item = item;
                dispatcher.Host = this;

                master.synchronizingObject.Invoke(new Action(dispatcher.SignalObject), null);
            }
            // The list is cleared only after every instance has been handed to ObjectHandler.
            instances.Clear();
        }

        private void DisposeWatchers()
        {
            foreach (FileSystemWatcher watcher in watchers)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
            }
            watchers.Clear();
        }

        /// <summary>
        /// The watchers are rebuilt last, only when asked, so a rename's new file name is in files
        /// before new filters are made from it.
        /// </summary>
        private void Reload(bool recreateWatchers = false)
        {
            master.Log.WriteLine("reloading " + string.Join(", ", files.ToArray()));
            Unload();

            Compile();

            Instantiate();

            if (recreateWatchers)
            {
                DisposeWatchers();
                CreateWatchers();
            }
        }

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            Reload(false);
        }

        private void OnDeleted(object sender, FileSystemEventArgs e)
        {
            Reload(false);
        }

        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            RenameArgsMapper mapper = new RenameArgsMapper();
            mapper.RenameArgs = e;

            // The mapping stays lazy until Reload's Compile stores it. For example, renaming
            // /s/a.cs to /s/b.cs turns [/s/a.cs, /s/c.cs] into [/s/b.cs, /s/c.cs].
            files = files.Select(mapper.FollowPath);

            Reload(true);
        }

        /// <summary>
        /// This holds one type and its watcher, so the create call can be passed to Invoke as a
        /// parameterless Action.
        /// </summary>
        private sealed class TypeInstanceCollector
        {
            internal Type InstanceType;
            internal ScriptWatcher Host;

            internal void ListInstance()
            {
                Host.instances.Add(
                    Host.master.InstanceFactory(InstanceType));
            }
        }

        private sealed class ResultDispatcher
        {
            internal object Item;
            internal ScriptWatcher Host;

            internal void SignalObject()
            {

                Host.master.ObjectHandler(Item);
            }
        }

        private sealed class RenameArgsMapper
        {
            internal RenamedEventArgs RenameArgs;

            internal string FollowPath(string path)
            {
                // The match is an exact, case-sensitive string compare against the full old path.
                // Any other path is returned unchanged.
                if (path == RenameArgs.OldFullPath)
                {
                    return RenameArgs.FullPath;
                }

                return path;
            }
        }
    }
}
