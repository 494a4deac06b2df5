// Stand-in for Android (Android.Content.Res.Resources), written for this app from its callers. Resource ids are the
// aapt-made constants of each assembly's Resource class; the resource files are packaged next to the assembly
// (android/ASSEMBLY/res, see Aapt.targets).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal Resources()
        {
        }

        /// <summary>The device's screen: 1080 x 1920 pixels at density 3 (the headless Forms platform's size).</summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics(1080, 1920, 3f);

        /// <summary>The assembly and name of the resource of that kind ("Raw", "String" …) and id, or null.</summary>
        internal static (Assembly Assembly, string Name)? Find(string kind, int id)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type resource in types.Where(t => t.Name == "Resource" && !t.IsNested))
                {
                    FieldInfo field = resource.GetNestedType(kind)?.GetFields(BindingFlags.Public | BindingFlags.Static)
                        .FirstOrDefault(f => f.IsLiteral && f.FieldType == typeof(int) && (int)f.GetRawConstantValue() == id);
                    if (field != null) return (assembly, field.Name);
                }
            }
            return null;
        }

        /// <summary>The packaged file of a raw resource, or null.</summary>
        internal static string RawFile(int id)
            => Find("Raw", id) is var (assembly, name) && Directory.Exists(Path.Combine(AndroidDevice.ResourceFolder(assembly), "raw"))
                ? Directory.GetFiles(Path.Combine(AndroidDevice.ResourceFolder(assembly), "raw"), name + ".*").FirstOrDefault()
                : null;

        /// <summary>The text of a string resource (res/values/*.xml); throws when there is none, as Android does.</summary>
        internal static string GetString(int id)
        {
            if (Find("String", id) is var (assembly, name))
            {
                string values = Path.Combine(AndroidDevice.ResourceFolder(assembly), "values");
                string text = Directory.Exists(values)
                    ? Directory.GetFiles(values, "*.xml").SelectMany(f => XDocument.Load(f).Root.Elements("string"))
                        .FirstOrDefault(s => (string)s.Attribute("name") == name)?.Value
                    : null;
                if (text != null) return text;
            }
            throw new InvalidOperationException($"Resources$NotFoundException: String resource ID #0x{id:x}");
        }
    }
}
