// Stand-in for Ninject and Ninject.Web.Common (not served by NuGet here): only the members NinjectWebCommon calls.
// The kernel builds concrete classes with their bound dependencies, answers null for what is not bound,
// and the Bootstrapper hands it to MVC's DependencyResolver so that MVC builds controllers through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Ninject
{
    public interface IContext
    {
        IKernel Kernel { get; }
    }

    public interface IKernel : IDisposable
    {
        Binding<T> Bind<T>();
        object Get(Type service);
    }

    public class Binding<T>
    {
        readonly Dictionary<Type, Func<IContext, object>> bindings;

        internal Binding(Dictionary<Type, Func<IContext, object>> bindings)
        {
            this.bindings = bindings;
        }

        public void To<TImplementation>() where TImplementation : T
        {
            bindings[typeof(T)] = ctx => ctx.Kernel.Get(typeof(TImplementation));
        }

        public void ToMethod(Func<IContext, T> method)
        {
            bindings[typeof(T)] = ctx => method(ctx);
        }
    }

    public class StandardKernel : IKernel, IContext
    {
        readonly Dictionary<Type, Func<IContext, object>> bindings = new Dictionary<Type, Func<IContext, object>>();

        public IKernel Kernel { get { return this; } }

        public Binding<T> Bind<T>()
        {
            return new Binding<T>(bindings);
        }

        public object Get(Type service)
        {
            Func<IContext, object> binding;
            if (bindings.TryGetValue(service, out binding))
            {
                return binding(this);
            }
            if (service.IsAbstract || service.IsGenericTypeDefinition)
            {
                return null;
            }
            var constructor = service.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            return constructor == null ? null : constructor.Invoke(constructor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
        }

        public void Dispose()
        {
            bindings.Clear();
        }
    }
}

namespace Ninject.Web.Common
{
    public class Bootstrapper
    {
        static IKernel kernel;

        public IKernel Kernel { get { return kernel; } }

        public void Initialize(Func<IKernel> createKernel)
        {
            kernel = createKernel();
            DependencyResolver.SetResolver(t => kernel.Get(t), t => Enumerable.Empty<object>());
        }

        public void ShutDown()
        {
            kernel.Dispose();
            kernel = null;
        }
    }

    // Objects live no longer than the request that asked for them here, so there is nothing to release at its end.
    public class OnePerRequestHttpModule : IHttpModule
    {
        public void Init(HttpApplication application) { }
        public void Dispose() { }
    }

    // Starts the IHttpModule bound in the kernel for each application instance.
    public class NinjectHttpModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            var module = new Bootstrapper().Kernel.Get(typeof(IHttpModule)) as IHttpModule;
            if (module != null)
            {
                module.Init(application);
            }
        }

        public void Dispose() { }
    }

    // The application class has no members for the kernel to fill.
    public class HttpApplicationInitializationHttpModule : IHttpModule
    {
        public void Init(HttpApplication application) { }
        public void Dispose() { }
    }
}
