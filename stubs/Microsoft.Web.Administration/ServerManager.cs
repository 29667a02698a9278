// Stand-in for IIS 7's Microsoft.Web.Administration (the managed API over IIS's applicationHost.config),
// which no registry serves and whose host, IIS, can't be had here. A plain stand-in with only the
// members TelveTor.ServerManager uses: with no IIS on this machine it knows no sites, and
// CommitChanges has no IIS configuration to write to.
using System.Collections.Generic;

namespace Microsoft.Web.Administration
{
    public class ServerManager
    {
        private readonly SiteCollection _Sites = new SiteCollection();

        public SiteCollection Sites
        {
            get { return _Sites; }
        }

        public void CommitChanges()
        {
        }
    }

    public class SiteCollection : List<Site>
    {
        public Site this[string name]
        {
            get { return Find(s => s.Name == name); }
        }
    }

    public class Site
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public BindingCollection Bindings { get; } = new BindingCollection();
        public ApplicationCollection Applications { get; } = new ApplicationCollection();
    }

    public class BindingCollection : List<Binding>
    {
    }

    public class Binding
    {
        public string BindingInformation { get; set; }
        public string Protocol { get; set; }
    }

    public class ApplicationCollection : List<Application>
    {
        public Application this[string path]
        {
            get { return Find(a => a.Path == path); }
        }

        public Application Add(string path, string physicalPath)
        {
            Application app = new Application { Path = path };
            app.VirtualDirectories.Add(new VirtualDirectory { Path = "/", PhysicalPath = physicalPath });
            Add(app);
            return app;
        }
    }

    public class Application
    {
        public string Path { get; set; }
        public VirtualDirectoryCollection VirtualDirectories { get; } = new VirtualDirectoryCollection();
    }

    public class VirtualDirectoryCollection : List<VirtualDirectory>
    {
    }

    public class VirtualDirectory
    {
        public string Path { get; set; }
        public string PhysicalPath { get; set; }
    }
}
