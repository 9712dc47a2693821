// Stand-in for IIS's ADSI provider behind System.DirectoryServices, which needs Windows. Its
// metabase is the file metabase.txt in the working directory, one line a node: the node's path, a
// tab, its schema class, then a tab and name=value|value for each property.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.DirectoryServices
{
	public class DirectoryEntry
	{
		const string Metabase = "metabase.txt";
		string[] nodes;
		DirectoryEntries children;

		public DirectoryEntry(string path)
		{
			nodes = File.ReadAllLines(Metabase);
			// Binding a path that isn't in the metabase fails, as it does on IIS.
			string node = Array.Find(nodes, line => line.Split('\t')[0] == path);
			string[] fields = (node ?? throw new ArgumentException("no such node: " + path)).Split('\t');
			Path = path;
			SchemaClassName = fields[1];
			foreach (string field in fields.Skip(2))
			{
				int equals = field.IndexOf('=');
				Properties[field.Substring(0, equals)].AddRange(field.Substring(equals + 1).Split('|'));
			}
		}

		public string Path { get; }

		public string SchemaClassName { get; }

		public PropertyCollection Properties { get; } = new PropertyCollection();

		// The nodes one level below this one, in file order.
		public DirectoryEntries Children
		{
			get
			{
				if (children == null)
				{
					children = new DirectoryEntries();
					foreach (string node in nodes)
					{
						string path = node.Split('\t')[0];
						if (path.StartsWith(Path + "/") && path.IndexOf('/', Path.Length + 1) == -1)
						{
							children.Add(new DirectoryEntry(path));
						}
					}
				}
				return children;
			}
		}

		// Writes this node's properties, and drops each removed child with all below it.
		public void CommitChanges()
		{
			// A property left with no values is left out.
			IEnumerable<string> properties = Properties.Where(property => property.Count > 0)
				.Select(property => property.PropertyName + "=" + string.Join("|", property));
			List<string> lines = new List<string>();
			foreach (string node in File.ReadAllLines(Metabase))
			{
				string path = node.Split('\t')[0];
				if (children != null && children.Removed.Any(removed => (path + "/").StartsWith(removed + "/")))
				{
					continue;
				}
				lines.Add(path != Path ? node : string.Join("\t", new[] { Path, SchemaClassName }.Concat(properties)));
			}
			File.WriteAllLines(Metabase, lines);
		}

		// Nothing to release: the metabase file is read and written whole.
		public void Close()
		{
		}

		// EnumAppsInPool: the paths of the nodes whose AppPoolId is this pool's name, in IIS's form
		// /LM/W3SVC/1/ROOT/.
		public object Invoke(string methodName, params object[] args)
		{
			string name = Path.Substring(Path.LastIndexOf('/') + 1);
			return nodes.Where(node => node.Split('\t').Contains("AppPoolId=" + name))
				.Select(node => (object)(node.Split('\t')[0].Replace("IIS://localhost", "/LM") + "/")).ToArray();
		}
	}

	public class DirectoryEntries : List<DirectoryEntry>
	{
		internal List<string> Removed = new List<string>();

		// The removal is written by the parent's CommitChanges.
		public new void Remove(DirectoryEntry entry)
		{
			Removed.Add(entry.Path);
		}
	}

	public class PropertyCollection : List<PropertyValueCollection>
	{
		// A name that isn't set gives an empty collection, kept so what is added is written.
		public PropertyValueCollection this[string name]
		{
			get
			{
				PropertyValueCollection values = Find(property => property.PropertyName == name);
				if (values == null)
				{
					values = new PropertyValueCollection { PropertyName = name };
					Add(values);
				}
				return values;
			}
		}
	}

	public class PropertyValueCollection : List<object>
	{
		public string PropertyName { get; set; }
	}
}
