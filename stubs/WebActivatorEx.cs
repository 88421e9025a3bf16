// Stand-in for WebActivatorEx (not served by NuGet here): at application start it calls the methods that the
// site's assemblies name in [assembly: PreApplicationStartMethod], and at shutdown those in ApplicationShutdownMethod.
using System;
using System.Reflection;
using System.Web;
using System.Web.Compilation;

[assembly: PreApplicationStartMethod(typeof(WebActivatorEx.ActivationManager), "Run")]

namespace WebActivatorEx
{
    public abstract class MethodAttribute : Attribute
    {
        readonly Type type;
        readonly string methodName;

        protected MethodAttribute(Type type, string methodName)
        {
            this.type = type;
            this.methodName = methodName;
        }

        public void Invoke()
        {
            type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class PreApplicationStartMethodAttribute : MethodAttribute
    {
        public PreApplicationStartMethodAttribute(Type type, string methodName) : base(type, methodName) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ApplicationShutdownMethodAttribute : MethodAttribute
    {
        public ApplicationShutdownMethodAttribute(Type type, string methodName) : base(type, methodName) { }
    }

    public static class ActivationManager
    {
        public static void Run()
        {
            Call<PreApplicationStartMethodAttribute>();
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => Call<ApplicationShutdownMethodAttribute>();
        }

        /// <summary>
        /// Methods run in the order the assemblies and their attributes are listed, unlike
        /// WebActivatorEx, whose attributes carry an Order that sorts them.
        /// </summary>
        static void Call<T>() where T : MethodAttribute
        {
            foreach (Assembly assembly in BuildManager.GetReferencedAssemblies())
            {
                foreach (T attribute in assembly.GetCustomAttributes(typeof(T), false))
                {
                    attribute.Invoke();
                }
            }
        }
    }
}
