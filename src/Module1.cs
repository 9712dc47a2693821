using System;
using System.DirectoryServices;

internal class Module1
{
	// The first argument names the command, which is the method of the same name.
	internal static void Main(string[] args)
	{
		// With no arguments, the empty string falls to the default branch and usage is printed.
		switch (args.Length > 0 ? args[0] : "")
		{
			case "list_site":
				list_site();
				break;
			case "show_site":
				show_site(args[1]);
				break;
			case "list_domain":
				list_domain(args[1]);
				break;
			case "add_domain":
				add_domain(args[1], args[2]);
				break;
			case "del_domain":
				del_domain(args[1], args[2]);
				break;
			case "list_app":
				list_app();
				break;
			case "show_app":
				show_app(args[1]);
				break;
			case "del_app":
				del_app(args[1]);
				break;
			case "remove_app_site":
				// The sites are children of the web service entry, and their removal is written
				// by its CommitChanges.
				DirectoryEntry service = new DirectoryEntry("IIS://localhost/W3SVC");
				remove_app_site(service, args[1]);
				service.CommitChanges();
				service.Close();
				break;
			default:
				Console.WriteLine("usage: Program list_site | show_site ID | list_domain ID | add_domain ID DOMAIN | del_domain ID DOMAIN | list_app | show_app NAME | del_app NAME | remove_app_site NAME");
				break;
		}
	}

	internal static void del_app(string name)
	{
		DirectoryEntry pools = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
		DirectoryEntry pool = new DirectoryEntry("IIS://localhost/W3SVC/AppPools/" + name);
		// The pool is removed through its parent container, so the deletion is written by the
		// container's CommitChanges.
		pools.Children.Remove(pool);
		pools.CommitChanges();
		pools.Close();
		pool.Close();
	}

	internal static void add_domain(string id, string domain)
	{
		DirectoryEntry site = new DirectoryEntry("IIS://localhost/W3SVC/" + id);
		PropertyValueCollection bindings = site.Properties["ServerBindings"];
		// The binding is added only when this exact string is absent, so repeated calls keep one
		// copy and skip the write.
		if (bindings.IndexOf(":80:" + domain) == -1)
		{
			bindings.Add(":80:" + domain);
			site.CommitChanges();
		}
		site.Close();
	}

	internal static void del_domain(string id, string domain)
	{
		DirectoryEntry site = new DirectoryEntry("IIS://localhost/W3SVC/" + id);
		site.Properties["ServerBindings"].Remove(":80:" + domain);
		site.CommitChanges();
		site.Close();
	}

	internal static void list_domain(string id)
	{
		DirectoryEntry site = new DirectoryEntry("IIS://localhost/W3SVC/" + id);
		PropertyValueCollection bindings = site.Properties["ServerBindings"];
		for (int i = 0; i < bindings.Count; i++)
		{
			string binding = (string)bindings[i];
			// Searching from index 1 skips a leading colon. For ':80:a.test' the colon found is at
			// 3, so 'a.test' is printed.
			int colon = binding.IndexOf(':', 1);
			if (colon > 0)
			{
				Console.WriteLine(binding.Substring(colon + 1));
			}
		}
		site.Close();
	}

	internal static void list_site()
	{
		DirectoryEntry service = new DirectoryEntry("IIS://localhost/W3SVC");
		foreach (DirectoryEntry child in service.Children)
		{
			// Only web site children are printed, and other kinds of children are skipped.
			if (child.SchemaClassName == "IIsWebServer")
			{
				Console.WriteLine(child.Path);
			}
			child.Close();
		}
		service.Close();
	}

	internal static void show_site(string id)
	{
		DirectoryEntry root = new DirectoryEntry("IIS://localhost/W3SVC/" + id + "/ROOT");
		foreach (DirectoryEntry child in root.Children)
		{
			Console.WriteLine(child.Path);
			child.Close();
		}
		// Each property prints as its name and '=', then its values separated by spaces.
		foreach (PropertyValueCollection property in root.Properties)
		{
			Console.Write(property.PropertyName + "=");
			for (int i = 0; i < property.Count; i++)
			{
				Console.Write(property[i]);
				Console.Write(" ");
			}
			Console.Write("\n");
		}
		root.Close();
	}

	internal static void list_app()
	{
		DirectoryEntry pools = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
		foreach (DirectoryEntry pool in pools.Children)
		{
			string name = pool.Path.Substring(31);
			Console.WriteLine(name);
			pool.Close();
		}
		pools.Close();
	}

	internal static void remove_app_site(DirectoryEntry root, string name)
	{
		DirectoryEntry pool = new DirectoryEntry("IIS://localhost/W3SVC/AppPools/" + name);
		object[] apps = (object[])pool.Invoke("EnumAppsInPool", null);
		for (int i = 0; i < apps.Length; i++)
		{
			string path = (string)apps[i];
			path = path.Substring(0, path.Length - 6);
			int slash = path.LastIndexOf('/');
			if (slash <= 0)
			{
				continue;
			}
			path = "IIS://localhost/W3SVC" + path.Substring(slash);
			// The removal is not committed here; Main commits the service entry afterwards.
			root.Children.Remove(new DirectoryEntry(path));
		}
		pool.Close();
	}

	/// <summary>
	/// Produces the same output as show_site, for an entry the caller opens and closes.
	/// </summary>
	internal static void show_children(DirectoryEntry root)
	{
		foreach (DirectoryEntry child in root.Children)
		{
			Console.WriteLine(child.Path);
		}
		foreach (PropertyValueCollection property in root.Properties)
		{
			Console.Write(property.PropertyName + "=");
			for (int i = 0; i < property.Count; i++)
			{
				Console.Write(property[i]);
				Console.Write(" ");
			}
			Console.Write("\n");
		}
	}

	internal static void show_app(string name)
	{
		DirectoryEntry pool = new DirectoryEntry("IIS://localhost/W3SVC/AppPools/" + name);
		show_children(pool);
		pool.Close();
	}
}
