// Stand-in for NData's Context: finds a model's bound properties, collections and commands by path
// (NData's conventions: property X is the public Property<T> XProperty, a command a public void method
// with no parameters, a collection a public Collection<T>; a number picks a collection item), plus the
// host's helpers Press/Type/Show that stand in for touching a bound button or typing into a bound input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace EZData
{
	public class Context : IContext
	{
		const BindingFlags Flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

		public Delegate FindCommand(string path, IBinding binding) { return Find(path) as Delegate; }

		public Property<T> FindProperty<T>(string path, IBinding binding) { return Find(path) as Property<T>; }

		public Property<int> FindEnumProperty(string path, IBinding binding) { return Find(path) as Property<int>; }

		public Collection FindCollection(string path, IBinding binding) { return Find(path) as Collection; }

		// A command runs; a collection row (a path ending in its number) is selected, as a tap on the row does.
		public bool Press(string path)
		{
			object target = Find(path);
			Command command = target as Command;
			if (command != null)
			{
				command();
				return true;
			}
			int dot = path.LastIndexOf('.');
			Collection list = target is Context && dot > 0 ? Find(path.Substring(0, dot)) as Collection : null;
			if (list == null) return false;
			list.SelectItem(int.Parse(path.Substring(dot + 1)));
			return true;
		}

		public bool Type(string path, string text)
		{
			IBoundValue property = Find(path) as IBoundValue;
			if (property == null) return false;
			property.SetText(text);
			return true;
		}

		// Name and value of each bound property of the context at path; a collection shows its count.
		public List<KeyValuePair<string, string>> Show(string path)
		{
			object target = string.IsNullOrEmpty(path) ? this : Find(path);
			List<KeyValuePair<string, string>> shown = new List<KeyValuePair<string, string>>();
			Collection list = target as Collection;
			if (list != null)
			{
				shown.Add(new KeyValuePair<string, string>("Count", list.Count.ToString()));
				shown.Add(new KeyValuePair<string, string>("SelectedIndex", list.SelectedIndex.ToString()));
				return shown;
			}
			if (!(target is Context)) return null;
			HashSet<string> seen = new HashSet<string>();
			for (Type t = target.GetType(); t != typeof(Context); t = t.BaseType)
			{
				foreach (MemberInfo m in t.GetMembers(Flags))
				{
					Type type = m is PropertyInfo ? ((PropertyInfo)m).PropertyType : m is FieldInfo ? ((FieldInfo)m).FieldType : null;
					if (type == null || !(typeof(IBoundValue).IsAssignableFrom(type) || typeof(Collection).IsAssignableFrom(type))) continue;
					object value = ValueOf(target, m);
					string name = m.Name.EndsWith("Property") ? m.Name.Substring(0, m.Name.Length - 8) : m.Name;
					if (value == null || !seen.Add(name)) continue;
					object v = value is Collection ? ((Collection)value).Count : ((IBoundValue)value).Value;
					shown.Add(new KeyValuePair<string, string>(name, Convert.ToString(v, CultureInfo.InvariantCulture)));
				}
			}
			return shown;
		}

		// Walks the dot-separated path from this context; null where nothing matches.
		object Find(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			object current = this;
			foreach (string part in path.Split('.'))
			{
				current = Member(current, part);
				if (current == null) return null;
			}
			return current;
		}

		static object Member(object owner, string name)
		{
			int index;
			Collection list = owner as Collection;
			if (list != null) return int.TryParse(name, out index) ? list.ItemAt(index) : null;
			if (!(owner is Context)) return null;
			for (Type t = owner.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				object value = ValueOf(owner, Member(t, name + "Property"));
				if (value is IBoundValue) return value;
				value = ValueOf(owner, Member(t, name));
				if (value is IBoundValue || value is Context || value is Collection) return value;
				MethodInfo method = t.GetMethod(name, Flags, null, System.Type.EmptyTypes, null);
				if (method != null && method.ReturnType == typeof(void) && !method.IsGenericMethodDefinition)
					return Delegate.CreateDelegate(typeof(Command), method.IsStatic ? null : owner, method);
			}
			return null;
		}

		static MemberInfo Member(Type t, string name)
		{
			PropertyInfo p = t.GetProperty(name, Flags, null, null, System.Type.EmptyTypes, null);
			if (p != null) return p;
			return t.GetField(name, Flags);
		}

		static object ValueOf(object owner, MemberInfo m)
		{
			PropertyInfo p = m as PropertyInfo;
			if (p != null) return p.CanRead && p.GetIndexParameters().Length == 0 ? p.GetValue(p.GetGetMethod().IsStatic ? null : owner) : null;
			FieldInfo f = m as FieldInfo;
			return f != null ? f.GetValue(f.IsStatic ? null : owner) : null;
		}
	}
}
