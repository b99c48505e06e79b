// Stand-in for WebActivatorEx (not served here): the PreApplicationStartMethod attribute, and
// ActivationManager, which ASP.NET starts before the application and which calls each method so named
// in the site's assemblies.
using System;
using System.Linq;
using System.Reflection;
using System.Web.Compilation;

[assembly: System.Web.PreApplicationStartMethod(typeof(WebActivatorEx.ActivationManager), "Run")]

namespace WebActivatorEx
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class PreApplicationStartMethodAttribute : Attribute
    {
        public PreApplicationStartMethodAttribute(Type type, string methodName)
        {
            Type = type;
            MethodName = methodName;
        }

        public Type Type { get; }
        public string MethodName { get; }
    }

    public static class ActivationManager
    {
        public static void Run()
        {
            foreach (Assembly assembly in BuildManager.GetReferencedAssemblies().Cast<Assembly>())
            {
                foreach (var attribute in assembly.GetCustomAttributes(typeof(PreApplicationStartMethodAttribute), false).Cast<PreApplicationStartMethodAttribute>())
                {
                    attribute.Type.GetMethod(attribute.MethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
                }
            }
        }
    }
}
